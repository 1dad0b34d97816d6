/*
 * Gives the library's dragged items a collection type of their own. Each constructor only hands
 * its items to TemplateItemCollectionBase, so all behaviour comes from that base.
 */
using System.Collections.Generic;

namespace Quaneren.MaterialLibrary.Editor.LibraryManagement
{
    /// <summary>
    /// Represents a collection of <see cref="LibraryTemplateItem"/>, dragged together.
    /// </summary>
    public class LibraryTemplateItemCollection : TemplateItemCollectionBase
    {
        #region Constructors

        public LibraryTemplateItemCollection()
        {
        }

        public LibraryTemplateItemCollection(IEnumerable<TemplateItemBase> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// A List argument binds to this overload and any other sequence to the IEnumerable one;
        /// both forward unchanged.
        /// </summary>
        public LibraryTemplateItemCollection(List<TemplateItemBase> collection)
            : base(collection)
        {
        }

        #endregion Constructors
    }
}
