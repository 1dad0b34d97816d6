using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core;
using Quaneren.Presentation.Core.FileSystem;

namespace Quaneren.MaterialLibrary.Editor
{
    public class WorkspaceApplicationItem : ObservableObject, IContextWithBindImage
    {
        public ObservableCollection<WorkspaceItem> WorkspaceItems { get; }
            = new ObservableCollection<WorkspaceItem>();

        public WorkspaceApplicationItem(string applicationName, string applicationPipeName, string dropDescription)
        {
            ApplicationName = applicationName;
            ApplicationPipeName = applicationPipeName;
            DropDescription = dropDescription;

            ImageName = GetApplicationIconName();

            WorkspaceItems.CollectionChanged += WorkspaceItems_CollectionChanged;
        }

        public override void Cleanup()
        {
            WorkspaceItems.CollectionChanged -= WorkspaceItems_CollectionChanged;
            base.Cleanup();
        }

        private string GetApplicationIconName()
        {
            if (ApplicationName.StartsWith("PatternSmith"))
                return "ps8";

            if (ApplicationName.StartsWith("Workflow"))
                return "Workflow";

            if (ApplicationName.StartsWith("Awnings"))
                return "Awnings";

            if (ApplicationName.StartsWith("CadShot"))
                return "CadShot";

            return "";
        }

        public string ApplicationName { get; }

        public string ApplicationPipeName { get; }

        public string DropDescription { get; }

        public string ImageName { get; }

        public int ImageWidth => 16;

        public int ImageHeight => 16;

        public bool HasWorkspaceItems => WorkspaceItems.Any();

        private void WorkspaceItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(() => HasWorkspaceItems);
        }

        public event EventHandler SelectedWorkspaceItemChanged;

        private WorkspaceItem _selectedWorkspaceItem;
        public WorkspaceItem SelectedWorkspaceItem
        {
            get { return _selectedWorkspaceItem;}
            set
            {
                Set(() => SelectedWorkspaceItem, ref _selectedWorkspaceItem , value);
                SelectedWorkspaceItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
