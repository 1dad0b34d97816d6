/*
 * Wraps a configured destination for the packaging UI and collects the material trees assigned to
 * it. Display properties read straight through to the wrapped Destination, and its image loads on
 * first read and is then cached. A drag-and-drop command hands dropped tree lists to the event
 * delegate supplied by the creator, which decides what happens with them. Each change to the tree
 * collection re-raises the drop-hint visibility, and Cleanup removes that subscription.
 */
using ActiproSoftware.Windows;
using Quaneren.Core;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Workflow.Data.Configuration;

namespace Workflow.ProductPackaging
{
    public class PackageDestination : ObservableObject
    {
        private ImageSource _imageSource;
        private RelayCommand<DragEventArgs> _materialTreeDropCommand;
        /// <summary>
        /// May be null; MaterialTreeDrop invokes it with the null-conditional operator, so a
        /// missing delegate silently ignores drops.
        /// </summary>
        private readonly MaterialTreesDroppedEvent _droppedEvent;

        public ObservableCollection<PackageMaterialTree> MaterialTrees { get; } 
            = new DeferrableObservableCollection<PackageMaterialTree>();

        public PackageDestination(Destination destination, MaterialTreesDroppedEvent dropEvent)
        {
            Destination = destination;
            _droppedEvent = dropEvent;
            // Subscribes so the computed DestinationDropHereVisibility is re-announced on every
            // add, remove or reset; Cleanup undoes it.
            MaterialTrees.CollectionChanged += MaterialTrees_CollectionChanged;
        }
        public Destination Destination { get; }
        public string Name { get { return Destination.Name; } }
        public string Path { get { return Destination.Path; } }
        public HSLColor BackgroundColor { get { return Destination.BackgroundColor; } }
        public string ImagePath { get { return Destination.ImagePath; } }
        public bool PathIsValid { get { return Destination.PathIsValid; } }

        public Brush BackgroundBrush { get { return Destination.BackgroundColor.Brush; } }
        /// <summary>
        /// If LoadImage returns null, nothing is cached, so the next read tries to load again.
        /// </summary>
        public ImageSource ImageSource { get { return _imageSource ?? (_imageSource = Destination.LoadImage(Destination.ImagePath)); } }

        public bool HasImage { get { return _imageSource != null; } }

        public RelayCommand<DragEventArgs> MaterialTreeDropCommand
        {
            get { return _materialTreeDropCommand ?? (_materialTreeDropCommand = new RelayCommand<DragEventArgs>(MaterialTreeDrop)); }
        }

        private void MaterialTreeDrop(DragEventArgs args)
        {
            // WPF GetData returns null when the drag carries no data of this type, which the next
            // check handles.
            PackageMaterialTreeList items = (PackageMaterialTreeList)args.Data.GetData(typeof(PackageMaterialTreeList));
            // Drops are ignored when the list is empty or the destination path is not valid.
            if (items != null && items.Any() && PathIsValid)
            {
                _droppedEvent?.Invoke(this, items);
            }
        }

        public Visibility DestinationDropHereVisibility
        {
            // The value depends on whether the collection holds two or fewer trees; with three or
            // more the condition becomes false.
            get { return GetVisibility(MaterialTrees.Count <= 2); }
        }

        private void MaterialTrees_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(() => DestinationDropHereVisibility);
        }

        public override void Cleanup()
        {
            MaterialTrees.CollectionChanged -= MaterialTrees_CollectionChanged;
            base.Cleanup();
        }
    }
}
