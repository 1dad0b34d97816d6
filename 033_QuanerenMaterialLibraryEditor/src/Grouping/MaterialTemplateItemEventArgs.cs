using System;
using Quaneren.MaterialLibrary.Editor.LibraryManagement;

namespace Quaneren.MaterialLibrary.Editor.Grouping
{
    /// <summary>
    /// Arguments used to control the MaterialTemplateItemDropped event.
    /// </summary>
    public class MaterialTemplateItemEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes an instance of the <see cref="MaterialTemplateItemEventArgs"/> class.
        /// </summary>
        /// <param name="item">The <see cref="LibraryTemplateItem"/> concerned by the event.</param>
        /// <exception cref="ArgumentNullException"><paramref name="item"/> is null.</exception>
        public MaterialTemplateItemEventArgs(LibraryTemplateItem item)
        {
            // Rejecting null here lets every MaterialTemplateItemDropped handler use Item directly
            // without a null check.
            Item = item ?? throw new ArgumentNullException(nameof(item));
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the <see cref="LibraryTemplateItem"/> concerned by the event.
        /// </summary>
        public LibraryTemplateItem Item { get; }

        #endregion Properties
    }
}
