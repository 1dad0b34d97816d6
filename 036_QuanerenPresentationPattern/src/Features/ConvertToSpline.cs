/*
 * Replaces each selected poly that has enough points with a spline built by
 * ConvertPolyToSplineTool. CanExecute gates Execute and raises CanExecuteChanged only when its
 * result changes. Execute checks CanExecute again, then applies the same point threshold to pick
 * which polys to convert. The other members only classify the selection.
 */
namespace Quaneren.Presentation.Pattern.Features
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Quaneren.Core.Entities;
	using Quaneren.Core.Tools;
	using Quaneren.Presentation.Core.UndoRedo;

	public class ConvertToSpline : Feature
	{
		/// <inheritdoc />
		public ConvertToSpline(IEditor editor)
			: base(editor)
		{
		}

		/// <inheritdoc />
		public override bool CanExecute()
		{
			// A poly qualifies only with at least
			// ConvertPolyToSplineTool.MinimumRequiredPolyPointsForConversion points; one
			// qualifying poly is enough even if other selected polys fall short.
			var valid = this.IsIdle && this.EntityVisuals.SelectedInteractive.OfType<PolyEntity>().Any(e => e.Points.Count() >= ConvertPolyToSplineTool.MinimumRequiredPolyPointsForConversion);

			if (valid != this.LastCanExecuteState)
			{
				this.LastCanExecuteState = valid;
				this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
			}

			return valid;
		}

		/// <inheritdoc />
		public override event EventHandler CanExecuteChanged;

		/// <inheritdoc />
		public override object Execute()
		{
			if (!this.CanExecute())
			{
				return null;
			}

			// The same threshold as in CanExecute is applied again, so polys with too few points
			// stay unchanged while the qualifying ones are converted.
			var oldEntities = this.EntityVisuals.SelectedInteractive.Where(e => e is PolyEntity poly && poly.Points.Count() >= ConvertPolyToSplineTool.MinimumRequiredPolyPointsForConversion).ToList().AsReadOnly();

			var newEntities = oldEntities.Select(ConvertPolyToSplineTool.ConvertPolyToSpline).ToList().AsReadOnly();

			if (newEntities.Count == 0)
			{
				return null;
			}

			ReplaceEntities(oldEntities, newEntities, new ConvertToSplineReport(oldEntities, newEntities), false, true);
			return null;
		}

		public bool IsSelectedEntitiesRough
		{
			get
			{
				var selectedEntities = this.Editor.EntityVisuals.SelectedInteractive.ToList();
				// An empty selection gives false rather than the vacuous true that All returns on
				// an empty list.
				return selectedEntities.Count != 0 && selectedEntities.All(e => e is PolyEntity);
			}
		}

		public ElementSelectionResult GetElementSelectionResult()
		{
			if (!this.EntityVisuals.SelectedInteractive.Any())
			{
				return ElementSelectionResult.False;
			}

			// get list of PolyEntity or SplineEntity
			// from selected elements
			var continuousEntities = this.EntityVisuals.SelectedInteractive.Where(
				e => e is PolyEntity || e is SplineEntity).Cast<ContinuousEntity>().ToList();

			if (continuousEntities.Count == 0)
			{
				return ElementSelectionResult.False;
			}

			// Mixed on at least one Spline and one Poly entity
			if (continuousEntities.Any(e => e is SplineEntity) && continuousEntities.Any(e => e is PolyEntity))
			{
				return ElementSelectionResult.Mixed;

			}

			// Only a nonempty, unmixed list reaches here: all polys give True and all splines give
			// False.
			return continuousEntities.All(e => e is PolyEntity) ? ElementSelectionResult.True : ElementSelectionResult.False;
		}
	}
}
