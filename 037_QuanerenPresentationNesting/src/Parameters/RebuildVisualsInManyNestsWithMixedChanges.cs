using System;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Nesting.Parameters
{
	/// <summary>
	/// Holds old and new nest lists index-aligned, for rebuilding visuals after mixed changes.
	/// </summary>
	public class RebuildVisualsInManyNestsWithMixedChanges : Parameter
	{
		private readonly IReadOnlyCollection<Copy> _changedCopies;
		private readonly NewItemSelectionAction _selectionAction;
		private readonly Nest _newCurrentNest;

		public RebuildVisualsInManyNestsWithMixedChanges(VisualBuildingDependencies visualBuildingDependencies, NestCopyVisualDictionary oldCopyVisuals,
			IReadOnlyList<Nest> oldNests, IReadOnlyList<Nest> newNests, IReadOnlyCollection<Copy> changedCopies, NewItemSelectionAction selectionAction) : base(
			visualBuildingDependencies)
		{
			OldCopyVisuals = oldCopyVisuals;
			OldNests = oldNests ?? throw new ArgumentNullException(nameof(oldNests));
			NewNests = newNests ?? throw new ArgumentNullException(nameof(newNests));
			// The lists are paired by index, so their counts must match.
			if (newNests.Count != oldNests.Count) {
				throw new ArgumentNullException(nameof(oldNests), "Old and new nest counts don't match.");
			}

			for (var i = 0; i < newNests.Count; i++) {
				var nest = newNests[i];
				// Only the new nest that is the same instance as the current nest is paired with
				// its old counterpart; if none matches, OldCurrentNest stays null.
				if (!ReferenceEquals(visualBuildingDependencies.CurrentNest, nest)) {
					continue;
				}

				// This nest has a relationship to the current nest and will get special handling.
				OldCurrentNest = oldNests[i];
				_newCurrentNest = nest;
				break;
			}

			_changedCopies = changedCopies;
			_selectionAction = selectionAction;
		}

		/// <summary>
		/// Can be null, in case of master project.
		/// </summary>
		public NestCopyVisualDictionary OldCopyVisuals { get; }

		public IReadOnlyList<Nest> OldNests { get; }

		public IReadOnlyList<Nest> NewNests { get; }

		public bool IsCurrentNest(Nest nest)
		{
			return ReferenceEquals(nest, _newCurrentNest);
		}

		public Nest OldCurrentNest { get; }

		public bool CreateCopyVisualWithSelection(Copy copy)
		{
			CopyVisual oldVisual = null;
			// Unless new items are selected, a copy keeps its earlier selection if any old visual
			// of it was selected.
			if (_selectionAction != NewItemSelectionAction.SelectOnlyNew) {
				// If any one of the old dictionaries contains this, and the visual is selected, then create selected.
				if (OldCopyVisuals != null && OldCopyVisuals.Any(visuals => visuals.Value.TryGetValue(copy, out oldVisual)) && oldVisual.IsSelected) {
					return true;
				}
			}

			// If the selection action is to select the modified copies, or select the new, whichever one is first on the list of changed copies.
			return (_selectionAction == NewItemSelectionAction.SelectNew || _selectionAction == NewItemSelectionAction.SelectOnlyNew) && _changedCopies.Contains(copy);
		}
	}
}
