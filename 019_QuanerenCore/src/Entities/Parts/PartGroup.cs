/*
 * Models a tree of part groups for a bound UI. Each group holds part templates and child groups,
 * keeps a link to its parent, and exposes commands and events for adding, removing, reordering,
 * renaming, changing the icon and drag-and-drop. Each group also caches the unique IDs of the
 * parts in its subtree. The add and remove helpers push each change up the parent chain, so the
 * root's set covers the whole tree, and new-ID generation depends on that. Moves inside one tree
 * use the Except variants, which stop before the root because the root keeps the ID either way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Forms;
using GalaSoft.MvvmLight.CommandWpf;
using DragEventArgs = System.Windows.DragEventArgs;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;

namespace Quaneren.Core.Entities.Parts
{
    /// <summary>
    /// Pairs a template with a group that directly holds it. The constructor rejects a template
    /// that isn't among the group's own Parts, so a part held only by a subgroup doesn't qualify.
    /// </summary>
    public class PartGroupMember
    {
        private readonly PartGroup _group;
        private readonly PartTemplate _template;

        public PartGroupMember(PartGroup group, PartTemplate template)
        {
            if (group == null || template == null)
                throw new NullReferenceException("A required dependency was null.");

            // Contains here is the LINQ extension over this group's enumerator, which covers only
            // direct Parts.
            if (!group.Contains(template))
                throw new InvalidOperationException("Group does not contain the item!");

            _group    = group;
            _template = template;
        }

        public PartGroup Group => _group;

        public PartTemplate Template => _template;
    }

    [Obfuscation(Exclude = true)]
    [DataContract(Name = "PartGroup", Namespace = "http://quaneren.com/xml/entities/parts")]
    public class PartGroup : ObservableObject, IEnumerable<PartTemplate>
    {
        /// <summary>
        /// The Order values fix Name, IconGuid and Parent in that sequence. Groups and Parts have
        /// no Order, and under data contract rules unordered members are written before ordered
        /// ones.
        /// </summary>
        [DataMember(Name = "Name", Order = 10)]
        private string _name;
        [DataMember(Name = "IconGuid", Order = 11)]
        private Guid _iconGuid = Guid.Empty;
        [DataMember(Name = "Parent", Order = 25)]
        private PartGroup _parent;
        [DataMember(Name = "Groups")]
        private ObservableCollection<PartGroup> _groups;
        [DataMember(Name = "Parts")]
        private ObservableCollection<PartTemplate> _parts;
        /// <summary>
        /// These fields are not serialized. After deserialization they hold defaults, because the
        /// serializer runs no constructors or field initializers.
        /// </summary>
        private bool _isSelected;
        private bool _isEditable;
        private bool _isExpanded;
        private PartGroup _root;
        private HashSet<string> _uniqueIds;
        private RelayCommand _newGroupCommand;
        private RelayCommand _removeGroupCommand;
        private RelayCommand _moveGroupToRootCommand;
        private RelayCommand _renameGroupCommand;
        private RelayCommand _changeGroupIconCommand;
        private RelayCommand _expandAndSelectCommand;
        private RelayCommand _addPartCommand;
        private RelayCommand<DragEventArgs> _dragCommand;
        private RelayCommand<DragEventArgs> _dropCommand;

        /// <summary>
        /// Groups and Parts stay null here until first read through their lazy properties.
        /// </summary>
        public PartGroup(string name, PartGroup parent = null, bool isSelected = false, bool isEditable = false)
        {
            _name       = name;
            _parent     = parent;
            _isSelected = isSelected;
            _isEditable = isEditable;
        }

        /// <summary>
        /// The cast to PartGroup picks the first constructor; a bare null would be ambiguous
        /// between the two params overloads.
        /// </summary>
        public PartGroup(string name, params PartTemplate[] templates)
            : this(name, (PartGroup) null)
        {
            _parts = new ObservableCollection<PartTemplate>(templates);
        }

        /// <summary>
        /// Each child's Parent is set before it is added, so Root, Path and ID propagation from
        /// that child lead back to this group.
        /// </summary>
        public PartGroup(string name, params PartGroup[] groups)
            : this(name, (PartGroup) null)
        {
            foreach (var group in groups)
            {
                group.Parent = this;
                Groups.Add(group);
            }
        }
        
        public string Name
        {
            get => _name;
            set => Set(() => Name, ref _name, value);
        }

        public Guid IconGuid
        {
            get => _iconGuid;
            set => Set(() => IconGuid, ref _iconGuid, value);
        }

        /// <summary>
        /// Walks up the parent chain to the nearest group with a non-empty IconGuid, so a subgroup
        /// without an icon shows its ancestor's. Returns Guid.Empty when no group up to the root
        /// has one.
        /// </summary>
        public Guid FindIconGuid()
        {
            if (IconGuid != Guid.Empty)
                return IconGuid;

            if (Parent == null)
                return Guid.Empty;

            return Parent.FindIconGuid();
        }

        public PartGroup Parent
        {
            get => _parent;
            set => Set(() => Parent, ref _parent, value);
        }

        /// <summary>
        /// Created on first access, since the field is null after the first constructor and can be
        /// null after deserialization when the data lacks it.
        /// </summary>
        public ObservableCollection<PartGroup> Groups => _groups ?? (_groups = new ObservableCollection<PartGroup>());

        public ObservableCollection<PartTemplate> Parts => _parts ?? (_parts = new ObservableCollection<PartTemplate>());

        public bool HasParts => Parts.Any();

        /// <summary>
        /// Yields this group's own parts first and then recurses into each child in order. Each
        /// part is paired with the group whose Parts hold it, so the membership check in
        /// PartGroupMember passes.
        /// </summary>
        public IEnumerable<PartGroupMember> GetAllGroupMembers()
        {
            foreach (var part in Parts)
                yield return new PartGroupMember(this, part);

            foreach (var groupMember in Groups.SelectMany(g => g.GetAllGroupMembers()))
                yield return groupMember;
        }

        /// <summary>
        /// Depth-first, own parts before children. For a root with P1 whose child A holds P2 and
        /// whose grandchild B holds P3, the order is P1, P2, P3.
        /// </summary>
        public IEnumerable<PartTemplate> GetAllParts()
        {
            foreach (var part in Parts)
                yield return part;

            foreach (var part in Groups.SelectMany(g => g.GetAllParts()))
                yield return part;
        }

        /// <summary>
        /// Searches the whole subtree in GetAllParts order and returns the first match, or null
        /// when none has this ID.
        /// </summary>
        public PartTemplate GetPart(string uniqueId) => GetAllParts().FirstOrDefault(t => t.UniqueId.Equals(uniqueId));

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(() => IsSelected, ref _isSelected, value);
        }

        public bool IsEditable
        {
            get => _isEditable;
            // GroupEditingChanged is raised on every assignment, even when the value doesn't
            // change.
            set
            {
                Set(() => IsEditable, ref _isEditable, value);

                // Leaving edit mode commits the name, so a clash with a sibling is resolved here.
                if (value == false)
                    PreventDuplicateName();

                OnGroupEditingChanged();
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                Set(() => IsExpanded, ref _isExpanded, value);

                // Expanding bubbles up through every ancestor so the group becomes visible;
                // collapsing leaves ancestors as they are.
                if (Parent != null && value == true)
                    Parent.IsExpanded = true;
            }
        }

        /// <summary>
        /// Cached on first read. For root→A→B, reading B.Root reads A.Root, which reads the root's
        /// Root (itself), and each of the three caches the root.
        /// </summary>
        public PartGroup Root => _root ?? (_root = (Parent != null) ? Parent.Root : this);

        /// <summary>
        /// Built on first access from the subtree's parts. Within this class, later changes come
        /// only from the AddUniqueId/RemoveUniqueId pairs and their Except variants; adding to
        /// Parts or Groups directly doesn't update it.
        /// </summary>
        public HashSet<string> UniqueIds => _uniqueIds ?? (_uniqueIds = new HashSet<string>(GetAllParts().Select(t => t.UniqueId)));

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Enumerating a group covers only its direct Parts; GetAllParts covers the subtree.
        /// </summary>
        public IEnumerator<PartTemplate> GetEnumerator() => Parts.GetEnumerator();

        /// <summary>
        /// Lists the groups from just below the root down to this one, with the root excluded. For
        /// root→A→B, B.Path yields A then B, and the root's Path is empty.
        /// </summary>
        public IEnumerable<PartGroup> Path
        {
            get
            {
                if (Parent == null)
                    yield break;

                foreach (PartGroup group in Parent.Path)
                    yield return group;

                yield return this;
            }
        }

        /// <summary>
        /// Compares only against siblings, excluding itself. It keeps the current name if no
        /// sibling has it, otherwise it appends 1, 2, … to the original name. Example: Tools with
        /// siblings Tools and Tools 1 tries Tools, then Tools 1, and settles on Tools 2. Root
        /// groups have no siblings and are left alone.
        /// </summary>
        private void PreventDuplicateName()
        {
            if (Parent == null)
                return;

            var siblingGroups = Parent.Groups.Except(new[] {this}).ToList();
            var name          = _name;
            var i             = 1;
            while (siblingGroups.Any(g => g.Name == name))
                name = $"{_name} {i++}";

            if (Name.Equals(name))
                return;

            Name = name;
        }

        /// <summary>
        /// Always appends an index starting at 1, unlike PreventDuplicateName, which keeps a bare
        /// name that is free. With base X and existing X 1 and X 2 it returns X 3.
        /// </summary>
        private static string GenerateIndexedName(string commonName, Func<string, bool> comparisonFunction)
        {
            var index = 1;

            string name;
            do
                name = $"{commonName} {index++}";
            while (comparisonFunction(name));

            return name;
        }

        /// <summary>
        /// Only a non-root group is expanded here. The new group is created selected and editable
        /// so it opens for renaming, and its name is checked only against this group's direct
        /// children.
        /// </summary>
        public void AddNewGroup()
        {
            if (Parent != null)
                IsExpanded = true;

            var newGroup = new PartGroup(GenerateIndexedName(Properties.Resources.NewGroup, n => Groups.Any(g => g.Name == n)), this, true, true);
            Groups.Add(newGroup);
            OnGroupAdded(newGroup);
        }

        public RelayCommand NewGroupCommand => _newGroupCommand ?? (_newGroupCommand = new RelayCommand(AddNewGroup));

        public event EventHandler<PartGroupEventArgs> GroupAdded;

        private void OnGroupAdded(PartGroup group)
        {
            GroupAdded?.Invoke(this, new PartGroupEventArgs(group));
        }

        /// <summary>
        /// The index is read before removal, because IndexOf returns -1 once the group is gone. The
        /// subtree's IDs are dropped from this group and from every ancestor including the root,
        /// since these parts leave the tree. GroupRemoved then carries this group and its former
        /// index.
        /// </summary>
        public void RemoveGroup()
        {
            if (Parent == null)
                throw new InvalidOperationException("Can't remove the root group.");

            var index = Parent.Groups.IndexOf(this);

            // ToList collects the IDs up front, before the sets are changed.
            foreach (var id in GetAllParts().Select(t => t.UniqueId).ToList())
                RemoveUniqueId(id);

            Parent.Groups.Remove(this);

            OnGroupRemoved(index);
        }

        public event EventHandler<PartGroupEventArgs> GroupRemovalRequested;

        private void OnGroupRemovalRequested()
        {
            GroupRemovalRequested?.Invoke(this, new PartGroupEventArgs(this));
        }

        /// <summary>
        /// The command doesn't remove anything itself; it raises GroupRemovalRequested, and a
        /// handler decides whether to call RemoveGroup.
        /// </summary>
        private void RequestGroupRemoval() => OnGroupRemovalRequested();

        public RelayCommand RemoveGroupCommand => _removeGroupCommand ?? (_removeGroupCommand = new RelayCommand(RequestGroupRemoval));

        public event EventHandler<PartGroupEventArgs> GroupRemoved;

        private void OnGroupRemoved(int index)
        {
            GroupRemoved?.Invoke(this, new PartGroupEventArgs(this, index));
        }

        /// <summary>
        /// With three children, index 0 can't go Up and index 2 can't go Down (2 &lt; 3 - 1 is
        /// false). A group that isn't a child gets index -1, so Up reports false.
        /// </summary>
        public bool CanMoveGroup(PartGroup group, PartGroupDirection direction)
        {
            var index = Groups.IndexOf(group);

            switch (direction)
            {
                case PartGroupDirection.Up:
                    return (index >= 1);
                case PartGroupDirection.Down:
                    return (index < Groups.Count - 1);
                default:
                    // Any other enum value throws instead of returning false.
                    throw new NotSupportedException("Part group direction not supported.");
            }
        }

        /// <summary>
        /// Does nothing when CanMoveGroup refuses. ObservableCollection.Move raises a single Move
        /// notification. GroupMoved is raised with this parent group, not with the child that
        /// moved.
        /// </summary>
        public void MoveGroup(PartGroup group, PartGroupDirection direction)
        {
            if (!CanMoveGroup(group, direction))
                return;

            var index = Groups.IndexOf(group);

            switch (direction)
            {
                case PartGroupDirection.Up:
                    Groups.Move(index, index - 1);
                    break;
                case PartGroupDirection.Down:
                    Groups.Move(index, index + 1);
                    break;
                default:
                    throw new NotSupportedException("Part group direction not supported.");
            }

            OnGroupMoved();
        }

        /// <summary>
        /// Removes the ID from this group and then from ancestors while the next parent isn't
        /// exceptGroup. For root→A→B, B.RemoveUniqueIdExcept(id, Root) removes it from B and A and
        /// stops because A's parent is the root, so the root's set keeps it.
        /// </summary>
        private void RemoveUniqueIdExcept(string uniqueId, PartGroup exceptGroup)
        {
            UniqueIds.Remove(uniqueId);

            if (Parent != null && !Parent.References(exceptGroup))
                Parent.RemoveUniqueIdExcept(uniqueId, exceptGroup);
        }

        /// <summary>
        /// The IDs leave the old ancestors below the root while Parent still points at the old
        /// parent, and only then is the group reparented. The group's own set and the root's set
        /// stay as they were, since the parts stay in the tree. GroupMoved is raised with the moved
        /// group itself.
        /// </summary>
        public void MoveGroupToRoot()
        {
            foreach (var id in GetAllParts().Select(t => t.UniqueId).ToList())
                Parent.RemoveUniqueIdExcept(id, Root);

            Parent.Groups.Remove(this);
            Parent = Root;
            Root.Groups.Add(this);

            OnGroupMoved();
        }

        /// <summary>
        /// False for the root and for a group whose parent already References the root.
        /// </summary>
        public bool CanMoveGroupToRoot() => (Parent != null) && !Parent.References(Root);

        public RelayCommand MoveGroupToRootCommand =>
            _moveGroupToRootCommand ??
            (_moveGroupToRootCommand = new RelayCommand(MoveGroupToRoot, CanMoveGroupToRoot));

        public event EventHandler<PartGroupEventArgs> GroupMoved;

        private void OnGroupMoved()
        {
            GroupMoved?.Invoke(this, new PartGroupEventArgs(this));
        }

        /// <summary>
        /// Only enters edit mode; the name is committed when IsEditable is set back to false.
        /// </summary>
        private void RenameGroup() => IsEditable = true;

        public RelayCommand RenameGroupCommand => _renameGroupCommand ?? (_renameGroupCommand = new RelayCommand(RenameGroup));

        /// <summary>
        /// A cancelled dialog changes nothing. GroupIconChanged is raised before IconGuid is
        /// replaced, so handlers get the chosen file plus the old and new GUIDs while the group
        /// still carries the old one. Every change gets a fresh GUID.
        /// </summary>
        private void ChangeGroupIcon()
        {
            var openFileDialog  = new OpenFileDialog();
            openFileDialog.Filter = @"Image Files (*.*)|*.jpg;*.jpeg;*.png;*.bmp;*.tiff;*.gif";
            openFileDialog.FilterIndex = 1;
            openFileDialog.Multiselect = false;

            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return;

            var newGuid = Guid.NewGuid();
            OnGroupIconChanged(openFileDialog.FileName, IconGuid, newGuid);
            IconGuid = newGuid;
            OnGroupEditingChanged();
        }

        public RelayCommand ChangeGroupIconCommand => _changeGroupIconCommand ?? (_changeGroupIconCommand = new RelayCommand(ChangeGroupIcon));

        public event EventHandler<PartGroupIconChangedEventArgs> GroupIconChanged;

        private void OnGroupIconChanged(string fileName, Guid oldGuid, Guid newGuid)
        {
            GroupIconChanged?.Invoke(this, new PartGroupIconChangedEventArgs(this, fileName, oldGuid, newGuid));
        }

        public event EventHandler GroupEditingChanged;

        private void OnGroupEditingChanged()
        {
            GroupEditingChanged?.Invoke(this, new EventArgs());
        }

        private void ExpandAndSelect()
        {
            IsExpanded = true;
            IsSelected = true;
        }

        public RelayCommand ExpandAndSelectCommand => _expandAndSelectCommand ?? (_expandAndSelectCommand = new RelayCommand(ExpandAndSelect));

        /// <summary>
        /// Counts up from 1, formats with at least four digits, and checks against the root's set
        /// so the ID is free across the whole tree. If the root holds 0001 and 0002 the result is
        /// 0003; if it holds only 0002, the free 0001 is reused. After 9999 the format simply gives
        /// 10000.
        /// </summary>
        private string GetNewUniqueId()
        {
            var id = 1;

            string uniqueId;
            do
                uniqueId = $"{id++:D4}";
            while (Root.UniqueIds.Contains(uniqueId));

            return uniqueId;
        }

        /// <summary>
        /// Adds to this group and to every ancestor up to the root.
        /// </summary>
        private void AddUniqueId(string partId)
        {
            UniqueIds.Add(partId);

            Parent?.AddUniqueId(partId);
        }

        /// <summary>
        /// Passing enableEvents as false suppresses PartAdded; the list and the ID sets are updated
        /// either way.
        /// </summary>
        public void AddPart(PartTemplate template, bool enableEvents = true)
        {
            Parts.Add(template);
            AddUniqueId(template.UniqueId);

            if (enableEvents)
                OnPartAdded(template);
        }

        /// <summary>
        /// Creates a placeholder part whose ID is free across the tree and always raises PartAdded.
        /// </summary>
        public void AddPart()
        {
            var uniqueId = GetNewUniqueId();
            var newPart  = new PartTemplate(uniqueId,
                                            Properties.Resources.NewDescription,
                                            0.0,
                                            Properties.Resources.NewVendor,
                                            "#",
                                            PartUnitOfMeasure.Each,
                                            LengthUnits.Inches,
                                            null,
                                            PartElementTypeConstraint.All);

            Parts.Add(newPart);
            AddUniqueId(uniqueId);
            OnPartAdded(newPart);
        }

        public RelayCommand AddPartCommand => _addPartCommand ?? (_addPartCommand = new RelayCommand(AddPart));

        public event EventHandler<PartTemplateEventArgs> PartAdded;

        private void OnPartAdded(PartTemplate template)
        {
            PartAdded?.Invoke(this, new PartTemplateEventArgs(template));
        }

        /// <summary>
        /// Removes from this group and from every ancestor up to the root.
        /// </summary>
        private void RemoveUniqueId(string uniqueId)
        {
            UniqueIds.Remove(uniqueId);

            Parent?.RemoveUniqueId(uniqueId);
        }

        /// <summary>
        /// The ID leaves the sets before the template leaves Parts. If the template isn't in Parts,
        /// its ID is still dropped and PartRemoved still fires when enabled.
        /// </summary>
        public void RemovePart(PartTemplate template, bool enableEvents = true)
        {
            RemoveUniqueId(template.UniqueId);
            Parts.Remove(template);

            if (enableEvents)
                OnPartRemoved(template);
        }

        public event EventHandler<PartTemplateEventArgs> PartRemoved;

        private void OnPartRemoved(PartTemplate template)
        {
            PartRemoved?.Invoke(this, new PartTemplateEventArgs(template));
        }

        /// <summary>
        /// True when the given group References any ancestor of this group; this group itself isn't
        /// checked.
        /// </summary>
        private bool HasParent(PartGroup group) => Parent != null && (Parent.References(group) || Parent.HasParent(group));

        /// <summary>
        /// Refuses a group dropped onto itself, onto its current parent (it is already a child
        /// there), or onto one of its own descendants, which would make the tree a cycle.
        /// </summary>
        private bool VerifyGroupDrag(PartGroup group)
        {
            if (group.References(this))
                return false;

            if (Groups.Contains(group))
                return false;

            return !HasParent(group);
        }

        /// <summary>
        /// Starts at None and marks the event handled. Formats are tried in the order string,
        /// group, part. A string allows Copy (it becomes a rename) unless it equals the current
        /// name. A group gets Move if VerifyGroupDrag accepts it, and a part gets Move unless it is
        /// already among this group's direct Parts.
        /// </summary>
        private void Drag(DragEventArgs e)
        {
            e.Handled = true;
            e.Effects = DragDropEffects.None;

            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                if (((string) e.Data.GetData(DataFormats.StringFormat)) != Name)
                    e.Effects = DragDropEffects.Copy;

                return;
            }

            if (e.Data.GetDataPresent(typeof(PartGroup)))
            {
                var droppedGroup = (PartGroup) e.Data.GetData(typeof(PartGroup));

                if (VerifyGroupDrag(droppedGroup))
                    e.Effects = DragDropEffects.Move;

                return;
            }

            if (e.Data.GetDataPresent(typeof(PartTemplate)))
            {
                var droppedPart = (PartTemplate) e.Data.GetData(typeof(PartTemplate));

                if (!Parts.Any(m => m.References(droppedPart)))
                    e.Effects = DragDropEffects.Move;
            }
        }

        public RelayCommand<DragEventArgs> DragCommand => _dragCommand ?? (_dragCommand = new RelayCommand<DragEventArgs>(Drag));

        #region Root Uniqueness for Parent Groups

        /// <summary>
        /// Mirror of RemoveUniqueIdExcept. For root→C, C.AddUniqueIdExcept(id, Root) adds to C
        /// only, because the root already holds IDs of parts moved within its tree.
        /// </summary>
        private void AddUniqueIdExcept(string uniqueId, PartGroup exceptGroup)
        {
            UniqueIds.Add(uniqueId);

            if (Parent != null && !Parent.References(exceptGroup))
                Parent.AddUniqueIdExcept(uniqueId, exceptGroup);
        }

        #endregion

        #region Dropping Handlers

        /// <summary>
        /// Finds the part's current holder anywhere in the tree through the root, and throws if
        /// there is none. Example: moving P from B in root→A→B to C under the root removes P's ID
        /// from B and A, adds it to C, and leaves the root's set as it is. Parts.Add comes after
        /// the ID update.
        /// </summary>
        private void OnDroppedPartTemplate(DragEventArgs e)
        {
            var droppedTemplate = (PartTemplate) e.Data.GetData(typeof(PartTemplate));

            if (droppedTemplate == null)
                return;

            var member = Root.GetAllGroupMembers()
                                 .FirstOrDefault(m => m.Template.References(droppedTemplate));

            if (member == null)
                throw new InvalidOperationException("The part dropped does not belong to the groups tree.");

            member.Group.Parts.Remove(droppedTemplate);
            // When the old holder is the root, its set must keep the ID, and RemoveUniqueIdExcept
            // would remove it from the group it starts at.
            if (!member.Group.References(Root))
                member.Group.RemoveUniqueIdExcept(droppedTemplate.UniqueId, Root);

            AddUniqueIdExcept(droppedTemplate.UniqueId, Root);

            Parts.Add(droppedTemplate);

            OnPartDropped(droppedTemplate);
        }

        /// <summary>
        /// Returns early for null, for the group itself, or for a group that is already a direct
        /// child.
        /// </summary>
        private void OnDroppedPartGroup(DragEventArgs e)
        {
            var droppedGroup = (PartGroup) e.Data.GetData(typeof(PartGroup));

            if (droppedGroup == null || droppedGroup.References(this) || droppedGroup.Parent.References(this))
                return;

            if (!VerifyGroupDrag(droppedGroup))
                return;

            // move unique ID's
            foreach (var id in droppedGroup.GetAllParts().Select(t => t.UniqueId).ToList())
            {
                // A root parent keeps its IDs, since the parts stay in its tree.
                if (!droppedGroup.Parent.References(Root))
                    droppedGroup.Parent.RemoveUniqueIdExcept(id, Root);
                AddUniqueIdExcept(id, Root);
            }

            droppedGroup.Parent.Groups.Remove(droppedGroup);

            droppedGroup.Parent = this;
            Groups.Add(droppedGroup);

            OnGroupDropped(droppedGroup);
            // Expanding also expands every ancestor, so the dropped group becomes visible.
            IsExpanded = true;
        }

        /// <summary>
        /// Null or empty text is ignored. Otherwise the dropped text becomes the group's name, is
        /// made unique among siblings, and GroupEditingChanged follows.
        /// </summary>
        private void OnDroppedString(DragEventArgs e)
        {
            var str = (string) e.Data.GetData(DataFormats.StringFormat);

            if (string.IsNullOrEmpty(str))
                return;

            Name = str;
            PreventDuplicateName();

            OnGroupEditingChanged();
        }

        /// <summary>
        /// Formats are tried in the order part, group, string, and only the first match is handled.
        /// </summary>
        private void Drop(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(PartTemplate)))
            {
                OnDroppedPartTemplate(e);
                return;
            }

            if (e.Data.GetDataPresent(typeof(PartGroup)))
            {
                OnDroppedPartGroup(e);
                return;
            }

            if (e.Data.GetDataPresent(DataFormats.StringFormat))
                OnDroppedString(e);
        }

        public RelayCommand<DragEventArgs> DropCommand => _dropCommand ?? (_dropCommand = new RelayCommand<DragEventArgs>(Drop));

        #endregion

        #region Dropping Events

        public event EventHandler<PartTemplateEventArgs> PartDropped;

        private void OnPartDropped(PartTemplate template)
        {
            PartDropped?.Invoke(this, new PartTemplateEventArgs(template));
        }

        public event EventHandler<PartGroupEventArgs> GroupDropped;

        private void OnGroupDropped(PartGroup group)
        {
            GroupDropped?.Invoke(this, new PartGroupEventArgs(group));
        }

        #endregion

        /// <summary>
        /// Counts parts held by subgroups only; this group's own Parts aren't included. With 2 own
        /// parts, a child with 3 and a grandchild with 1, the result is 4.
        /// </summary>
        public int TotalPartCount => Groups.SelectMany(g => g.GetAllParts()).Count();

        /// <summary>
        /// Recursive. Two children, one of which has three childless children, gives 2 + (3 + 0) +
        /// 0 = 5.
        /// </summary>
        public int TotalGroupCount => Groups.Count + Groups.Sum(g => g.TotalGroupCount);

        /// <summary>
        /// Uses the same test as CanMoveGroupToRoot.
        /// </summary>
        public bool CanMoveToRoot() => (Parent != null) && !Parent.References(Root);
    }
}
