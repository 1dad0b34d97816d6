/*
 * Carries a request to create a material group at the given path, and passes AllowCreating to the
 * base action as the right the caller must hold.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class AddMaterialGroupAction : MaterialLibraryAction
    {
        #region Constructor

        public AddMaterialGroupAction(MaterialLibraryClientApi clientApi, string groupPath)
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
