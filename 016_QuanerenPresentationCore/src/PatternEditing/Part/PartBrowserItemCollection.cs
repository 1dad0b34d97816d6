/*
 * An observable list of part browser items, which can be filled from any sequence when it is
 * created.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Quaneren.Presentation.Core.PatternEditing.Part
{
    public class PartBrowserItemCollection : ObservableCollection<PartBrowserItem>
    {
        public PartBrowserItemCollection()
        {
        }

        /// <summary>
        /// Adds the items one at a time, in the order the sequence yields them.
        /// </summary>
        public PartBrowserItemCollection(IEnumerable<PartBrowserItem> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }
    }
}
