using System;
using Quaneren.MaterialLibrary.Editor.LibraryManagement;

namespace Quaneren.MaterialLibrary.Editor.Grouping
{
    /// <summary>
    /// Arguments used to control the MaterialTemplateItemCollectionDropped event.
    /// </summary>
    public class MaterialTemplateItemCollectionEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes an instance of the <see cref="MaterialTemplateItemCollectionEventArgs"/> class.
        /// </summary>
        /// <param name="collection">The <see cref="LibraryTemplateItemCollection"/> concerned by the event.</param>
        /// <exception cref="ArgumentNullException"><paramref name="collection"/> is null.</exception>
        public MaterialTemplateItemCollectionEventArgs(LibraryTemplateItemCollection collection)
        {
            // The null check runs before the property is assigned, so an instance never holds a
            // null collection and handlers can read Collection without checking it.
            Collection = collection ?? throw new ArgumentNullException(nameof(collection));
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the <see cref="LibraryTemplateItemCollection"/> concerned by the event.
        /// </summary>
        public LibraryTemplateItemCollection Collection { get; }

        #endregion Properties
    }
}
