/*
 * Draws one template point in the editor as a 6 by 6 square around the point. The square is made
 * of two render descriptions, a filled one and a stroked perimeter, registered under the keys Fill
 * and Perimeter. Brush choice depends on the point's remaining freedom and on the visual's
 * availability state. Changing state through State or SetVisualState rewrites the brushes and
 * perimeter stroke on the existing elements and, by default, re-renders the editor canvas. The
 * second constructor passes an existing visual to the base constructor and then fetches both
 * descriptions by key instead of building them.
 */
using System;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Plugin.Templates.UI.Presentation.Editor;
using Plugin.Templates.UI.TemplateEditing;
using SharpDX;
using SharpDX.Direct2D1;
using Templates.Engine;
using AntialiasMode = SharpDX.Direct2D1.AntialiasMode;

namespace Plugin.Templates.UI.Presentation.Visuals
{
    public sealed class TemplatePointVisual : VisibilityToggleVisual, IAvailabilityStateVisual
    {
        /// <summary>
        /// Scale factor tied to each description's BypassElement alternate with a
        /// less-than-or-equal comparison, so at 0.25 or smaller the rectangle is swapped out. Both
        /// descriptions use the same level, so fill and perimeter drop out together.
        /// </summary>
        private const float TemplatePointCullFactor = 0.25f;
        private const string FillKey = "Fill";
        private const string PerimeterKey = "Perimeter";

        public TemplatePointVisual(IEditor editor, ToolMap toolMap, TemplatePoint point, IResourceLifetimeManager lifetimeManager,
            Matrix3x2 transform, VisualAvailabilityState state = VisualAvailabilityState.Normal)
            : base(lifetimeManager, toolMap, transform)
        {
            Editor = editor;
            Point = point;

            // _state must be set before BuildTemplatePointDescriptions runs, because that method
            // reads State for the perimeter stroke width, and both brush index properties read
            // _state.
            _state = state;

            BuildTemplatePointDescriptions(Point);
        }

        public TemplatePointVisual(IEditor editor, ToolMap toolMap, TemplatePoint point, TemplatePointVisual resource, Matrix3x2 transform,
            VisualAvailabilityState state = VisualAvailabilityState.Normal)
            : base(toolMap, resource, transform)
        {
            Editor = editor;
            Point = point;

            _state = state;

            // Hit-testability is copied from the source visual. The descriptions are not rebuilt
            // here, so both keys must already be present in NamedRenderDescriptions once the base
            // constructor returns.
            IsHitTestable = resource.IsHitTestable;
            PerimeterDescription = NamedRenderDescriptions[PerimeterKey];
            FillDescription = NamedRenderDescriptions[FillKey];
        }

        public IEditor Editor { get; }
        public TemplatePoint Point { get; }
        public override Canvas Canvas => Editor.Canvas;
        public RenderDescription PerimeterDescription { get; private set; }
        public RenderDescription FillDescription { get; private set; }

        /// <summary>
        /// Any element that is not a TemplatePoint gets -1. A point whose HasFreedomRemaining is
        /// false gets the disabled variant of its freedom brush.
        /// </summary>
        public override int GetBrushIndex<T>(T element)
        {
            var point = element as TemplatePoint;
            if (point == null)
                return -1;
            return GetBrushIndex(point, !point.HasFreedomRemaining);
        }

        /// <summary>
        /// FreedomRemaining 2, 1 and 0 map to the Used, UnusedPartially and Unused brushes, and the
        /// flag picks each one's disabled counterpart. Any other count returns -1 rather than
        /// throwing.
        /// </summary>
        public int GetBrushIndex(TemplatePoint point, bool disabled)
        {
            switch (point.FreedomRemaining)
            {
                case 2:
                    return Editor.Brushes.Common[disabled ? TemplateBrush.DescriptionPointUsedDisabled : TemplateBrush.DescriptionPointUsed];
                case 1:
                    return Editor.Brushes.Common[disabled ? TemplateBrush.DescriptionPointUnusedPartiallyDisabled : TemplateBrush.DescriptionPointUnusedPartially];
                case 0:
                    return Editor.Brushes.Common[disabled ? TemplateBrush.DescriptionPointUnusedDisabled : TemplateBrush.DescriptionPointUnused];
                default:
                    return -1;
            }
        }

