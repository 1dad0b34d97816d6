using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Editor.LibraryManagement;
using Quaneren.MaterialLibrary.Editor.WorkspaceManagement;
using GalaSoft.MvvmLight.CommandWpf;
using CoreProperties = Quaneren.Core.Properties;

namespace Quaneren.MaterialLibrary.Editor.Grouping
{
    /// <summary>
    /// Represents a group in the grouping view.
    /// </summary>
    /// <remarks>
    /// Do not confuse this object with the <see cref="Quaneren.Core.Nesting.MaterialLibrary.MaterialGroup"/> class.
    /// </remarks>
    public class MaterialGroupItem : ObservableObject
    {
        #region Fields

        /// <summary>
        /// Contains the child groups.
        /// </summary>
        private readonly ObservableCollection<MaterialGroupItem> _groups = new ObservableCollection<MaterialGroupItem>();

        #endregion Fields

        #region Private Fields

        private string _oldName;
        private string _name;
        private MaterialGroupItem _parent;
        private MaterialGroupItem _root;
        private bool _isSelected;
        private bool _isRenaming;
        private bool _isExpanded;
        private RelayCommand _addGroupCommand;
        private RelayCommand _setAsDefaultCommand;
        private RelayCommand _removeGroupCommand;
        private RelayCommand _exportGroupCommand;
        private RelayCommand _renameGroupCommand;
        private RelayCommand _moveToRootCommand;
        private RelayCommand _expandAndSelectCommand;
        private RelayCommand _addMaterialCommand;
        private RelayCommand<DragEventArgs> _dragCommand;
        private RelayCommand<DragEventArgs> _dropCommand;
        private Visibility _defaultGroupVisibility = Visibility.Hidden;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Initializes an instance of the <see cref="MaterialGroupItem"/> class.
        /// </summary>
        /// <param name="name">The name of the group.</param>
        /// <param name="parent">The parent group item.</param>
        /// <param name="isSelected">
        /// A value indicating whether or not the material group item is initially selected.
        /// </param>
        /// <param name="isRenaming">
        /// A value indicating whether or not the group name is initially available for editing.
        /// </param>
        /// <param name="groups">The child <see cref="MaterialGroupItem"/>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is null or empty.</exception>
        public MaterialGroupItem(
            string name,
            MaterialGroupItem parent = null,
            bool isSelected = false,
            bool isRenaming = false,
            IEnumerable<MaterialGroupItem> groups = null)
        {
            // A name made only of whitespace is rejected as well, even though the exception type
            // reports a null argument.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            _name = name;
            // The old name is the value a cancelled rename falls back to, so it starts equal to
            // the first name.
            _oldName = name;
            _parent = parent;
            _isSelected = isSelected;
            _isRenaming = isRenaming;

            if (groups == null)
            {
                return;
            }

            // Each child is re-parented to this group before being added, so Path, Root and the
            // move methods can walk upward from it.
            foreach (var group in groups)
            {
                group.Parent = this;
                _groups.Add(group);
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        public string Name
        {
            get => _name;
            set => Set(() => Name, ref _name, value);
        }

        /// <summary>
        /// Gets or sets the parent group item.
        /// </summary>
        public MaterialGroupItem Parent
        {
            get => _parent;
            set => Set(() => Parent, ref _parent, value);
        }

        /// <summary>
        /// Gets the root group.
        /// </summary>
        public MaterialGroupItem Root => _root ?? (_root = Parent != null ? Parent.Root : this);

        /// <summary>
        /// Gets a collection containing the children <see cref="MaterialGroupItem"/>.
        /// </summary>
        public ObservableCollection<MaterialGroupItem> Groups => _groups;

        /// <summary>
        /// Gets or sets a value indicating whether or not this material group item is selected.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => Set(() => IsSelected, ref _isSelected, value);
        }

        /// <summary>
        /// Gets or sets the value indicating whether or not the set to default option should be visible.
        /// </summary>
        public Visibility DefaultGroupVisibility
        {
            get => _defaultGroupVisibility;
            set => Set(() => DefaultGroupVisibility, ref _defaultGroupVisibility, value);
        }

        #endregion Properties

        #region Edition

        /// <summary>
        /// Occurs when <see cref="IsRenaming"/> changes.
        /// </summary>
        public event EventHandler<MaterialGroupItemRenamingChangedEventArgs> IsRenamingChanged;

        /// <summary>
        /// Gets or sets a value indicating whether or not the group name is available for editing.
        /// </summary>
        public bool IsRenaming
        {
            get => _isRenaming;
            set
            {
                if (_isRenaming == value)
                {
                    return;
                }

                // The local copy below is taken after the flag changes but before any rollback, so
                // the event reports the name the user typed, not the restored one.
                Set(() => IsRenaming, ref _isRenaming, value);
                var name = _name;
                // Leaving rename mode without ChangeName having been called brings back the last
                // committed name.
                if (!_isRenaming)
                {
                    // The name hasn't been changed.
                    Name = _oldName;
                }

                // Nothing is raised for a blank name, so listeners never receive an empty new
                // name.
                if (string.IsNullOrWhiteSpace(name))
                {
                    return;
                }

                IsRenamingChanged?.Invoke(this, new MaterialGroupItemRenamingChangedEventArgs(_oldName, name));
            }
        }

        #region ChangeName

        /// <summary>
        /// Changes the name of the group.
        /// </summary>
        /// <param name="name">The new name of the group.</param>
        public void ChangeName(string name)
        {
            Name = name;
            // Committing the new name as the old name means a later cancel of the rename no longer
            // reverts it.
            _oldName = _name;
        }

        #endregion ChangeName

        #endregion Edition

        #region Extensions

        /// <summary>
        /// Gets or sets a value indicating whether or not the item is expanded or not.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                Set(() => IsExpanded, ref _isExpanded, value);
                // Expanding a group expands every ancestor recursively, so the group becomes
                // visible in the tree; collapsing does not spread upward.
                if (Parent != null && value)
                {
                    Parent.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Gets the total number of subgroups in this group.
        /// </summary>
        public int TotalGroupCount => Groups.Count + Groups.Sum(g => g.TotalGroupCount);

        /// <summary>
        /// Gets all of the subgroups in the path for a given group.
        /// </summary>
        public IEnumerable<MaterialGroupItem> Path
        {
            get
            {
                // The root adds nothing to the path, so for root > A > B the path yields A, then
                // B.
                if (Parent == null)
                {
                    yield break;
                }
                foreach (var item in Parent.Path)
                {
                    yield return item;
                }
                yield return this;
            }
        }

        /// <summary>
        /// Gets a group from a given path string and this group's context.
        /// </summary>
        /// <param name="path">The path string.</param>
        /// <returns>If found, returns the group, otherwise returns null.</returns>
        public MaterialGroupItem GetGroupFromPath(string path)
        {
            const char pathComponentSeparator = '\\';
            // The path is relative to this group; only the first backslash splits it, and the rest
            // is resolved recursively by the child.
            var index = path.IndexOf(pathComponentSeparator);

            // The last level (group) in the path.
            if (index == -1)
            {
                // Names are matched exactly and case-sensitively, and when names repeat the first
                // match wins.
                return Groups.FirstOrDefault(g => g.Name.Equals(path));
            }

            // Retrieve the top group.
            var groupName = path.Substring(0, index);
            var group = Groups.FirstOrDefault(g => g.Name.Equals(groupName));
            if (group == null)
            {
                return null;
            }

            // Retrieve the rest of the path.
            var newPath = path.Substring(index + 1, path.Length - index - 1);
            return group.GetGroupFromPath(newPath);
        }

        #endregion Extensions

        #region GenerateIndexedName

        /// <summary>
        /// Given a common name, generates a group name which does not exist yet in the library.
        /// </summary>
        /// <param name="commonName">The common name to be used.</param>
        /// <param name="comparisonFunction">A method of comparison.</param>
        /// <remarks>
        /// The method repeatedly calls the comparison function until the name becomes ok for use.
        /// </remarks>
        /// <returns>A name that follows the convention: "Commonname N"</returns>
        private static string GenerateIndexedName(string commonName, Func<string, bool> comparisonFunction)
        {
            // Counting starts at 1 and ends at the first name the predicate reports as free, for
            // example "New group 1" taken and "New group 2" free gives "New group 2". If the
            // predicate never returns false, the loop never ends.
            for (var index = 1; ; index++)
            {
                var name = $"{commonName} {index}";
                if (!comparisonFunction(name))
                {
                    return name;
                }
            }
        }

        #endregion GenerateIndexedName

        #region Events

        /// <summary>
        /// Occurs when a group is added to this <see cref="MaterialGroupItem"/>.
        /// </summary>
        public event EventHandler<MaterialGroupItemEventArgs> GroupAdded;

        #endregion Events

        #region AddGroup

        /// <summary>
        /// Adds a child <see cref="MaterialGroupItem"/> (group) to this one.
        /// </summary>
        /// <param name="overrideName">
        /// An override name, if not specified or null, "New group N" is generated.
        /// </param>
        public MaterialGroupItem AddGroup(string overrideName = null)
        {
            // The root is not expanded here, only an inner group, so that its new child becomes
            // visible.
            if (Parent != null)
            {
                IsExpanded = true;
            }

            // A generated name is unique only among this group's direct children. The new group
            // starts selected and in rename mode so the user can type its name right away.
            var group = new MaterialGroupItem(
                overrideName ?? GenerateIndexedName(CoreProperties.Resources.NewGroup, n => _groups.Any(g => g.Name == n)),
                this,
                true,
                true);

            _groups.Add(group);
            GroupAdded?.Invoke(this, new MaterialGroupItemEventArgs(null, group));
            return group;
        }

        /// <summary>
        /// Adds a child <see cref="MaterialGroupItem"/> (group) to this one without requesting group editing.
        /// </summary>
        /// <param name="name">The name of the group to be added.</param>
        public MaterialGroupItem AddGroupNoEdit(string name)
        {
            // Unlike AddGroup, this neither expands this group nor puts the child in rename mode,
            // so it suits building the tree programmatically.
            var group = new MaterialGroupItem(name, this, false);

            _groups.Add(group);
            GroupAdded?.Invoke(this, new MaterialGroupItemEventArgs(null, group));
            return group;
        }

        #endregion AddGroup

        #region AddGroupCommand

        /// <summary>
        /// Occurs when requesting the creation of a group.
        /// </summary>
        public event EventHandler AddGroupRequested;

        /// <summary>
        /// Requests the creation of a group.
        /// </summary>
        private void RequestAddingGroup()
        {
            AddGroupRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the command executed to create a group.
        /// </summary>
        public RelayCommand AddGroupCommand => _addGroupCommand ?? (_addGroupCommand = new RelayCommand(RequestAddingGroup));

        #endregion AddGroupCommand

        #region SetAsDefaultCommand

        /// <summary>
        /// Occurs when requesting to set a group as default.
        /// </summary>
        public event EventHandler SetAsDefaultRequested;

        /// <summary>
        /// Requests setting a group as default.
        /// </summary>
        private void SetAsDefault()
        {
            SetAsDefaultRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns whether setting a group as default is valid.
        /// </summary>
        private bool CanSetAsDefault()
        {
            // The command is available only while the default marker is not visible, so a group
            // already shown as default cannot be set again.
            return _defaultGroupVisibility != Visibility.Visible;
        }

        /// <summary>
        /// Gets the command executed to set a group as default.
        /// </summary>
        public RelayCommand SetAsDefaultCommand => _setAsDefaultCommand ?? (_setAsDefaultCommand = new RelayCommand(SetAsDefault, CanSetAsDefault));

        #endregion SetAsDefaultCommand

        #region RemoveGroup

        /// <summary>
        /// Occurs when a group is removed from this <see cref="MaterialGroupItem"/>.
        /// </summary>
        public event EventHandler<MaterialGroupItemEventArgs> GroupRemoved;

        /// <summary>
        /// Removes a child <see cref="MaterialGroupItem"/> (group) from this one.
        /// </summary>
        public void RemoveGroup(bool enableEvent = true)
        {
            // The root has no parent list to be removed from.
            if (Parent == null)
            {
                throw new InvalidOperationException("Can't remove the root group.");
            }

            // The index is read before the removal so that listeners can put the group back in the
            // same place.
            var index = Parent._groups.IndexOf(this);
            Parent._groups.Remove(this);
            if (enableEvent)
            {
                GroupRemoved?.Invoke(this, new MaterialGroupItemEventArgs(null, this, index));
            }
        }

        #endregion RemoveGroup

        #region RemoveGroupCommand

        /// <summary>
        /// Occurs when requesting the removal of this group.
        /// </summary>
        public event EventHandler RemoveGroupRequested;

        /// <summary>
        /// Requests the removal of this group.
        /// </summary>
        private void RequestRemovingGroup()
        {
            RemoveGroupRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the command executed to remove this group.
        /// </summary>
        public RelayCommand RemoveGroupCommand => _removeGroupCommand ?? (_removeGroupCommand = new RelayCommand(RequestRemovingGroup));

        #endregion RemoveGroupCommand

        #region ExportGroup

        /// <summary>
        /// Occurs when requesting the exportation of this group to another library.
        /// </summary>
        public event EventHandler ExportGroupRequested;

        /// <summary>
        /// Requests exporting this group to another library.
        /// </summary>
        private void RequestExportingGroup()
        {
            ExportGroupRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the command executed to export this group to another library.
        /// </summary>
        public RelayCommand ExportGroupCommand => _exportGroupCommand ?? (_exportGroupCommand = new RelayCommand(RequestExportingGroup));

        #endregion ExportGroup

        #region RenameGroup

        /// <summary>
        /// Renames this group.
        /// </summary>
        private void RenameGroup()
        {
            IsRenaming = true;
        }

        #endregion RenameGroup

        #region RenameGroupCommand

        /// <summary>
        /// Gets the command executed to rename this group.
        /// </summary>
        public RelayCommand RenameGroupCommand => _renameGroupCommand ?? (_renameGroupCommand = new RelayCommand(RenameGroup));

        #endregion RenameGroupCommand

        #region MoveTo

        /// <summary>
        /// Moves this group to a destination group.
        /// </summary>
        /// <param name="destinationItem">The destination item.</param>
        public void MoveTo(MaterialGroupItem destinationItem)
        {
            // Expects a non-null Parent, so this throws on the root. The order of steps keeps the
            // group listed under exactly one parent at a time.
            Parent.Groups.Remove(this);
            Parent = destinationItem;
            destinationItem.Groups.Add(this);
        }

        #endregion MoveTo

        #region MoveToRootRequest

        /// <summary>
        /// Occurs when requesting this group moved to the root.
        /// </summary>
        public event EventHandler MoveToRootRequested;

        /// <summary>
        /// Requests this group to be moved to the root.
        /// </summary>
        public void MoveToRootRequest()
        {
            MoveToRootRequested?.Invoke(this, EventArgs.Empty);
        }

        #endregion MoveToRootRequest

        #region CanMoveToRoot

        /// <summary>
        /// Determines whether this group can be moved to the root or not.
        /// </summary>
        /// <returns>An value indicating whether this group can be moved to the root or not.</returns>
        public bool CanMoveToRoot()
        {
            // Only groups that are nested below a direct child of the root can move to the root; a
            // group that is already a direct child cannot.
            return Parent != null && !Parent.References(Root);
        }

        #endregion CanMoveToRoot

        #region MoveToRootCommand

        /// <summary>
        /// Gets the command executed to move this group to the root.
        /// </summary>
        public RelayCommand MoveToRootCommand => _moveToRootCommand ?? (_moveToRootCommand = new RelayCommand(MoveToRootRequest, CanMoveToRoot));

        #endregion MoveToRootCommand

        #region CanMoveGroup

        /// <summary>
        /// Determines whether this group can be moved or not.
        /// </summary>
        public bool CanMoveGroup(MaterialGroupItem group, MaterialGroupDirection direction)
        {
            var index = Groups.IndexOf(group);
            // A group not found in Groups gives index -1, so Up is refused and Down is allowed
            // whenever the list is not empty.
            return direction switch
            {
                MaterialGroupDirection.Up => index >= 1,
                MaterialGroupDirection.Down => index < Groups.Count - 1,
                _ => throw new NotSupportedException(CoreProperties.Resources.MaterialGroupDirectionIsNotSupportedException)
            };
        }

        #endregion CanMoveGroup

        #region MoveGroup

        /// <summary>
        /// Moves this group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="direction">The direction.</param>
        public void MoveGroup(MaterialGroupItem group, MaterialGroupDirection direction)
        {
            // Refusing the move first keeps the Move calls below within the list's bounds.
            if (!CanMoveGroup(group, direction))
            {
                return;
            }

            var index = Groups.IndexOf(group);
            switch (direction)
            {
                case MaterialGroupDirection.Up:
                    Groups.Move(index, index - 1);
                    break;

                case MaterialGroupDirection.Down:
                    Groups.Move(index, index + 1);
                    break;

                default:
                    throw new NotSupportedException(CoreProperties.Resources.MaterialGroupDirectionIsNotSupportedException);
            }
        }

        #endregion MoveGroup

        #region MoveToRoot

        /// <summary>
        /// Moves this group to the root.
        /// </summary>
        public void MoveToRoot()
        {
            // Expects a non-null Parent. Root is read after the parent change, but it comes from
            // the cache, so the target root is unchanged.
            Parent.Groups.Remove(this);
            Parent = Root;
            Root.Groups.Add(this);
        }

        #endregion MoveToRoot

        #region ExpandAndSelect

        /// <summary>
        /// Expands this group and sets it as selected.
        /// </summary>
        private void ExpandAndSelect()
        {
            IsExpanded = true;
            IsSelected = true;
        }

        #endregion ExpandAndSelect

        #region MaterialGroupItemCommand

        /// <summary>
        /// Gets the command executed to expand and select this group.
        /// </summary>
        public RelayCommand ExpandAndSelectCommand => _expandAndSelectCommand ?? (_expandAndSelectCommand = new RelayCommand(ExpandAndSelect));

        #endregion MaterialGroupItemCommand

        #region Events

        /// <summary>
        /// Occurs when requesting material addition in this group.
        /// </summary>
        public event EventHandler AddMaterialRequested;

        #endregion Events

        #region AddMaterialRequest

        /// <summary>
        /// Requests the addition of a material in this group.
        /// </summary>
        private void AddMaterialRequest()
        {
            AddMaterialRequested?.Invoke(this, EventArgs.Empty);
        }

        #endregion AddMaterialRequest

        #region AddMaterialCommand

        /// <summary>
        /// Gets the command executed to add a material in this group.
        /// </summary>
        public RelayCommand AddMaterialCommand => _addMaterialCommand ?? (_addMaterialCommand = new RelayCommand(AddMaterialRequest));

        #endregion AddMaterialCommand

        #region Drag & Drop Commands

        /// <summary>
        /// Returns a value indicating whether or not this item has the given parent or not.
        /// </summary>
        /// <param name="item">The possible parent.</param>
        private bool HasParent(MaterialGroupItem item)
        {
            // Walks up the ancestor chain using reference identity, not name equality.
            return Parent != null && (Parent.References(item) || Parent.HasParent(item));
        }

        /// <summary>
        /// Validates the group drag operation.
        /// </summary>
        /// <param name="item">The MaterialGroupItem which is being dragged on top of this instance.</param>
        /// <returns>True if the group can be dragged on top of this item, otherwise false.</returns>
        private bool VerifyGroupDrag(MaterialGroupItem item)
        {
            // A group cannot be dropped onto itself or into its current parent, and an ancestor
            // cannot be dropped into one of its own descendants, since that would create a cycle.
            if (item.References(this))
            {
                return false;
            }

            if (Groups.Contains(item))
            {
                return false;
            }

            return !HasParent(item);
        }
        
        private void Drag(DragEventArgs e)
        {
            // The drop is refused unless one of the branches below accepts the data.
            e.Handled = true;
            e.Effects = DragDropEffects.None;
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                // User is dragging some text to rename the group.
                if ((string)e.Data.GetData(DataFormats.StringFormat) != Name)
                {
                    e.Effects = DragDropEffects.Copy;
                }
            }
            else if (e.Data.GetDataPresent(typeof(MaterialGroupItem)))
            {
                // User is dragging a group into another.
                var newGrp = (MaterialGroupItem)e.Data.GetData(typeof(MaterialGroupItem));
                if (VerifyGroupDrag(newGrp))
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
            else if (e.Data.GetDataPresent(typeof(LibraryTemplateItem)))
            {
                // User is dragging a single material item.
                var itm = (LibraryTemplateItem)e.Data.GetData(typeof(LibraryTemplateItem));
                if (itm != null && !itm.GroupItem.References(this))
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
            else if (e.Data.GetDataPresent(typeof(LibraryTemplateItemCollection)))
            {
                // User is dragging multiple material items.
                var itms = (LibraryTemplateItemCollection)e.Data.GetData(typeof(LibraryTemplateItemCollection));
                // The collection is expected to be non-empty: First throws on an empty one.
                if (itms == null)
                {
                    return;
                }

                var firstItm = itms.First() as LibraryTemplateItem;
                var grp = firstItm?.GroupItem;
                // Only the first item's group is checked, on the assumption that all dragged items
                // come from the same group.
                if (grp != null && !grp.References(this))
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
        }
        
        /// <summary>
        /// Gets the command executed to perform a drag operation.
        /// </summary>
        public RelayCommand<DragEventArgs> DragCommand => _dragCommand ?? (_dragCommand = new RelayCommand<DragEventArgs>(Drag));

        #endregion Drag & Drop Commands

        #region DropString

        private void DropString(string name)
        {
            // Blank text is ignored, so a drop can never leave the group without a name.
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            // User is dragging text to rename the group.
            var oldName = _name;
            Name = name;
            // The event fires directly, without going through rename mode, so _oldName stays as it
            // was.
            IsRenamingChanged?.Invoke(this, new MaterialGroupItemRenamingChangedEventArgs(oldName, name));
        }

        #endregion DropString

        #region DropMaterialGroupItem

        /// <summary>
        /// Occurs when a material grouping item is dropped on this one.
        /// </summary>
        public event EventHandler<MaterialGroupItemDroppedEventArgs> MaterialGroupItemDropped;

        private void DropMaterialGroupItem(MaterialGroupItem group)
        {
            // This repeats the checks done during drag, because a drop can still arrive with data
            // the drag step did not accept. Parent is read without a null check, so a root group
            // dropped here would throw.
            if (group == null || group.References(this) || group.Parent.References(this) || !VerifyGroupDrag(group))
            {
                return;
            }

            MaterialGroupItemDropped?.Invoke(this, new MaterialGroupItemDroppedEventArgs(group, this));
        }

        #endregion DropMaterialGroupItem

        #region DropMaterialTemplateItem

        /// <summary>
        /// Occurs when a <see cref="LibraryTemplateItem"/> is dropped on this one.
        /// </summary>
        public event EventHandler<MaterialTemplateItemEventArgs> MaterialTemplateItemDropped;

        private void DropMaterialTemplateItem(LibraryTemplateItem item)
        {
            // Dropping a material on the group it already belongs to does nothing.
            if (item.GroupItem.References(this))
            {
                return;
            }

            MaterialTemplateItemDropped?.Invoke(this, new MaterialTemplateItemEventArgs(item));
        }

        #endregion DropMaterialTemplateItem

        #region DropMaterialTemplateItemCollection

        /// <summary>
        /// Occurs when a <see cref="LibraryTemplateItemCollection"/> is dropped on this one.
        /// </summary>
        public event EventHandler<MaterialTemplateItemCollectionEventArgs> MaterialTemplateItemCollectionDropped;

        private void DropMaterialTemplateItemCollection(LibraryTemplateItemCollection collection)
        {
            var firstItem = collection.First() as LibraryTemplateItem;
            var grp = firstItem?.GroupItem;
            if (grp != null && grp.References(this))
            {
                return;
            }

            MaterialTemplateItemCollectionDropped?.Invoke(this, new MaterialTemplateItemCollectionEventArgs(collection));
        }

        #endregion DropMaterialTemplateItemCollection

        #region InvokeDrop

        /// <summary>
        /// Invokes the drop if the data object contains the dropped object.
        /// </summary>
        /// <typeparam name="T">The dropped item type.</typeparam>
        /// <param name="dataObject">The data object.</param>
        /// <param name="action">The action to be performed if the data object contains the dropped item.</param>
        /// <returns>True if the dropped item is contained inside the data object.</returns>
        private static bool InvokeDrop<T>(IDataObject dataObject, Action<T> action)
        {
            var type = typeof(T);
            if (!dataObject.GetDataPresent(type))
            {
                return false;
            }

            var item = (T)dataObject.GetData(type);
            action?.Invoke(item);
            return true;
        }

        #endregion InvokeDrop

        /// <summary>
        /// Performs drop operation in this item.
        /// </summary>
        /// <param name="e">Drop event args.</param>
        private void Drop(DragEventArgs e)
        {
            // The order matters: text is tried first, then a group, then one material, then
            // several; the first data type present wins and the rest are skipped.
            if (InvokeDrop<string>(e.Data, DropString))
            {
                return;
            }

            if (InvokeDrop<MaterialGroupItem>(e.Data, DropMaterialGroupItem))
            {
                return;
            }

            if (InvokeDrop<LibraryTemplateItem>(e.Data, DropMaterialTemplateItem))
            {
                return;
            }

            InvokeDrop<LibraryTemplateItemCollection>(e.Data, DropMaterialTemplateItemCollection);
        }

        /// <summary>
        /// Gets the command executed to drop a material group item.
        /// </summary>
        public RelayCommand<DragEventArgs> DropCommand => _dropCommand ?? (_dropCommand = new RelayCommand<DragEventArgs>(Drop));
    }
}
