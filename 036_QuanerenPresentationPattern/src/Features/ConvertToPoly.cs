/*
 * Replaces each selected spline with a poly built from the spline's layer, secondary layers,
 * control points, seam and dynamic entities. CanExecute gates Execute, and Execute checks it again
 * before converting the splines. Execute then passes the old and new lists, with a
 * ConvertToPolyReport, to ReplaceEntities. The remaining members only inspect the selection.
 */
namespace Quaneren.Presentation.Pattern.Features
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Quaneren.Core.Entities;
	using Quaneren.Presentation.Core.UndoRedo;

	public class ConvertToPoly : Feature
	{
		/// <inheritdoc />
		public ConvertToPoly(IEditor editor)
			: base(editor)
		{
		}

		/// <inheritdoc />
		public override bool CanExecute()
		{
			// True when the editor is idle and at least one selected interactive entity is a
			// spline; other selected types do not block it.
			var valid = this.IsIdle && this.EntityVisuals.SelectedInteractive.OfType<SplineEntity>().Any();

			// The event fires only when the result changes, so repeated calls with the same
			// outcome raise nothing.
			if (valid != this.LastCanExecuteState)
			{
				this.LastCanExecuteState = valid;
				this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
			}

			return valid;
		}

		/// <inheritdoc />
		public override event EventHandler CanExecuteChanged;

		private static Entity ConvertSplineToPoly(Entity entity)
		{
			var spline = (SplineEntity)entity;
			// The cast relies on Execute passing only SplineEntity items; the spline's control
			// points go straight into the new PolyEntity.
			return new PolyEntity(spline.Layer, spline.SecondaryLayers, spline.ControlPoints, spline.Seam, spline.DynamicEntities);
		}

		/// <inheritdoc />
		public override object Execute()
		{
			if (!this.CanExecute())
			{
				return null;
			}

			// build collection of entities
			var oldEntities = this.EntityVisuals.SelectedInteractive.Where(e => e is SplineEntity).ToList().AsReadOnly();

			var newEntities = oldEntities.Select(ConvertSplineToPoly).ToList().AsReadOnly();

			if (newEntities.Count == 0)
			{
				return null;
			}

			ReplaceEntities(oldEntities, newEntities, new ConvertToPolyReport(oldEntities, newEntities), false, true);
			return null;
		}

		public bool IsSelectedEntitiesSmooth
		{
			get
			{
				var selectedEntities = this.Editor.EntityVisuals.SelectedInteractive.ToList();
				// An empty selection gives false rather than the vacuous true that All returns on
				// an empty list.
				return selectedEntities.Count != 0 && selectedEntities.All(e => e is SplineEntity);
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

			// Only a nonempty list with no mix reaches here, so it holds all splines (True) or all
			// polys (False); for example, two splines give True.
			return continuousEntities.All(e => e is SplineEntity) ? ElementSelectionResult.True : ElementSelectionResult.False;
		}
	}
}
