/*
 * Payload-free client request for the material groups, passing SecurityRights.None as the required
 * rights.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SendMaterialGroupsAction : MaterialLibraryAction
    {
        #region Constructor

        public SendMaterialGroupsAction(MaterialLibraryClientApi clientApi)
            : base(clientApi, SecurityRights.None)
        {
        }

        #endregion
    }
}
