using Quaneren.Core;
using Quaneren.Presentation.Core.FileSystem;

namespace Quaneren.MaterialLibrary.Editor
{ 
    public class WorkspaceItem : IContextWithBindImage
    { 
        public WorkspaceItem(string workspaceId, string workspaceName, string dropDescription)
        {
            WorkspaceId = workspaceId;
            WorkspaceName = workspaceName;           
            DropDescription = dropDescription;
        }

        public string WorkspaceId { get; }       

        public string WorkspaceName { get; }

        public string DropDescription { get; }

        public string ImageName => FileIcons.GetPageIconFileImageName(WorkspaceName, "New", false);

        public int ImageWidth => 16;

        public int ImageHeight => 16;

        public string ToolTip => "";
    }
}
