/*
 * Request to remove one material's texture, carrying the material id and asking the base action
 * for the editing right.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class RemoveMaterialTextureAction : MaterialLibraryAction
    {
        public RemoveMaterialTextureAction(MaterialLibraryClientApi clientApi, string materialId) :
            base(clientApi, SecurityRights.AllowEditing)
        {
            // No check is made here, so a null or empty id is kept as given.
            MaterialId = materialId;
        }

        public string MaterialId { get; }
    }
}
