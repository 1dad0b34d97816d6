/*
 * Requests that the group at GroupPath be moved to the root level, and passes AllowEditing to the
 * base action; the path is stored unchecked.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class MoveMaterialGroupToRootAction : MaterialLibraryAction
    {
        #region Constructor

        public MoveMaterialGroupToRootAction(MaterialLibraryClientApi clientApi, string groupPath)
            : base(clientApi, SecurityRights.AllowEditing)
        {
            GroupPath = groupPath;
        }

        #endregion

        #region Properties

        public string GroupPath { get; }

        #endregion
    }
}
