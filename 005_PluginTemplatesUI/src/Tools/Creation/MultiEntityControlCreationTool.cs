/*
 * Extends the creation tool for controls anchored at a template point between two adjacent
 * entities. The constructor builds visual sets from points that pass IsPointValid with neighbors
 * that pass IsValidEntityNeighbor. It disables every visual in the out collection and every entity
 * visual that is not adjacent in any set, then renders. Subclasses call TryActivateSet with the
 * cursor position. It makes the nearest set under the cursor Active and returns the previous one
 * to Enabled. Cleanup returns every point and entity visual to Normal before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;
using SharpDX;
using Templates.Engine;

namespace Plugin.Templates.UI.Tools.Creation
{
    internal abstract class MultiEntityControlCreationTool : ControlCreationTool
    {
        #region Fields

        /// <summary>
        /// Candidate sets keyed by Guid; only these can be found by GetClosestVisualSet.
        /// </summary>
        private readonly Dictionary<Guid, ControlCreationVisualSet> _validVisuals;

        #endregion

        protected MultiEntityControlCreationTool(IEditor editor)
            : base(editor)
        {
            _validVisuals = ToolUtilities.CreateVisualSets(SelectedPattern, IsPointValid, IsValidEntityNeighbor, out var validVisuals);
            foreach (var validVisual in validVisuals)
            {
                validVisual.SetVisualState(VisualAvailabilityState.Disabled, SelectionStateRenderOption.DoNotRender);
            }

            // An entity visual counts as adjacent when it is AdjacentVisual1 or AdjacentVisual2 of
            // any candidate set; all others are disabled.
            foreach (var notAdjacentEntityVisual in SelectedPattern.EntityVisuals.Values.Where(e => !_validVisuals.Values.Any(v => v.AdjacentVisual1 == e || v.AdjacentVisual2 == e)))
            {
                notAdjacentEntityVisual.SetVisualState(VisualAvailabilityState.Disabled, SelectionStateRenderOption.DoNotRender);
            }

            Canvas.Render();
        }

        protected abstract bool IsPointValid(TemplatePoint point);

        protected abstract bool IsValidEntityNeighbor(TemplatePoint point, Entity entity);

        protected ControlCreationVisualSet ActiveSet { get; private set; }

        /// <summary>
        /// Returns true when a set lies under the point, whether it is already active or newly
        /// activated. Returns false otherwise, after putting any active set back to Enabled and
        /// rendering.
        /// </summary>
        protected bool TryActivateSet(Vector2 point)
        {
            var visual = GetClosestVisualSet(point);
            if (visual != null)
            {
                // Already active: nothing changes and no render happens, so repeated mouse moves
                // over the same set cost nothing.
                if (visual.State == VisualAvailabilityState.Active)
                {
                    return true;
                }

                ActivateSet(visual);
                return true;
            }

            if (ActiveSet != null)
            {
                ActiveSet.SetVisualState(VisualAvailabilityState.Enabled, SelectionStateRenderOption.Render);
                ActiveSet = null;
            }

            return false;
        }

        /// <summary>
        /// Hit-tests both adjacent entities in canvas coordinates at the viewer scale, then ranks
        /// the sets that are hit by the viewer-space distance from the cursor to the set's point.
        /// Returns null when no adjacent entity is hit.
        /// </summary>
        private ControlCreationVisualSet GetClosestVisualSet(Vector2 point)
        {
            var targetPoint = GetCanvasPoint(point).ToVector2();
            var distance = double.MaxValue;
            ControlCreationVisualSet result = null;
            foreach (var visual in _validVisuals)
            {
                if (!VisualHitTester.HitTestEntity(targetPoint, visual.Value.AdjacentVisual1, Editor.Canvas.Viewer.ScaleFactor) &&
                    !VisualHitTester.HitTestEntity(targetPoint, visual.Value.AdjacentVisual2, Editor.Canvas.Viewer.ScaleFactor))
                {
                    continue;
                }

                // The point position is relative to the pattern, so the pattern location is added
                // before converting to viewer coordinates.
                var viewPoint = GetViewerPoint((visual.Value.Point.Point + SelectedPattern.Pattern.Location).ToVector2());

                var currentDist = (point.ToPoint2d() - viewPoint).Abs();
                // Strict less-than keeps the first set found on a tie. Example: sets hit at
                // distances 12 and then 5 end with the 5 set.
                if (!(currentDist < distance))
                {
                    continue;
                }

                result = visual.Value;
                distance = currentDist;
            }

            return result;
        }

        private void ActivateSet(ControlCreationVisualSet visual)
        {
            // The previous set is demoted without rendering so the switch renders once below.
            ActiveSet?.SetVisualState(VisualAvailabilityState.Enabled, SelectionStateRenderOption.DoNotRender);

            ActiveSet = visual;
            ActiveSet.SetVisualState(VisualAvailabilityState.Active, SelectionStateRenderOption.DoNotRender);
            Canvas.Render();
        }

        /// <summary>
        /// Only visuals not already Normal are changed, each without its own render.
        /// </summary>
        public override void Cleanup()
        {
            foreach (var pointVisual in SelectedPattern.TemplatePointVisuals.Values)
            {
                if (pointVisual.State != VisualAvailabilityState.Normal)
                {
                    pointVisual.SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.DoNotRender);
                }
            }

            foreach (var entityVisual in SelectedPattern.EntityVisuals.Values)
            {
                if (entityVisual.State != VisualAvailabilityState.Normal)
                {
                    entityVisual.SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.DoNotRender);
                }
            }

            base.Cleanup();
        }
    }
}
