/*
 * Closes the open poly and spline entities in the selection by replacing each one with a closed
 * copy, and records the swap as an undoable operation. CanExecute gates Execute and caches its
 * last answer in LastCanExecuteState, so CanExecuteChanged fires only when that answer flips.
 * Execute collects the open lines and maps each one through CloseEntity. It then hands the old
 * list, the new list and a CloseGeometryReport to ReplaceEntities. IsSelectedEntitiesClosed and
 * GetElementSelectionResult report how closed the selection is, as a flag or as a three-way
 * result.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Pattern.Features;
using Quaneren.Core;
using Quaneren.Presentation.Pattern.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Features
{
    public class CloseGeometry : Feature
    {
        public CloseGeometry(IEditor editor) : base(editor)
        {
        }

        /// <summary>
        /// The command should be enabled whenever the selection holds only Poly or Spline lines
        /// and at least one of them is open
        /// </summary>
        public override bool CanExecute()
        {
            // An empty selection passes All but fails Any, so the command stays disabled when
            // nothing is selected.
            var lastExecuteState = IsIdle && EntityVisuals.SelectedInteractive.All(e => e is PolyEntity || e is SplineEntity) &&
                                  EntityVisuals.SelectedInteractive.Any(e => e is ContinuousEntity { IsClosed: false });
            // Notifying only on a change keeps repeated polls with the same outcome from raising
            // the event again.
            if (lastExecuteState != LastCanExecuteState)
            {
                LastCanExecuteState = lastExecuteState;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            return lastExecuteState;
        }

        public override event EventHandler CanExecuteChanged;

        /// <summary>
        /// Builds a closed copy of one poly or spline; any other entity type throws.
        /// </summary>
        private static Entity CloseEntity(Entity entity)
        {
            switch (entity)
            {
                case PolyEntity poly:
                    // Appends a copy of the first point, so points A, B, C become A, B, C, A.
                    return poly.With(geometry: new(poly.Points.Concat(new[] { poly.Points.First() })));
                case SplineEntity spline:
                    {
                        // If the ends already lie within 0.011 of each other, the control points
                        // are kept and only marked closed. Otherwise the start point is appended,
                        // so the curve returns to it.
                        Spline2d closedGeometry = spline.Start.IsWithinCircle(spline.End, 0.011)
                            ? new Spline2d(spline.Geometry.ControlPoints, isClosed: true)
                            : new Spline2d(spline.Geometry.ControlPoints.Concat(new[] { spline.Start }), isClosed: true);
                        return spline.With(geometry: closedGeometry);
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(entity));
            }
        }

        public override object Execute()
        {
            // Re-checking here also refreshes the cached enabled state before any change is made.
            if (!CanExecute()) return null;
            // Closed entities in the selection are left out, so they are not replaced again.
            var entities = EntityVisuals.SelectedInteractive
                .Where(e => e is PolyEntity || e is SplineEntity)
                .Where(e => e is ContinuousEntity { IsClosed: false })
                .ToList().AsReadOnly();
            var replaceEntities = entities.Select(CloseEntity).ToList().AsReadOnly();
            // When nothing is left to close, no replacement or undo entry is made.
            if (replaceEntities.Count == 0)
                return null;
            ReplaceEntities(entities, replaceEntities, new CloseGeometryReport(entities, replaceEntities), false, true);
            return null;
        }

        public bool IsSelectedEntitiesClosed
        {
            get
            {
                // An empty selection reports not closed.
                if (!EntityVisuals.SelectedInteractive.Any())
                    return false;
                // Entities that are neither poly nor spline are ignored. The result is true only
                // if at least one poly or spline exists and each of them is closed.
                var continuousEntities = EntityVisuals.SelectedInteractive.Where(e => e is PolyEntity || e is SplineEntity).Cast<ContinuousEntity>().ToList();
                return continuousEntities.Count != 0 && continuousEntities.All(e => e.IsClosed);
            }
        }

        public ElementSelectionResult GetElementSelectionResult()
        {
            if (!EntityVisuals.SelectedInteractive.Any())
                return ElementSelectionResult.False;
            var continuousEntities = EntityVisuals.SelectedInteractive.Where(e => e is PolyEntity || e is SplineEntity).Cast<ContinuousEntity>().ToList();
            if (continuousEntities.Count == 0)
                return ElementSelectionResult.False;
            // Mixed when closed and open lines both occur, for example one closed poly and one
            // open spline.
            if (continuousEntities.Any(e => e.IsClosed))
                if (continuousEntities.Any(e => !e.IsClosed))
                    return ElementSelectionResult.Mixed;
            // Here all lines share one state, so the result is True when all are closed and False
            // when all are open.
            return continuousEntities.All(e => e.IsClosed) ? ElementSelectionResult.True : ElementSelectionResult.False;
        }
    }

    public class CloseGeometryReport : OperationReport
    {
        public CloseGeometryReport(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities) : base()
        {
            // The report's items are the entities as they were before closing.
            SetItems(oldEntities);

            Details = EntityReportHelpers.BuildEntityIdentificationList(
                "The following entities were replaced:",
                oldEntities, newEntities);
        }

        public override string Title
            => GetTitle(Resources.CloseElementUndoTitle, Resources.CloseElementsUndoTitle);

        public override string Description => Resources.CloseElementsUndoDescription;

        public override string ImageName => "ClosedPoly";

        public override string Details { get; }
    }
}
