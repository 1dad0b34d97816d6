/*
 * Payload-free client request for the default material templates, passing SecurityRights.None to
 * the base action as the required rights.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SendDefaultMaterialTemplatesAction : MaterialLibraryAction
    {
        #region Constructor

        public SendDefaultMaterialTemplatesAction(MaterialLibraryClientApi clientApi)
            : base(clientApi, SecurityRights.None)
        {
        }

        #endregion
    }
}
