/*
 * Payload-free client request for the root material group, passing SecurityRights.None as the
 * required rights.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SendRootMaterialGroupAction : MaterialLibraryAction
    {
        #region Constructor

        public SendRootMaterialGroupAction(MaterialLibraryClientApi clientApi)
            : base(clientApi, SecurityRights.None)
        {
        }

        #endregion
    }
}
