/*
 * Draws a MarkerElement on the editor canvas as a cross of two 20-unit lines, plus a circle for a
 * hide marker or a square for a show marker, all centered on the element's location by one
 * translation matrix. Both constructors build these render descriptions through
 * BuildMarkDescriptions; the second also carries selection, visual state and visibility over from
 * the visual it replaces. SetVisualState walks the descriptions and sets visibility and stroke
 * width per state, handling line geometry and shape outlines differently, then renders the canvas
 * unless told not to. Hit testing uses a square of Radius divided by the viewer's scale factor
 * around the location.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;

using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;

using Core = Quaneren.Presentation.Core;
using Direct2D1 = SharpDX.Direct2D1;

namespace Plugin.HideShot.Editor.Visuals
{
    /// <inheritdoc />
    /// <summary>
    /// A visual used to represent a <see cref="MarkerElement"/>.
    /// </summary>
    public sealed class MarkerVisual : ElementVisual
    {
        /// <summary>
        /// Half-length of each cross line, radius of the hide circle, half-side of the show square,
        /// and the base half-size of the hit-test box.
        /// </summary>
        private const double Radius = 10.0;

        /// <summary>
        /// Stroke widths for the Normal and Active (or Selected) states; Active is thicker so the current
        /// marker stands out.
        /// </summary>
        private const float AvailableStrokeThickness = 2.5f;
        private const float ActiveStrokeThickness = 3.5f;

        /// <summary>
        /// Constructs a new <see cref="MarkerVisual"/>.
        /// </summary>
        /// <param name="element">The <see cref="Element"/> the visual represents.</param>
        /// <param name="editor">The <see cref="IEditor"/> the visual and element pair will be maintained by.</param>
        public MarkerVisual(MarkerElement element, IEditor editor)
            : base(element, editor, editor, Matrix3x2.Identity, true)
        {
            // Descriptions are built once here from the element's location and hide flag; nothing
            // in this class rebuilds them later, so a marker at a new location needs a new visual.
            AddRenderDescriptions(BuildMarkDescriptions(editor, element.Location, element.IsHideMarker));
        }

        /// <summary>
        /// Constructs a new <see cref="MarkerVisual"/>.
        /// </summary>
        /// <param name="element">The <see cref="Element"/> the visual represents.</param>
        /// <param name="visual">
        /// The <see cref="ElementVisual"/> to source the new visuals initial settings from; generally, this is the
        /// old visual that is being replaced by this one.
        /// </param>
        /// <param name="editor">The <see cref="IEditor"/> the visual and element pair will be maintained by.</param>
        public MarkerVisual(MarkerElement element, ElementVisual visual, IEditor editor)
            : base(element, editor, editor, Matrix3x2.Identity, true)
        {
            // Same shapes as the first constructor, built from the new element; the old visual
            // supplies only state, never geometry.
            AddRenderDescriptions(BuildMarkDescriptions(editor, element.Location, element.IsHideMarker));

            // Selection, visual state and visibility are copied from the old visual in this order.
            IsSelected = visual.IsSelected;

            // setting SelectionStateRenderOption.DoNotRender will cause the visual to
            //   update, but no explicit Canvas.Render() is required because we'll
            //   hide it right away anyway
            SetVisualState(visual.State, SelectionStateRenderOption.DoNotRender);
            SetVisibility(visual.IsVisible);
        }

        /// <summary>
        /// Iterator method: the descriptions are created as AddRenderDescriptions enumerates the
        /// result, not when this is called. It yields exactly three: the horizontal line, the
        /// vertical line and one outline shape.
        /// </summary>
        private static IEnumerable<RenderDescription> BuildMarkDescriptions(IEditor editor, Point2d location, bool isHide)
        {
            // Lines are built around the origin and moved by the transform below; with Radius 10
            // each spans -10 to 10 on its own axis.
            var horizontalLine = new Line2d(
                new Point2d(-Radius, 0), new Point2d(Radius, 0));

            var verticalLine = new Line2d(
                new Point2d(0, -Radius), new Point2d(0, Radius));

            // One brush serves all three shapes; the key is passed as object to index the
            // BrushMap<object> taken from the editor's common brushes, HideMarker for hide markers
            // and BackgroundMarker for show markers.
            var brush = ((BrushMap<object>)editor.Brushes.Common)[
                isHide ? (object)HideBrush.HideMarker : HideBrush.BackgroundMarker];

            // Translating by the location places every shape; a marker at (50, 30) draws its
            // horizontal line from (40, 30) to (60, 30).
            var transform = Matrix3x2.Translation(location.ToVector2());

            // Stroke width 1 with the scaled option is only the starting value; SetVisualState
            // replaces the width for every state except Hidden.
            yield return new RenderDescription(
                new GeometryElement(
                    new TransformedGeometry(
                        ResourceManager.Direct2DFactory,
                        LineBuilder.Make(horizontalLine),
                        transform),
                    brush,
                    BasicElementFlags.None,
                    GeometryDrawMethod.Stroked,
                    1,
                    GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled))
            {
                ZOrder = HidePerimeterRenderingZOrders.Markers
            };

            yield return new RenderDescription(
                new GeometryElement(
                    new TransformedGeometry(
                        ResourceManager.Direct2DFactory,
                        LineBuilder.Make(verticalLine),
                        transform),
                    brush,
                    BasicElementFlags.None,
                    GeometryDrawMethod.Stroked,
                    1,
                    GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled))
            {
                ZOrder = HidePerimeterRenderingZOrders.Markers
            };

            // The outline shape is the only thing that differs between hide and show markers.
            if (isHide)
            {
                // Circle of radius 10 at the origin, placed by the same transform as the cross
                // lines.
                yield return new RenderDescription(
                    new EllipseElement(
                        new Ellipse(Vector2.Zero, (float)Radius, (float)Radius),
                        transform,
                        brush,
                        -1,
                        BasicElementFlags.None,
                        GeometryDrawMethod.Stroked,
                        1,
                        false))
                {
                    ZOrder = HidePerimeterRenderingZOrders.Markers
                };
            }
            else
            {
                // Square from (-10, -10) with side 20, so the cross's four ends touch the middle
                // of its sides; the transform centers it on the location.
                yield return new RenderDescription(
                    new RectangleElement(
                        new RectangleF(-(float)Radius, -(float)Radius, 2 * (float)Radius, 2 * (float)Radius),
                        transform,
                        brush,
                        -1,
                        BasicElementFlags.None,
                        GeometryDrawMethod.Stroked,
                        1,
                        false))
                {
                    ZOrder = HidePerimeterRenderingZOrders.Markers
                };
            }
        }

        /// <inheritdoc />
        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Rectangle;

        /// <inheritdoc />
        public override RectangularBounds GetHitTestableBounds()
        {
            var center = Element.Location;
            // The offset shrinks as the viewer's scale factor grows: with ScaleFactor 2 it is 5,
            // so a marker at (50, 30) is hit between (45, 25) and (55, 35).
            var offset = Radius / Editor.Canvas.Viewer.ScaleFactor;

            // The bounds are given by two opposite corners of the box.
            return new RectangularBounds(new[]
            {
                new Point2d(center.X - offset, center.Y - offset),
                new Point2d(center.X + offset, center.Y + offset)
            });
        }

        /// <inheritdoc />
        public override bool SetVisualState(
            VisualAvailabilityState state,
            SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
        {
            // When the base rejects the state change, nothing below runs: no description is
            // touched and the canvas is not rendered.
            if (!base.SetVisualState(state, renderOption))
                return false;

            // Elements that are neither line geometry nor a rectangle or ellipse fall through the
            // outer switch unchanged.
            foreach (var description in RenderDescriptions)
            {
                switch (description.Element)
                {
                    // The two cross lines take their width directly on the geometry element.
                    case GeometryElement geometry:
                        switch (state)
                        {
                            case VisualAvailabilityState.Disabled:
                                description.IsVisible = true;
                                // Disabled (out of range) resets the cross to a thin zoom-invariant line of
                                // width 1.
                                geometry.StrokeWidth = 1.0f;
                                geometry.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                                break;

                            // Hidden leaves the stroke width as it was and only switches to the
                            // unscaled width option while the description is hidden.
                            case VisualAvailabilityState.Hidden:
                                description.IsVisible = false;
                                geometry.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElement;
                                break;

                            // Active and Selected share the thicker 3.5 width; Normal and Enabled
                            // use 2.5.
                            case VisualAvailabilityState.Active:
                            case VisualAvailabilityState.Selected:
                                description.IsVisible = true;
                                geometry.StrokeWidth = ActiveStrokeThickness;
                                geometry.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                                break;

                            case VisualAvailabilityState.Normal:
                            case VisualAvailabilityState.Enabled:
                                description.IsVisible = true;
                                geometry.StrokeWidth = AvailableStrokeThickness;
                                geometry.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                                break;

                            default:
                                // An unhandled state throws only after earlier descriptions in the
                                // loop may already have been changed and the base has accepted the
                                // state.
                                throw new ArgumentOutOfRangeException(nameof(state), state, null);
                        }

                        break;

                    // Circle and square outlines share one branch through their common
                    // ShapeElement type; their width is governed by an override flag rather than a
                    // width option.
                    case RectangleElement _:
                    case EllipseElement _:
                        var shape = (ShapeElement)description.Element;

                        switch (state)
                        {
                            case VisualAvailabilityState.Disabled:
                                description.IsVisible = true;
                                // Disabled and Hidden clear the override flag and leave
                                // StrokeWidth as it was; only Active, Selected, Normal and Enabled
                                // set a width and turn the flag on.
                                shape.UseStrokeWidthOverride = false;
                                break;

                            case VisualAvailabilityState.Hidden:
                                description.IsVisible = false;
                                shape.UseStrokeWidthOverride = false;
                                break;

                            case VisualAvailabilityState.Active:
                            case VisualAvailabilityState.Selected:
                                description.IsVisible = true;
                                shape.StrokeWidth = ActiveStrokeThickness;
                                shape.UseStrokeWidthOverride = true;
                                break;

                            case VisualAvailabilityState.Normal:
                            case VisualAvailabilityState.Enabled:
                                description.IsVisible = true;
                                shape.StrokeWidth = AvailableStrokeThickness;
                                shape.UseStrokeWidthOverride = true;
                                break;

                            default:
                                throw new ArgumentOutOfRangeException(nameof(state), state, null);
                        }
                        break;
                }
            }

            // DoNotRender skips the redraw so callers can batch changes and render once; any other
            // option throws.
            switch (renderOption)
            {
                // Render redraws the whole canvas for this single change.
                case SelectionStateRenderOption.Render:
                    Canvas.Render();
                    break;

                case SelectionStateRenderOption.DoNotRender:
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(renderOption), renderOption, null);
            }

            // True tells the caller the base accepted the state and the descriptions were updated.
            return true;
        }
    }
}
