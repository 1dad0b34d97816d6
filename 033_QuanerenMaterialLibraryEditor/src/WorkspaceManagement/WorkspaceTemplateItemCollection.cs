using System.Collections.Generic;

namespace Quaneren.MaterialLibrary.Editor.WorkspaceManagement
{
    /// <summary>
    /// Represents a collection of <see cref="WorkspaceTemplateItem"/> for the template editor workspace.
    /// </summary>
    public class WorkspaceTemplateItemCollection : TemplateItemCollectionBase
    {
        #region Constructors

        /// <summary>
        /// Initializes an instance of the <see cref="WorkspaceTemplateItemCollection"/> class.
        /// </summary>
        public WorkspaceTemplateItemCollection()
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="WorkspaceTemplateItemCollection"/> class.
        /// </summary>
        /// <param name="collection">The collection which elements are to be exposed.</param>
        public WorkspaceTemplateItemCollection(IEnumerable<TemplateItemBase> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="WorkspaceTemplateItemCollection"/> class.
        /// </summary>
        /// <param name="collection">The collection which elements are to be exposed.</param>
        public WorkspaceTemplateItemCollection(List<TemplateItemBase> collection)
            : base(collection)
        {
        }

        #endregion Constructors
    }
}
