using System;
using System.Linq;

namespace Quaneren.MaterialLibrary.Editor
{
    public partial class TemplateConsolidationContext
    {
        /// <summary>
        /// Whether any material is consolidated.
        /// </summary>
        public bool HasItems => ItemCount > 0;

        /// <summary>
        /// Whether an aggregated text is one the items share: a text the items differ in comes
        /// back empty.
        /// </summary>
        private static bool IsSingularValue(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// The first consolidated material that matches, or null.
        /// </summary>
        private TemplateItemBase GetItem(Func<TemplateItemBase, bool> predicate)
        {
            return Items.FirstOrDefault(predicate);
        }
    }
}
