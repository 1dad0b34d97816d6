/*
 * Builds a view-model tree that mirrors the MaterialGroup hierarchy and holds each group's
 * visibility and expansion state for a tree view. Both constructors build subgroups recursively.
 * UpdateMaterialGroup writes visibility back into the model by matching subgroups by name. Showing
 * a group also shows its non-root ancestors and all its descendants, while hiding a group hides
 * all its descendants. Each change marks ItemChanged and notifies the parent so its button flags
 * refresh. Expanding a group spreads upward to non-root ancestors and downward to every
 * descendant. Search returns a pruned copy made of MaterialGroupUiSearchResult nodes.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
	public class MaterialGroupUI : ObservableObject
	{
		private RelayCommand _showAllSubgroupsCommand;
		private RelayCommand _collapseAllSubgroupsCommand;
		private RelayCommand _expandAllSubgroupsCommand;
		protected MaterialGroupUI _parent;
		private bool _showGroup;
		protected List<MaterialGroupUI> _subGroups;
		private bool _isExpanded;

		public MaterialGroupUI(MaterialGroup group, MaterialGroupUI parent = null)
		{
			ItemChanged = false;
			_parent = parent;
			Name = group.Name;
			// The field is set directly, so building the tree does not trigger the ShowGroup
			// setter's cascade or mark ItemChanged.
			_showGroup = !group.HideGroup;

			// Setup Sub-Groups
			foreach (var subGroup in group.Groups)
				SubGroups.Add(new MaterialGroupUI(subGroup, this));
		}

		/// <summary>
		/// Clone method.
		/// </summary>
		/// <param name="materialGroupUi"></param>
		public MaterialGroupUI(MaterialGroupUI materialGroupUi)
		{
			// The copy keeps the source's parent. Subgroups are copied with this same constructor,
			// so each copied child's Parent is the source node, not this copy. ItemChanged and
			// IsExpanded are not copied.
			_parent = materialGroupUi.Parent;
			Name = materialGroupUi.Name;
			_showGroup = materialGroupUi.ShowGroup;

			// Setup Sub-Groups
			foreach (var subGroup in materialGroupUi.SubGroups)
				SubGroups.Add(new MaterialGroupUI(subGroup));
		}

		/// <summary>
		/// Updates the group from the Ui.
		/// </summary>
		public void UpdateMaterialGroup(MaterialGroup group)
		{
			group.HideGroup = !ShowGroup;

			foreach (var uiGroup in SubGroups)
			{
				// A UI subgroup with no same-named model group is skipped. If several model groups
				// share a name, the first one is updated.
				uiGroup.UpdateMaterialGroups(group.Groups);
			}
		}

		/// <summary>
		/// Updates the list of "original" groups.
		/// </summary>
		public void UpdateMaterialGroups(IEnumerable<MaterialGroup> materialGroups)
		{
			// find group
			var group = materialGroups.FirstOrDefault(g => g.Name == Name);
			if (group != null)
				UpdateMaterialGroup(group);
		}

		public MaterialGroupUI Parent => _parent;
		public string Name { get; private set; }
		public bool HasItems => SubGroups.Count > 0;
		/// <summary>
		/// The top node has no parent. Collapse, expand and child notifications skip it, and the
		/// upward walks stop before it.
		/// </summary>
		public bool IsRoot => Parent == null;
		public bool ItemChanged { get; private set; }

		/// <summary>
		/// True if this group or any descendant had its visibility changed through the setter.
		/// Nothing in this class clears ItemChanged.
		/// </summary>
		public bool GroupsChanged
		{
			get
			{
				if (ItemChanged)
					return true;
				foreach (var subGroup in SubGroups)
				{
					if (subGroup.GroupsChanged)
						return true;
				}
				return false;
			}
		}

		public virtual bool ShowGroup
		{
			get => _showGroup;

			set
			{
				// Setting the current value returns early, which also stops the cascades below
				// from looping back.
				if (_showGroup == value)
					return;

				if (value)
				{
					_showGroup = true;
					// Trace with root R above A, B and C: showing C calls ShowParent on B and then
					// A, and stops at R. ShowParent sets only the field, without cascading or
					// marking ItemChanged.
					ShowAllParents();

					// set IsExpanded to true.
					if (SubGroups.Any())
						IsExpanded = true;

					// show all sub-folders.
					ShowAllSubgroups();

					RaisePropertyChanged(() => ShowMakeAllSubgroupsVisible);
				}
				else
				{
					_showGroup = false;
					// Each descendant is hidden through its own setter, so each one marks
					// ItemChanged and notifies its parent.
					HideAllSubgroups();
					RaisePropertyChanged(() => ShowMakeAllSubgroupsVisible);
				}

				ItemChanged = true;
				RaisePropertyChanged(() => ShowGroup);
				InformParentOfVisibilityChanged();
			}
		}

		/// <summary>
		/// A leaf is returned if it matches. For a folder, only branches with matches are kept. If
		/// no descendant matches but the folder itself does, the copy constructor keeps its entire
		/// subgroup tree.
		/// </summary>
		public MaterialGroupUiSearchResult Search(System.Func<MaterialGroupUI, bool> searchCriteria)
		{
			// this is a leaf node.
			if (SubGroups.Any() == false)
			{
				return searchCriteria(this) ? new MaterialGroupUiSearchResult(this) : null;
			}

			// gather potential sub-folders
			var subFolders = new List<MaterialGroupUiSearchResult>();
			foreach (var subfolder in SubGroups)
			{
				var folder = subfolder.Search(searchCriteria);
				if (folder != null)
					subFolders.Add(folder);
			}

			// if any sub-folders remained - then return a folder witht them.
			if (subFolders.Any())
			{
				var group = new MaterialGroupUiSearchResult(this);
				group.SetSubfolders(subFolders);
				return group;
			}

			// these aren't folders, so check if this folder should be returned as a whole.
			return searchCriteria(this) ? new MaterialGroupUiSearchResult(this) : null;
		}

		private void InformParentOfVisibilityChanged()
		{
			Parent?.ChildVisibilityChanged();
		}

		public void ChildVisibilityChanged()
		{
			// If this is the root, don't bother notifing the UI because no UI exists.
			if (IsRoot) return;
			RaisePropertyChanged(() => ShowMakeAllSubgroupsVisible);
			RaisePropertyChanged(() => ShowCollapseAllSubgroups);
			RaisePropertyChanged(() => ShowExpandAllSubgroups);
		}

		public List<MaterialGroupUI> SubGroups => _subGroups ?? (_subGroups = new List<MaterialGroupUI>());

		/// <summary>
		/// Even when the value is unchanged, setting it to true still forces the non-root parent
		/// open, which repeats up the chain. Only an actual change cascades down: expanding opens
		/// every descendant, and collapsing closes them all.
		/// </summary>
		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				bool changed = false;
				if (value != _isExpanded)
				{
					changed = true;
					Set(() => IsExpanded, ref _isExpanded, value);
				}

				// check the parent if we expand the the object.
				if (Parent != null & value && Parent.IsRoot == false)
				{
					Parent.IsExpanded = true;
				}

				if (!changed)
					return;

				if (IsExpanded)
					ExpandAllSubgroups();
				else
					CollapseAllSubgroups();
			}
		}

		/// <summary>
		/// For a visible group, true when some direct child is hidden. For a hidden group, true
		/// when it has any children.
		/// </summary>
		public virtual bool ShowMakeAllSubgroupsVisible => ShowGroup ? HasNonVisibleSubgroups() : HasItems;

		public bool HasNonVisibleSubgroups()
		{
			// Checks only direct children, not deeper descendants.
			return SubGroups.Any() && SubGroups.FirstOrDefault(i => i.ShowGroup == false) != null;
		}

		public bool HasVisibleSubgroups()
		{
			return SubGroups.Any() && SubGroups.FirstOrDefault(i => i.ShowGroup) != null;
		}

		public virtual bool ShowCollapseAllSubgroups => SubGroups.Any() && SubGroups.FirstOrDefault(i => i.IsExpanded) != null;
		public virtual bool ShowExpandAllSubgroups => SubGroups.Any() && SubGroups.FirstOrDefault(i => i.IsExpanded == false) != null;

		/// <summary>
		/// Sets the field only, bypassing the setter's cascade, ItemChanged and parent
		/// notification.
		/// </summary>
		public void ShowParent()
		{
			_showGroup = true;
			RaisePropertyChanged(() => ShowGroup);
		}
		private void ShowAllParents()
		{
			for (var i = Parent; i?.Parent != null; i = i.Parent)
			{
				i.ShowParent();
			}
		}

		private void HideAllSubgroups()
		{

			foreach (var subFolder in SubGroups)
			{
				subFolder.ShowGroup = false;
			}
		}

		/// <summary>
		/// If this group is hidden, setting ShowGroup runs the full show cascade. Then each direct
		/// child is shown through its own setter, which in turn shows its descendants.
		/// </summary>
		public void ShowAllSubgroups()
		{
			ShowGroup = true;
			foreach (var subFolder in SubGroups)
			{
				subFolder.ShowGroup = true;
			}
			RaisePropertyChanged(() => ShowMakeAllSubgroupsVisible);
		}

		public void CollapseAllSubgroups()
		{
			// The root is never collapsed or expanded, so its subgroups keep their own state.
			if (IsRoot)
				return;

			foreach (var group in SubGroups)
			{
				// Setting a child to false already cascades through its setter, so the explicit
				// recursive call repeats that work.
				group.IsExpanded = false;
				group.CollapseAllSubgroups();
			}

			IsExpanded = false;
			RaisePropertyChanged(() => ShowCollapseAllSubgroups);
			RaisePropertyChanged(() => ShowExpandAllSubgroups);
		}

		public void ExpandAllSubgroups()
		{
			if (IsRoot)
				return;

			IsExpanded = true;
			foreach (var group in SubGroups)
			{
				group.IsExpanded = true;
				group.ExpandAllSubgroups();
			}

			RaisePropertyChanged(() => ShowCollapseAllSubgroups);
			RaisePropertyChanged(() => ShowExpandAllSubgroups);
		}

		public void ExpandAllParents()
		{
			// Like ShowAllParents, this stops before the root.
			for (var folder = Parent; folder?.Parent != null; folder = folder.Parent)
				folder.IsExpanded = true;
		}

		/// <summary>
		/// Each command is created once and then reused.
		/// </summary>
		public RelayCommand ShowAllSubgroupsCommand => _showAllSubgroupsCommand ?? (_showAllSubgroupsCommand = new RelayCommand(ShowAllSubgroups));
		public RelayCommand CollapseAllSubgroupsCommand => _collapseAllSubgroupsCommand ?? (_collapseAllSubgroupsCommand = new RelayCommand(CollapseAllSubgroups));
		public RelayCommand ExpandAllSubgroupsCommand => _expandAllSubgroupsCommand ?? (_expandAllSubgroupsCommand = new RelayCommand(ExpandAllSubgroups));
	}

}
