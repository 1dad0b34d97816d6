/*
 * Draws a separator line across the full printable image bounds, vertical at the element's X or
 * horizontal at its Y. The line is two stroked descriptions built on one geometry: a solid
 * background and a dashed foreground above it. SetVisualState sets the stroke width and visibility
 * of both for each availability state, then renders once unless told not to. Hit testing inflates
 * the bounds by a margin scaled to the zoom, so the thin line stays easy to hover and grab at any
 * zoom.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Imaging;
using Quaneren.PrintedGraphics.Editor.Elements;
using SharpDX;
using SharpDX.Direct2D1;

namespace Quaneren.PrintedGraphics.Editor.Visuals
{
    public sealed class SeparatorVisual : ElementVisual
    {
        #region Fields

        /// <summary>
        /// Stroke widths per state: Normal uses 1.5, Selected uses the 2.5 "available" width, and
        /// Active uses 3.5. Hidden keeps whatever width was last set.
        /// </summary>
        internal const float NormalStrokeThickness = 1.5f;
        internal const float AvailableStrokeThickness = 2.5f;
        internal const float ActiveStrokeThickness = 3.5f;

        #endregion

        #region Constructors

        public SeparatorVisual(Separator element, IPrintedGraphicsEditor editor) :
            base(element, editor, editor, Matrix3x2.Identity, true)
        {
            // Unlike the other visuals, separators stay hit-testable so they can be hovered and
            // dragged.
            AddRenderDescriptions(BuildDescriptions(editor, element.IsVertical, element.Location));
        }

        public SeparatorVisual(Separator element, ElementVisual visual, IPrintedGraphicsEditor editor) :
            base(element, editor, editor, Matrix3x2.Identity, true)
        {
            AddRenderDescriptions(BuildDescriptions(editor, element.IsVertical, element.Location));

            // It's OK to do this here because the new AddRenderDescriptions doesn't trigger an
            // editor.Canvas.Render() call
            IsSelected = visual.IsSelected;
            // DoNotRender matters here because this override otherwise calls Canvas.Render.
            SetVisualState(visual.State, SelectionStateRenderOption.DoNotRender);
            SetVisibility(visual.IsVisible);
        }

        #endregion

        #region Overrides

        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Rectangle;


        /// <summary>

        /// Brushes are taken from the editor's brush table by name, so no element has an index of its own.

        /// </summary>

        public override int GetBrushIndex<T>(T element) => -1;
        /// <summary>
        /// The cursor shows the direction the line can move: left-right for a vertical separator
        /// and up-down for a horizontal one.
        /// </summary>
        public override Cursor HoverCursor
            => ElementAs<Separator>().IsVertical ? Cursors.SizeWE : Cursors.SizeNS;

        public static IReadOnlyCollection<RenderDescription> BuildDescriptions(IPrintedGraphicsEditor editor,
            bool isVertical, 
            Point2d location)
        {
            // The line spans the image bounds as transformed by the editor, not just the element
            // location, so the separator always runs edge to edge.
            var printableBounds = editor.GetTransformedImageBounds();

            Point2d origin, end;
            // For a vertical line only X comes from the location and Y runs from Min to Max. For a
            // horizontal line it is the reverse.
            if (isVertical)
            {
                origin = new Point2d(location.X, printableBounds.Min.Y);
                end = new Point2d(location.X, printableBounds.Max.Y);
            } else
            {
                origin = new Point2d(printableBounds.Min.X, location.Y);
                end = new Point2d(printableBounds.Max.X, location.Y);
            }

            var dash = new StrokeStyle(ResourceManager.Direct2DFactory, 
                new StrokeStyleProperties() {DashStyle = DashStyle.Dash});
            // One geometry instance is shared by both descriptions, so the two strokes always lie
            // exactly on top of each other.
            var geometry = LineBuilder.Make(new Line2d(origin, end));

            // Both elements start with the scaled width option. The first SetVisualState call to
            // Normal, Active or Selected switches them to the element's own width.
            var background = new GeometryElement(
                                geometry,
                                editor.Brushes.Common[GraphicsBrush.SeparatorBackground], 
                                BasicElementFlags.None,
                                GeometryDrawMethod.Stroked, 
                                NormalStrokeThickness, 
                                GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled);
            var forground = new GeometryElement(
                                geometry, 
                                editor.Brushes.Common[GraphicsBrush.SeparatorForeground], 
                                BasicElementFlags.None,
                                GeometryDrawMethod.Stroked, 
                                NormalStrokeThickness, 
                                GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled, dash);

            return new [] {
                    new RenderDescription(background) {ZOrder = GraphicsRenderingZOrders.Separators},
                    new RenderDescription(forground) {ZOrder = GraphicsRenderingZOrders.Separators }
            };
        }

        public override RectangularBounds GetHitTestableBounds()
        {
            // Because you need a bounding box for hover and clicking. Constant for zoom level.
            var stupidWideness = 5 / Editor.Canvas.Viewer.ScaleFactor;
            // The margin is 5 divided by the viewer's scale factor. At ScaleFactor 2 that is 2.5
            // units and at 0.5 it is 10, so the grab area stays the same size on screen.
            return base.GetHitTestableBounds().Inflate(new Point2d(stupidWideness, stupidWideness));
        }

        public override bool SetVisualState(VisualAvailabilityState state, 
            SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
        {
            // When the base rejects the state, the descriptions are left as they are and no render
            // happens.
            if (!base.SetVisualState(state, renderOption))
                return false;

            // Cool part that makes these guys work in different editing/selection modes... needs 
            // to update stroke thickness each time we enter editing/marking mode
            foreach (var description in RenderDescriptions)
            {
                // Only geometry elements have stroke settings; both descriptions built above
                // qualify.
                if (!(description.Element is GeometryElement geometry)) continue;

                switch (state)
                {
                    case VisualAvailabilityState.Normal:
                        description.IsVisible = true;
                        geometry.StrokeWidth = NormalStrokeThickness;
                        geometry.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElement;
                        break;
                    // Hiding only clears visibility and the width option; StrokeWidth keeps its
                    // previous value for the next visible state.
                    case VisualAvailabilityState.Hidden:
                        description.IsVisible = false;
                        geometry.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                        break;
                    case VisualAvailabilityState.Active:
                        description.IsVisible = true;
                        geometry.StrokeWidth = ActiveStrokeThickness;
                        geometry.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElement;
                        break;
                    case VisualAvailabilityState.Selected:
                        description.IsVisible = true;
                        geometry.StrokeWidth = AvailableStrokeThickness;
                        geometry.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElement;
                        break;
                    default:
                        // Any new availability state must get a case here, or entering it throws
                        // after the base state has already changed.
                        throw new ArgumentOutOfRangeException(nameof(state), state, null);
                }
            }
            // Render happens only after all descriptions are updated, so one redraw shows the
            // whole change; DoNotRender leaves the redraw to the caller.
            switch (renderOption)
            {
                case SelectionStateRenderOption.Render:
                    // This is the only redraw for the whole change, made after every description
                    // has been updated.
                    Canvas.Render();
                    break;
                case SelectionStateRenderOption.DoNotRender:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(renderOption), renderOption, null);
            }

            return true;
        }

        #endregion
    }
}
