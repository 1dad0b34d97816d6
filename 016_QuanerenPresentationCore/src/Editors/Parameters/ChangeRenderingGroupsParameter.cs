/*
 * Read-only pair of object lists naming rendering groups to remove and to add. The constructor
 * snapshots each sequence into a read-only list and turns null into an empty one, so later changes
 * to the caller's sequences don't show here.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Core.Editors.Parameters
{
	public class ChangeRenderingGroupsParameter
	{
		public ChangeRenderingGroupsParameter(IEnumerable<object>? groupsToRemove, IEnumerable<object>? groupsToAdd)
		{
			this.GroupsToRemove = groupsToRemove == null ? new ReadOnlyCollection<object>(new List<object>()) : groupsToRemove.ToList().AsReadOnly();
			this.GroupsToAdd = groupsToAdd == null ? new ReadOnlyCollection<object>(new List<object>()) : groupsToAdd.ToList().AsReadOnly();
		}

		public ReadOnlyCollection<object> GroupsToRemove { get; }
		public ReadOnlyCollection<object> GroupsToAdd { get; }
	}
}
