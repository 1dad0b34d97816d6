/*
 * Draws a marker as a cross hair inside a circle at the element's location, and changes its stroke
 * widths when its availability state changes. BuildMarkDescriptions yields three shapes (a
 * horizontal line, a vertical line and a circle), each twice: a wide background stroke under a
 * thin foreground stroke, told apart by z-order. Both constructors add these descriptions, and the
 * second then copies selection, state and visibility from another visual. SetVisualState later
 * walks the descriptions, uses each one's z-order to choose its width, and can render the canvas
 * at once.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using SharpDX;
using SharpDX.Direct2D1;
using IEditor = Quaneren.Presentation.Imaging.IEditor;

namespace Quaneren.PrintedGraphics.Editor.Visuals
{
    public sealed class MarkerVisual : ElementVisual
    {
        /// <summary>
        /// Builds a new marker for the element, never in the removing style.
        /// </summary>
        public MarkerVisual(MarkerElement element, IPrintedGraphicsEditor editor)
            : base(element, editor, editor, Matrix3x2.Identity)
        {
            AddRenderDescriptions(BuildMarkDescriptions(editor, element.Location, element.IsMaster, false));
        }

        /// <summary>
        /// Takes over from another visual for the same element. The descriptions are added first,
        /// because SetVisualState below only adjusts descriptions already present in
        /// RenderDescriptions.
        /// </summary>
        public MarkerVisual(MarkerElement element, ElementVisual visual, IPrintedGraphicsEditor editor)
            : base(element, editor, editor, Matrix3x2.Identity)
        {
            AddRenderDescriptions(BuildMarkDescriptions(editor, element.Location, element.IsMaster, false));

            // Transfer state
            IsSelected = visual.IsSelected;
            // DoNotRender applies the old visual's state to this one without forcing a canvas
            // render while the swap is in progress.
            SetVisualState(visual.State, SelectionStateRenderOption.DoNotRender);
            // This runs after SetVisualState, which has already set IsVisible on every geometry
            // description.
            SetVisibility(visual.IsVisible);
        }

        /// <summary>
        /// An iterator: nothing is built until the result is enumerated, and each enumeration
        /// creates new geometries. It yields six descriptions: background and foreground pairs for
        /// the horizontal line, the vertical line and the circle, all moved to location. When
        /// choosing the circle's outer brush, removing takes precedence over isMaster. The line
        /// backgrounds always use the plain background brush.
        /// </summary>
        public static IEnumerable<RenderDescription> BuildMarkDescriptions(IPrintedGraphicsEditor editor, Point2d location, bool isMaster, bool removing)
        {
            int backgroundBorderBrush;
            if (removing)
            {
                backgroundBorderBrush = editor.Brushes.Common[GraphicsBrush.RemovalMarker];
            }
            else if (isMaster)
            {
                backgroundBorderBrush = editor.Brushes.Common[GraphicsBrush.MasterMarkerBackgroundBorder];
            }
            else
            {
                backgroundBorderBrush = editor.Brushes.Common[GraphicsBrush.MarkerBackgroundBorder];
            }
            int backgroundBrush = editor.Brushes.Common[GraphicsBrush.MarkerBackground];
            int foregroundBrush = editor.Brushes.Common[GraphicsBrush.MarkerForeground];

            // All six shapes share this translation, so they are built around (0, 0) and moved to
            // location. For location (50, 20), the horizontal line runs from (40, 20) to (60, 20).
            var transform = Matrix3x2.Translation(location.ToVector2());

            // Horizontal, background
            var backgroundHGeometry = new TransformedGeometry(
                ResourceManager.Direct2DFactory,
                LineBuilder.Make(new Line2d(new Point2d(-10, 0), new Point2d(Radius, 0))),
                transform);
            // Each background and foreground pair has the same shape; only the brush, the stroke
            // width (3 versus 1) and the z-order differ. SetVisualState reads that z-order to tell
            // them apart.
            yield return new RenderDescription(
                new GeometryElement(backgroundHGeometry, backgroundBrush, BasicElementFlags.None, GeometryDrawMethod.Stroked, BackgroundStrokeWidth,
                    GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled),
                null)
            { ZOrder = GraphicsRenderingZOrders.MarkerBackground };

            // Horizontal, foreground
            var foregroundHGeometry = new TransformedGeometry(
                ResourceManager.Direct2DFactory,
                LineBuilder.Make(new Line2d(new Point2d(-10, 0), new Point2d(Radius, 0))),
                transform);
            yield return new RenderDescription(
                new GeometryElement(foregroundHGeometry, foregroundBrush, BasicElementFlags.None, GeometryDrawMethod.Stroked, ForegroundStrokeWidth,
                    GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled),
                null)
            { ZOrder = GraphicsRenderingZOrders.MarkerForeground };

            // Vertical, background
            var backgroundVGeometry = new TransformedGeometry(
                ResourceManager.Direct2DFactory,
                LineBuilder.Make(new Line2d(new Point2d(0, -10), new Point2d(0, Radius))),
                transform);
            yield return new RenderDescription(
                new GeometryElement(backgroundVGeometry, backgroundBrush, BasicElementFlags.None, GeometryDrawMethod.Stroked,
                    BackgroundStrokeWidth, GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled),
                null)
            { ZOrder = GraphicsRenderingZOrders.MarkerBackground };

            // Vertical, foreground
            var foregroundVGeometry = new TransformedGeometry(
                ResourceManager.Direct2DFactory,
                LineBuilder.Make(new Line2d(new Point2d(0, -10), new Point2d(0, Radius))),
                transform);
            yield return new RenderDescription(
                new GeometryElement(foregroundVGeometry, foregroundBrush, BasicElementFlags.None, GeometryDrawMethod.Stroked,
                    ForegroundStrokeWidth, GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled),
                null)
            { ZOrder = GraphicsRenderingZOrders.MarkerForeground };

            // Background
            var backgroundCircleGeometry = new TransformedGeometry(
                ResourceManager.Direct2DFactory,
                CircleBuilder.Make(Point2d.Zero.ToVector2(), (float)Radius),
                transform);
            // Only the circle's background uses backgroundBorderBrush, so it is the one part that
            // shows removal or master styling.
            yield return new RenderDescription(
                new GeometryElement(backgroundCircleGeometry, backgroundBorderBrush, BasicElementFlags.None, GeometryDrawMethod.Stroked, BackgroundStrokeWidth,
                    GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled),
                null)
            { ZOrder = GraphicsRenderingZOrders.MarkerBackground };

            // Foreground
            var foregroundCircleGeometry = new TransformedGeometry(
                ResourceManager.Direct2DFactory,
                CircleBuilder.Make(Point2d.Zero.ToVector2(), (float)Radius),
                transform);
            yield return new RenderDescription(
                new GeometryElement(foregroundCircleGeometry, foregroundBrush, BasicElementFlags.None, GeometryDrawMethod.Stroked, ForegroundStrokeWidth,
                    GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled),
                null)
            { ZOrder = GraphicsRenderingZOrders.MarkerForeground };
        }

        /// <summary>
        /// Cross hair radius.
        /// </summary>
        /// <remarks>By definition, imager and writer use same size.</remarks>
        internal const double Radius = 10;

        /// <summary>
        ///     Marker background stroke width in device-independent pixels.
        /// </summary>
        private const float BackgroundStrokeWidth = 3.0f;

        /// <summary>
        ///     Marker foreground stroke width in device-independent pixels.
        /// </summary>
        private const float ForegroundStrokeWidth = 1.0f;

        /// <summary>
        ///     Relative stroke thickness that corresponds to an available but inactive visual.
        /// </summary>
        private const float BackgroundAvailableStrokeThickness = BackgroundStrokeWidth * 1.5f;

        /// <summary>
        ///     Relative stroke thickness that corresponds to an available but inactive visual.
        /// </summary>
        private const float ForegroundAvailableStrokeThickness = ForegroundStrokeWidth * 2.5f;

        /// <summary>
        ///     Relative stroke thickness that corresponds to an active visual.
        /// </summary>
        private const float BackgroundActiveStrokeThickness = 5.5f;

        /// <summary>
        ///     Relative stroke thickness that corresponds to an active visual.
        /// </summary>
        private const float ForegroundActiveStrokeThickness = ForegroundStrokeWidth * 3.5f;

        /// <summary>
        /// Rectangle matches GetHitTestableBounds, which returns a square around the marker.
        /// </summary>
        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Rectangle;


        /// <summary>

        /// Brushes are taken from the editor's brush table by name, so no element has an index of its own.

        /// </summary>

        public override int GetBrushIndex<T>(T element) => -1;

        /// <summary>
        ///     Gets the rectangular region that can be used for hit testing.
        /// </summary>
        /// <returns>
        ///     The rectangular region that can be used for hit testing.
        /// </returns>
        public override RectangularBounds GetHitTestableBounds()
        {
            var center = Element.Location;
            // The hit area extends one screen unit beyond the ring. For example, at ScaleFactor 2
            // the half-width is 10 + 1 / 2 = 10.5 document units, so it covers the drawn ring.
            double testRadius = Radius + 1.0 / Editor.Canvas.Viewer.ScaleFactor;
            // The bounds are given as two opposite corners of a square with side 2 * testRadius,
            // centered on the location.
            return new RectangularBounds(
                new[]
                {
                    new Point2d(center.X - testRadius, center.Y - testRadius),
                    new Point2d(center.X + testRadius, center.Y + testRadius)
                });
        }

        /// <summary>
        /// Returns false without touching any description when the base rejects the state change.
        /// Otherwise it applies widths and visibility to each description and returns true after
        /// the optional render.
        /// </summary>
        public override bool SetVisualState(VisualAvailabilityState state, SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
        {
            if (!base.SetVisualState(state, renderOption))
            {
                return false;
            }

            // Adjust the appearance of the circle as needed.
            foreach (RenderDescription description in RenderDescriptions)
            {
                var element = description.Element;
                if (element == null)
                {
                    continue;
                }
                if (element is GeometryElement geometryElement)
                {
                    switch (state)
                    {

                        case VisualAvailabilityState.Normal:
                            description.IsVisible = true;
                            // Normal widths are 3 for the background z-order and 1 for the rest.
                            geometryElement.StrokeWidth = (description.ZOrder == GraphicsRenderingZOrders.MarkerBackground)
                                ? BackgroundStrokeWidth
                                : ForegroundStrokeWidth;
                            geometryElement.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                            break;

                        // Hidden only hides the description and leaves StrokeWidth as it was; the
                        // next Normal, Active or Selected state sets the widths again.
                        case VisualAvailabilityState.Hidden:
                            description.IsVisible = false;
                            geometryElement.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                            break;

                        // Active widths: background 5.5 and foreground 1 * 3.5 = 3.5.
                        case VisualAvailabilityState.Active:
                            description.IsVisible = true;
                            geometryElement.StrokeWidth = (description.ZOrder == GraphicsRenderingZOrders.MarkerBackground)
                                ? BackgroundActiveStrokeThickness
                                : ForegroundActiveStrokeThickness;
                            geometryElement.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                            break;

                        // Selected uses the middle widths: background 3 * 1.5 = 4.5 and foreground
                        // 1 * 2.5 = 2.5.
                        case VisualAvailabilityState.Selected:
                            description.IsVisible = true;
                            geometryElement.StrokeWidth = (description.ZOrder == GraphicsRenderingZOrders.MarkerBackground)
                                ? BackgroundAvailableStrokeThickness
                                : ForegroundAvailableStrokeThickness;
                            geometryElement.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                            break;

                        default:
                            // An unlisted state throws here; descriptions handled earlier in the
                            // loop keep their new settings.
                            throw new ArgumentOutOfRangeException(nameof(state), state, null);
                    }
                }
            }

            switch (renderOption)
            {
                // To avoid a flash of the selection state change, force it to re-render now.
                case SelectionStateRenderOption.Render:
                    // After rendering the canvas, control falls through to the DoNotRender case,
                    // which returns true.
                    Canvas.Render();
                    goto case SelectionStateRenderOption.DoNotRender;

                case SelectionStateRenderOption.DoNotRender:
                    return true;

                default:
                    // An unknown render option throws only after the descriptions have already
                    // been updated.
                    throw new ArgumentOutOfRangeException(nameof(renderOption), renderOption, null);
            }
        }
    }
}
