/*
 * Opens the closed poly and spline entities in the selection by replacing each one with a copy
 * that lacks its last point, and records the swap as an undoable operation. CanExecute caches its
 * answer in LastCanExecuteState and raises CanExecuteChanged only when that answer changes.
 * Execute maps the closed lines through OpenEntity and passes the old and new lists, with an
 * OpenGeometryReport, to ReplaceEntities. IsSelectedEntitiesOpen and GetElementSelectionResult
 * report how open the selection is.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using System.Linq;
using Quaneren.Presentation.Pattern.Features;

namespace Quaneren.Presentation.Pattern.Features
{
    public class OpenGeometry : Feature
    {
        public OpenGeometry(IEditor editor) : base(editor)
        {
        }

        /// <summary>
        /// The command should be enabled whenever the selection holds only Poly or Spline lines
        /// and at least one of them is closed
        /// </summary>
        public override bool CanExecute()
        {
            // The command is enabled only when the editor is idle, every selected entity is a poly
            // or spline, and at least one of them is closed; an empty selection fails.
            var lastExecuteState = IsIdle && EntityVisuals.SelectedInteractive.All(e => e is PolyEntity || e is SplineEntity) &&
                                   EntityVisuals.SelectedInteractive.Any(e => e is ContinuousEntity { IsClosed: true });
            if (lastExecuteState != LastCanExecuteState)
            {
                LastCanExecuteState = lastExecuteState;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            return lastExecuteState;
        }

        public override event EventHandler CanExecuteChanged;

        private static Entity OpenEntity(Entity entity)
        {
            switch (entity)
            {
                case PolyEntity poly:
                    // Drops the last point, so points A, B, C, A become A, B, C.
                    return poly.With(geometry: new(poly.Points.Take(poly.Geometry.Count - 1)));
                case SplineEntity spline:
                    // Drops the last control point; the new spline geometry is built without the
                    // closed flag argument.
                    return spline.With(geometry: new(spline.Geometry.ControlPoints.Take(spline.Geometry.GetControlPointCount() - 1)));
                default:
                    throw new ArgumentOutOfRangeException(nameof(entity));
            }
        }

        public override object Execute()
        {
            if (!CanExecute()) return null;
            // Lines that are already open are skipped, so they are not shortened.
            var entities = EntityVisuals.SelectedInteractive
                .Where(e => e is PolyEntity || e is SplineEntity)
                .Where(e => e is ContinuousEntity { IsClosed: true })
                .ToList().AsReadOnly();
            var replaceEntities = entities.Select(OpenEntity).ToList().AsReadOnly();
            // If nothing remains to open, no replacement or undo entry is made.
            if (replaceEntities.Count == 0)
                return null;

            ReplaceEntities(entities, replaceEntities, new OpenGeometryReport(entities, replaceEntities), false, true);
            return null;
        }

        public bool IsSelectedEntitiesOpen
        {
            get
            {
                if (!EntityVisuals.SelectedInteractive.Any())
                    return false;
                var continuousEntities = EntityVisuals.SelectedInteractive.Where(e => e is PolyEntity || e is SplineEntity).Cast<ContinuousEntity>().ToList();
                // True only if at least one poly or spline is selected and each of them is open;
                // other entity types are ignored.
                return continuousEntities.Count != 0 && continuousEntities.All(e => !e.IsClosed);
            }
        }

        public ElementSelectionResult GetElementSelectionResult()
        {
            if (!EntityVisuals.SelectedInteractive.Any())
                return ElementSelectionResult.False;
            var continuousEntities = EntityVisuals.SelectedInteractive.Where(e => e is PolyEntity || e is SplineEntity).Cast<ContinuousEntity>().ToList();
            if (continuousEntities.Count == 0)
                return ElementSelectionResult.False;
            // A selection holding both closed and open lines gives Mixed.
            if (continuousEntities.Any(e => e.IsClosed))
                if (continuousEntities.Any(e => !e.IsClosed))
                    return ElementSelectionResult.Mixed;
            // Here all lines share one state: True when all are open, False when all are closed.
            return continuousEntities.All(e => !e.IsClosed) ? ElementSelectionResult.True : ElementSelectionResult.False;
        }
    }
}
