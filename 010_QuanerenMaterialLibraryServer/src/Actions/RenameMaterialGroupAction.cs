/*
 * Wraps a client's rename request for a material group, given as RenameMaterialGroupData, and
 * passes AllowEditing to the base action; the payload is stored as passed, without checks.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class RenameMaterialGroupAction : MaterialLibraryAction
    {
        #region Constructor

        public RenameMaterialGroupAction(MaterialLibraryClientApi clientApi, RenameMaterialGroupData data)
            : base(clientApi, SecurityRights.AllowEditing)
        {
            Data = data;
        }

        #endregion

        #region Properties

        public RenameMaterialGroupData Data { get; }

        #endregion
    }
}
