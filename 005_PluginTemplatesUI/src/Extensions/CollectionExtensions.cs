using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Plugin.Templates.UI.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// A read-only snapshot of the items: later changes to the source do not show in it.
        /// </summary>
        public static ReadOnlyCollection<T> ToReadOnlyCollection<T>(this IEnumerable<T> source)
        {
            return source.ToList().AsReadOnly();
        }
    }
}
