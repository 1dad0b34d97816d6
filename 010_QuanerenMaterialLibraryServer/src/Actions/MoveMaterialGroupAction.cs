/*
 * Wraps a client's request to move a material group, described by MoveMaterialGroupData, and
 * passes AllowEditing to the base action; the payload is stored as passed.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class MoveMaterialGroupAction : MaterialLibraryAction
    {
        #region Constructor

        public MoveMaterialGroupAction(MaterialLibraryClientApi clientApi, MoveMaterialGroupData data)
            : base(clientApi, SecurityRights.AllowEditing)
        {
            Data = data;
        }

        #endregion

        #region Properties

        public MoveMaterialGroupData Data { get; }

        #endregion
    }
}
