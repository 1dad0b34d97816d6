/*
 * Payload-free client request for both the root material group and the default templates, passing
 * SecurityRights.None as the required rights.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SendRootMaterialGroupAndDefaultMaterialTemplatesAction : MaterialLibraryAction
    {
        #region Constructor

        public SendRootMaterialGroupAndDefaultMaterialTemplatesAction(MaterialLibraryClientApi clientApi)
            : base(clientApi, SecurityRights.None)
        {
        }

        #endregion
    }
}
