using System.Collections.ObjectModel;
using Quaneren.Presentation.Core.Editors;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Imaging.Helpers
{
    /// <summary>
    /// A helper class that is used to support replacing elements with instances of <see cref="Action"/> objects.
    /// </summary>
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    internal class ReplaceElementsHelper
    {
        #region Public Constructor(s)
        /// <summary>
        /// Constructs a new <see cref="ReplaceElementsHelper"/>.
        /// </summary>
        /// <param name="oldElements">The <see cref="Element"/> objects that are replaced.</param>
        /// <param name="newElements">The <see cref="Element"/> objects that replace <paramref name="oldElements"/>.</param>
        /// <param name="elementChanges">The changes associated with the replacement.</param>
        public ReplaceElementsHelper(ReadOnlyCollection<Element> oldElements, ReadOnlyCollection<Element> newElements, object elementChanges)
        {
            // The old and new collections are stored unchanged; nothing here checks that they pair
            // up or have equal counts.
            OldElements = oldElements;
            NewElements = newElements;
            Changes = elementChanges;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the old set of elements.
        /// </summary>
        public ReadOnlyCollection<Element> OldElements { get; }

        /// <summary>
        /// Gets the new set of elements that replace <see cref="OldElements"/>.
        /// </summary>
        public ReadOnlyCollection<Element> NewElements { get; }

        /// <summary>
        /// Gets the changes associated with the replacement.
        /// </summary>
        public object Changes { get; }
        #endregion
    }
}
