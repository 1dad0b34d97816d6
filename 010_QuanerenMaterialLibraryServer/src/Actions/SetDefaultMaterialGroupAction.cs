using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    /// <summary>
    /// Request to change a default material group; it needs no security right, unlike the texture
    /// and template edits.
    /// </summary>
    public class SetDefaultMaterialGroupAction : MaterialLibraryAction
    {
        public SetDefaultMaterialGroupAction(MaterialLibraryClientApi clientApi, string groupPath) :
            base(clientApi, SecurityRights.None)
        {
            GroupPath = groupPath;
        }

        public string GroupPath { get; }
    }
}
