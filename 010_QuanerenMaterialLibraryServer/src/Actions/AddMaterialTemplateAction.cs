/*
 * Carries a request to add a material template into the group at GroupPath, requiring
 * AllowCreating. MaterialAddedEventArgs later reads GroupPath from this action when it reports the
 * new template.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

// ReSharper disable PossibleUnintendedReferenceComparison

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class AddMaterialTemplateAction : MaterialLibraryAction
    {
        #region Constructor

        public AddMaterialTemplateAction(MaterialLibraryClientApi clientApi, string groupPath)
            : base(clientApi, SecurityRights.AllowCreating)
        {
            GroupPath = groupPath;
        }

        #endregion  

        #region Properties

        public string GroupPath { get; }
        #endregion
    }
}
