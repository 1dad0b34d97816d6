/*
 * Request to send a texture open or save dialog for one material, carrying its id and passing
 * SecurityRights.None to the base action.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SendOpenSaveTextureDialogAction : MaterialLibraryAction
    {
        public SendOpenSaveTextureDialogAction(MaterialLibraryClientApi clientApi, string materialId) :
            base(clientApi, SecurityRights.None)
        {
            // The id is stored as given, with no null or empty check.
            MaterialId = materialId;
        }

        public string MaterialId { get; }
    }
}
