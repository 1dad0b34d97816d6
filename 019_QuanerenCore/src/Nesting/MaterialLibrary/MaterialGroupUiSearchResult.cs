/*
 * Holds a copy of a MaterialGroupUI node produced by Search and keeps a link to the node it was
 * copied from. Visibility set on a result is passed to that node in the real tree, and all of its
 * button flags are always false.
 */
using System.Collections.Generic;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
	public class MaterialGroupUiSearchResult : MaterialGroupUI
	{
		private readonly MaterialGroupUI _originalItem;

		/// <summary>
		/// The base copy constructor copies every subgroup. Search replaces them through
		/// SetSubfolders when only some branches matched.
		/// </summary>
		public MaterialGroupUiSearchResult(MaterialGroupUI group) : base(group)
		{
			_originalItem = group;
		}

		public void SetSubfolders(List<MaterialGroupUiSearchResult> subGroups)
		{
			_subGroups = new List<MaterialGroupUI>();
            foreach (var subfolder in subGroups)
            {
	            // The parent is re-pointed so that Parent chains and visibility notifications stay
	            // inside the result tree.
	            subfolder._parent = this;
	            _subGroups.Add(subfolder);
            }
        }

		public override bool ShowGroup
		{
			get => base.ShowGroup;

			set
			{
				// The result copy is updated first, and then the source node's own setter runs its
				// cascade in the real tree.
				base.ShowGroup = value;
				if (value == base.ShowGroup)
					_originalItem.ShowGroup = value;
			}
		}

		public override bool ShowCollapseAllSubgroups => false;
		public override bool ShowExpandAllSubgroups => false;
		public override bool ShowMakeAllSubgroupsVisible => false;
	}
}
