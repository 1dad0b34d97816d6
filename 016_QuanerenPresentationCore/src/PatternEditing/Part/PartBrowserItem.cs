/*
 * Wraps one part template for display in the browser, together with the icon of the group it came
 * from. TryMake rebuilds an item from a saved unique id by searching the whole library, and
 * returns null when no member has that id.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Entities.Parts;

namespace Quaneren.Presentation.Core.PatternEditing.Part
{
    [Obfuscation(Exclude = true)]
    public class PartBrowserItem : ObservableObject
    {
        private readonly PartTemplate _template;
        private readonly ImageSource _imageSource;

        /// <summary>
        /// The icon is looked up once, through the group's IconGuid, and kept for the item's
        /// lifetime.
        /// </summary>
        public PartBrowserItem(PartGroup group, PartTemplate template)
        {
            if (template == null) throw new ArgumentNullException("template");
            _template = template;
            _imageSource = LibraryManager.Default.GetIcon(group.IconGuid.ToString());
        }

        public PartTemplate Template
        {
            get { return _template; }
        }

        public ImageSource ImageSource
        {
            get { return _imageSource; }
        }

        public static PartBrowserItem TryMake(string uniqueId)
        {
            // Compares ids with == (exact, case-sensitive) and takes the first member found
            // anywhere under the library root.
            var member = LibraryManager.Default.Library.Root.GetAllGroupMembers()
                .FirstOrDefault(p => p.Template.UniqueId == uniqueId);
            return member == null ? null : new PartBrowserItem(member.Group, member.Template);
        }
    }
}
