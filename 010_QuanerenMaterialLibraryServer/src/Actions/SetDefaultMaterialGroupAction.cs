using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    /// <summary>
    /// Request to change a default material group; like the other group edits, it needs the editing
    /// right.
    /// </summary>
    public class SetDefaultMaterialGroupAction : MaterialLibraryAction
    {
        public SetDefaultMaterialGroupAction(MaterialLibraryClientApi clientApi, string groupPath) :
            base(clientApi, SecurityRights.AllowEditing)
        {
            GroupPath = groupPath;
        }

        public string GroupPath { get; }
    }
}
