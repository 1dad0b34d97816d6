/*
 * Holds replaced entities and their selection data, either as a flag per entity id or as one
 * shared flag.
 */
namespace Quaneren.Presentation.Pattern.Data
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Quaneren.Core.Entities;

	public class ReplaceEntitiesUndoData
	{
		public ReplaceEntitiesUndoData(IReadOnlyCollection<Entity> entities, Dictionary<Guid, bool> selectionStates)
		{
			Entities = entities;
			// A null map is stored as an empty read-only map, so SelectionStates is never null.
			SelectionStates = new ReadOnlyDictionary<Guid, bool>(selectionStates ?? new Dictionary<Guid, bool>());
		}

		/// <summary>
		/// This form sets the single shared flag and leaves the per-id map empty; the first
		/// constructor leaves SelectionState false.
		/// </summary>
		public ReplaceEntitiesUndoData(IReadOnlyCollection<Entity> entities, bool selectionState = false)
		{
			Entities = entities;
			SelectionState = selectionState;
			SelectionStates = new ReadOnlyDictionary<Guid, bool>(new Dictionary<Guid, bool>());
		}

		public IReadOnlyCollection<Entity> Entities { get; }

		public ReadOnlyDictionary<Guid, bool> SelectionStates { get; }

		public bool SelectionState { get; }
	}
}
