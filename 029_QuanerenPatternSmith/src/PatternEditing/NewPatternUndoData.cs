/*
 * Holds what a new-pattern operation needs for its report: the pattern, the entities to remove and
 * the chosen placement, all fixed at construction.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.PatternSmith.PatternEditing
{
	public class NewPatternUndoData
	{
		#region NewPatternUndoData(Quaneren.Core.Pattern pattern, System.Collections.Generic.IEnumerable<Quaneren.Core.Entities.Entity> entitiesToRemove, Quaneren.Presentation.Core.Editors.NewPatternPlacement placement)

		public NewPatternUndoData(
			Pattern pattern,
			IEnumerable<Entity> entitiesToRemove,
			NewPatternPlacement placement)
		{
			// Only pattern is checked here; a null entitiesToRemove fails in ToList instead, with
			// ArgumentNullException.
			if (pattern == null)
				throw new ArgumentNullException("pattern");

			Pattern = pattern;

			// Copying into a list snapshots the sequence, so later changes to the caller's
			// collection do not alter this record.
			EntitiesToRemove = entitiesToRemove.ToList().AsReadOnly();

			Placement = placement;
		}

		#endregion

		#region Pattern

		public Pattern Pattern
		{
			get; private set;
		}

		#endregion
		#region EntitiesToRemove

		public ReadOnlyCollection<Entity> EntitiesToRemove
		{
			get; private set;
		}

		#endregion
		#region Placement

		public NewPatternPlacement Placement
		{
			get; private set;
		}

		#endregion
	}
}
