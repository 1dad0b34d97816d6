/*
 * Payload-free client request to send the consolidated selected materials, passing
 * SecurityRights.None to the base action as the required rights.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SendConsolidateSelectedMaterialsAction : MaterialLibraryAction
    {
        #region Constructor

        public SendConsolidateSelectedMaterialsAction(MaterialLibraryClientApi clientApi)
            : base(clientApi, SecurityRights.None)
        {
        }
        #endregion
    }
}
