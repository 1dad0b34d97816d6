// Stand-in for the Actipro collection extension methods (ActiproSoftware.Windows.Extensions), which
// no registry serves: AddRange on any collection, as the view models call it on their
// ObservableCollections.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Windows.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, in order.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
