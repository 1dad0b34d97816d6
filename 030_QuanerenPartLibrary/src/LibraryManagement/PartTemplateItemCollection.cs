/*
 * Observable list of part template items that handles selection, detail display and the clipboard.
 * Selected is evaluated on each read from every item's IsSelected flag. Copying writes a "[Parts]"
 * header line and then each selected item's text to the clipboard as Unicode text. Cut mode marks
 * the selected items, can record their UniqueIds, and copies them. DisableClipboardCutMode unmarks
 * the items and by default clears the clipboard.
 */
using Quaneren.Core.Entities.Parts;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Clipboard;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace Quaneren.PartLibrary.LibraryManagement
{
    public class PartTemplateItemCollection : ObservableCollection<PartTemplateItem>, ICollectionChangedFlaggable
    {
        public static readonly string ClipboardDataHeader = "[Parts]";

        public PartTemplateItemCollection()
        {

        }

        /// <summary>
        /// Items are added one at a time, so each one raises its own Add change notification.
        /// </summary>
        public PartTemplateItemCollection(IEnumerable<PartTemplateItem> items)
        {
            foreach (var item in items)
            {
                this.Add(item);
            }
        }

        public object FlagState { get; set; }

        public IEnumerable<PartTemplateItem> Selected => this.Where(i => i.IsSelected);

        public void DeselectAll()
        {
            // ToList collects the selected items before any flag is cleared.
            foreach (var item in Selected.ToList())
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Each item is marked selected and its Template is added to the group before the item
        /// joins this collection, so listeners of the Add notification see it already selected.
        /// </summary>
        public void AddRange(PartGroup group, IEnumerable<PartTemplateItem> items)
        {
            foreach (var item in items)
            {
                item.IsSelected = true;
                group.AddPart(item.Template, true);
                this.Add(item);
            }
        }

        private static void ShowDetails(IEnumerable<PartTemplateItem> items, bool state)
        {
            foreach (var item in items)
            {
                item.IsShowingDetails = state;
            }
        }

        public void ShowAllDetails()
        {
            ShowDetails(this, true);
        }

        public void HideAllDetails()
        {
            ShowDetails(this, false);
        }

        public void CopySelectedToClipboard()
        {
            StringBuilder sb = new StringBuilder();
            // The query is lazy and runs in the loop below, after the header is written.
            IEnumerable<string> cutData = Selected.Select(i => i.GetClipboardText());

            sb.AppendLine(ClipboardDataHeader);

            foreach (string data in cutData)
            {
                // Each item's text ends with a line break, so two selected items give the header
                // line followed by each item's text on its own line.
                sb.Append(data);
                sb.AppendLine();
            }
#pragma warning disable CS0618 // Type or member is obsolete
            ClipboardEx.SetText(sb.ToString(), TextDataFormat.UnicodeText);
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// A list, when passed, is emptied and then filled with the UniqueId of each item put into
        /// cut mode. Without a list, the items are only marked.
        /// </summary>
        public void EnableClipboardCutModeOnSelected(List<string> uniqueIds = default)
        {
            uniqueIds?.Clear();
            foreach (var item in Selected)
            {
                item.IsClipboardCutting = true;
                uniqueIds?.Add(item.UniqueId);
            }
            // The clipboard receives the same selection that was just marked.
            CopySelectedToClipboard();
        }

        public void DisableClipboardCutMode(bool clearClipboard = true)
        {
            var cutting = this.Where(i => i.IsClipboardCutting).ToList();
            // The clipboard is cleared only when some item was in cut mode and clearClipboard is
            // true. Calling this with nothing cut leaves the clipboard as it was.
            if (cutting.Count > 0 && clearClipboard)
            {
                ClipboardEx.Clear();
            }
            foreach (var item in cutting)
            {
                item.IsClipboardCutting = false;
            }
        }
    }
}
