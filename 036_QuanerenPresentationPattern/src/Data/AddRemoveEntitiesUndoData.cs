/*
 * Holds the entities that were added or removed, together with a selection flag that defaults to
 * true.
 */
namespace Quaneren.Presentation.Pattern.Data
{
	using System.Collections.ObjectModel;
	using Quaneren.Core.Entities;

	public class AddRemoveEntitiesUndoData
	{
		public AddRemoveEntitiesUndoData(ReadOnlyCollection<Entity> entities, bool selectionState = true)
		{
			Entities = entities;
			SelectionState = selectionState;
		}

		public ReadOnlyCollection<Entity> Entities { get; }

		public bool SelectionState { get; }
	}
}