        private void BuildTemplatePointDescriptions(TemplatePoint point)
        {
            // The square is 6 units wide and centred on the point. For example, a point at (10,
            // 20) gives a box from (7, 17) to (13, 23).
            var box = new RectangleF((float)point.X - 3f, (float)point.Y - 3f, 6f, 6f);
            FillDescription = new RenderDescription(
                new RectangleElement(box, Transform, CurrentFillBrushIndex, drawMethod: GeometryDrawMethod.Filled),
                //LODs
                new[] { new AlternateElement(new BypassElement(),
                    scaleFactorLevel: TemplatePointCullFactor,
                    scaleFactorComparison: LogicComparison.LessThanOrEqual) })
            {
                // The description is created hidden, so neither part of the point draws until
                // IsVisible is set on the descriptions.
                AntialiasMode = AntialiasMode.Aliased,
                ZOrder = TemplateRenderingZOrders.TemplatePoint,
                IsVisible = false,
            };
            // A stroke width of 4 with the override on applies only if the visual is created in
            // the Active state. Otherwise 1 is stored with the override off, which matches what
            // SetVisualState does for the other states.
            PerimeterDescription = new RenderDescription(
                new RectangleElement(box, Transform, CurrentPerimeterBrushIndex, drawMethod: GeometryDrawMethod.Stroked, strokeWidth: State == VisualAvailabilityState.Active ?
                    ActiveTemplatePointStrokeThickness : 1f, useStrokeWidthOverride: State == VisualAvailabilityState.Active),
                //LODs
                new[] { new AlternateElement(new BypassElement(),
                    scaleFactorLevel: TemplatePointCullFactor,
                    scaleFactorComparison: LogicComparison.LessThanOrEqual) })
            {
                AntialiasMode = AntialiasMode.Aliased,
                ZOrder = TemplateRenderingZOrders.TemplatePoint,
                IsVisible = false,
            };

            // The resource constructor reads back these same keys, so renaming either key breaks
            // that constructor.
            AddRenderDescription(FillDescription, FillKey);
            AddRenderDescription(PerimeterDescription, PerimeterKey);
        }

        /// <summary>
        /// Fill is transparent in Normal and Disabled, so only the perimeter shows in those states.
        /// Enabled and Active use the point's non-disabled freedom brush. An undefined enum value
        /// throws.
        /// </summary>
        public int CurrentFillBrushIndex
        {
            get
            {
                switch (_state)
                {
                    case VisualAvailabilityState.Normal:
                    case VisualAvailabilityState.Disabled:
                        return Editor.Brushes.Common[TemplateBrush.Transparent];
                    case VisualAvailabilityState.Enabled:
                    case VisualAvailabilityState.Active:
                        return GetBrushIndex(Point, false);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// The perimeter always uses the freedom brush. Only Disabled selects the disabled variant,
        /// whatever freedom the point has left.
        /// </summary>
        public int CurrentPerimeterBrushIndex
        {
            get
            {
                switch (_state)
                {
                    case VisualAvailabilityState.Disabled:
                        return GetBrushIndex(Point, true);
                    case VisualAvailabilityState.Normal:
                    case VisualAvailabilityState.Enabled:
                    case VisualAvailabilityState.Active:
                        return GetBrushIndex(Point, false);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Refreshes only the perimeter brush from the current state. It leaves the fill and stroke
        /// width alone and does not render.
        /// </summary>
        public void BrushPerimeterWithCurrentState()
        {
            PerimeterDescription.ElementAs<RectangleElement>(e =>
            {
                e.Brush = CurrentPerimeterBrushIndex;
            });
        }

        private const float ActiveTemplatePointStrokeThickness = 4f;

        private VisualAvailabilityState _state;

        public VisualAvailabilityState State
        {
            get { return _state; }
            set { SetVisualState(value); }
        }

        /// <summary>
        /// Returns false and does nothing when the state is unchanged, so repeated calls skip the
        /// redraw. Otherwise _state is assigned first, because both brush properties read it when
        /// the brushes are recomputed.
        /// </summary>
        public bool SetVisualState(VisualAvailabilityState state, SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
        {
            if (_state == state)
                return false;

            _state = state;

            var perimeterElement = (RectangleElement)PerimeterDescription.Element;
            var fillElement = (RectangleElement)FillDescription.Element;
            perimeterElement.Brush = CurrentPerimeterBrushIndex;
            fillElement.Brush = CurrentFillBrushIndex;
            switch (state)
            {
                case VisualAvailabilityState.Normal:
                case VisualAvailabilityState.Disabled:
                case VisualAvailabilityState.Enabled:
                    // Turning the override off is what drops the thick stroke. StrokeWidth is left
                    // at whatever an earlier Active state set.
                    perimeterElement.UseStrokeWidthOverride = false;
                    break;
                case VisualAvailabilityState.Active:
                    perimeterElement.StrokeWidth = ActiveTemplatePointStrokeThickness;
                    perimeterElement.UseStrokeWidthOverride = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }

            switch (renderOption)
            {
                // DoNotRender leaves redrawing to the caller, for example after several visuals
                // have changed.
                case SelectionStateRenderOption.Render:
                    Editor.Canvas.Render();
                    break;
                case SelectionStateRenderOption.DoNotRender:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(renderOption), renderOption, null);
            }

            return true;
        }
    }
}
