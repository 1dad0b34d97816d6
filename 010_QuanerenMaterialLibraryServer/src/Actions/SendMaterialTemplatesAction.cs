/*
 * Requests templates for the given material IDs under SecurityRights.None. Unlike
 * RemoveMaterialTemplatesAction, this action keeps the ID string raw and does not split it into a
 * list.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SendMaterialTemplatesAction : MaterialLibraryAction
    {
        #region Constructor

        public SendMaterialTemplatesAction(MaterialLibraryClientApi clientApi, string materialIds)
            : base(clientApi, SecurityRights.None)
        {
            MaterialIds = materialIds;
        }

        #endregion

        #region Properties

        public string MaterialIds { get; }

        #endregion
    }
}
