/*
 * Finds and activates the perimeter visual nearest a view point. TryActivateVisual asks
 * GetNearestPoint, which keeps only visuals enabled in EnabledMap for the given state. It converts
 * each element's location plus its parent pattern's location into view coordinates and picks the
 * closest one within the snapping tolerance. One visual at a time is tracked in ActiveVisual; a
 * hit makes the new visual Active and returns the previous one to Normal, and a miss returns the
 * tracked one to Normal. Every state change is requested with DoNotRender.
 */
using System;
using System.Linq;
using Quaneren.CadShotVision.Presentation.Perimeter.Notches;
using Quaneren.CadShotVision.Presentation.Perimeter.Points;
using Quaneren.CadShotVision.Presentation.Visuals;
using Quaneren.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Selectors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;

namespace Quaneren.CadShotVision.Presentation.Perimeter.Selectors
{
    public abstract class PerimeterElementSelector<TKey, TItem> : VisualSelector<bool, TKey, TItem>
        where TKey : PerimeterElement
        where TItem : CadShotVisual
    {
        /// <summary>
        /// Compared against distances between view points, so it is in view units. The check is
        /// inclusive: 30 snaps, 30.5 does not.
        /// </summary>
        private const double SnappingTolerance = 30;

        protected PerimeterElementSelector(
            CadShotEditor editor,
            Func<TKey, bool, bool> visualValidationFunc)
            : base(visualValidationFunc)
        {
            Editor = editor;
        }

        protected CadShotEditor Editor { get; }

        public TItem ActiveVisual { get; private set; }

        /// <summary>
        /// Returns true whenever some enabled visual lies within tolerance, even if it was already
        /// active.
        /// </summary>
        public sealed override bool TryActivateVisual(Vector2 point, bool state)
        {
            var closestVisual = GetNearestPoint(point, state);

            if (!(closestVisual is null))
            {
                //No need to activate it if it's already active.
                if (closestVisual.State == VisualAvailabilityState.Active)
                {
                    return true;
                }

                ActivatePoint(closestVisual);
                return true;
            }

            // Only reached when nothing is within tolerance, so a miss clears the current
            // activation.
            if (ActiveVisual != null)
            {
                ActiveVisual.SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.DoNotRender);
                ActiveVisual = null;
            }

            return false;
        }

        private TItem GetNearestPoint(Vector2 point, bool state)
        {
            var minValue = double.PositiveInfinity;
            TItem closestVisual = null;
            // EnabledMap is indexed first by state and then by element Id, so a visual is
            // considered only if it is enabled for this state.
            foreach (var pair in GetVisuals().Where(p => EnabledMap[state][GetKeyId(p.Key)]))
            {
                var parentPattern = Editor.GetPattern(pair.Key.ParentPatternId);
                // Element locations are relative to their pattern, so the pattern location is
                // added before converting. Example: element (2,3) on a pattern at (100,50) is
                // converted as (102,53).
                var viewPoint = Editor.Canvas.Viewer.GetViewPoint((pair.Key.Location + parentPattern.Location).ToVector2());
                var distance = (point - viewPoint).Length();
                // The strict less-than keeps the earlier visual when two are equally near.
                if (distance <= SnappingTolerance && distance < minValue)
                {
                    minValue = distance;
                    closestVisual = pair.Value;
                }
            }

            return closestVisual;
        }

        private void ActivatePoint(TItem visual)
        {
            // The previously active visual goes back to Normal, the same as on a miss.
            ActiveVisual?.SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.DoNotRender);
            ActiveVisual = visual;
            ActiveVisual.SetVisualState(VisualAvailabilityState.Active, SelectionStateRenderOption.DoNotRender);
        }

        /// <summary>
        /// Elements are identified by their Id, which is also the second key of EnabledMap.
        /// </summary>
        protected sealed override Guid GetKeyId(TKey item) => item.Id;
        protected sealed override void Render() => Editor.Canvas.Render();
    }
}
