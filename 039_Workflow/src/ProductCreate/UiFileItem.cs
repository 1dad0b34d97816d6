using System;
using System.Reflection;
using Quaneren.Core;

namespace Workflow.ProductCreate
{
    /// <summary>
    /// A pattern or nest listed for a project file while a product is edited; it can be selected,
    /// dragged onto a material and shows which materials already use it.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class UiFileItem : ObservableObject, IServiceProvider
    {
        private bool _isSelected;
        private AssignmentStatus _assignmentStatus;
        private string _materialList;

        protected UiFileItem(UiFile parent)
        {
            Parent = parent;
        }

        protected UiFile Parent { get; }

        public string Path => Parent.Path;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (Set(() => IsSelected, ref _isSelected, value))
                {
                    OnSelectionChanged();
                }
            }
        }

        public AssignmentStatus AssignmentStatus
        {
            get => _assignmentStatus;
            set
            {
                Set(() => AssignmentStatus, ref _assignmentStatus, value);
                RaisePropertyChanged(() => IsInCurrentMaterial);
                RaisePropertyChanged(() => IsInOtherMaterial);
            }
        }

        /// <summary>
        /// The other materials using the item, comma separated.
        /// </summary>
        public string MaterialList
        {
            get => _materialList;
            set => Set(() => MaterialList, ref _materialList, value);
        }

        public bool IsInCurrentMaterial => _assignmentStatus == AssignmentStatus.AssignedInCurrentMaterial ||
                                           _assignmentStatus == AssignmentStatus.AssignedInOtherAndCurrentMaterial;

        public bool IsInOtherMaterial => _assignmentStatus == AssignmentStatus.AssignedToAMaterial ||
                                         _assignmentStatus == AssignmentStatus.AssignedInOtherAndCurrentMaterial;

        /// <summary>
        /// What a drag of this item carries: every selected item of its file.
        /// </summary>
        public abstract object DropData { get; }

        public void RaiseDropDataProperty()
        {
            RaisePropertyChanged(() => DropData);
        }

        protected abstract void OnSelectionChanged();

        public object GetService(Type serviceType)
        {
            return null;
        }
    }
}
