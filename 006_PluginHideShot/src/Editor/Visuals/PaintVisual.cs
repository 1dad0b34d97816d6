/*
 * Turns a PaintLayer into render descriptions: a stroked polyline through the layer's canvas
 * points when there are two or more, plus filled caps chosen by brush type. Circle brushes get a
 * round-capped line and, for a single point, a filled dot; square brushes get a flat-capped,
 * miter-joined line and filled squares at the first and last points. All shapes use the user brush
 * for the layer's color, the Paint z-order and an identity transform, and the visual is never
 * hit-testable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Quaneren.Core.Imaging;

using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using SharpDX;
using SharpDX.Direct2D1;

namespace Plugin.HideShot.Editor.Visuals
{
    /// <summary>
    /// A visual used to represent a paint layer.
    /// </summary>
    internal sealed class PaintVisual : ElementVisual
    {
        public PaintVisual(PaintLayer layer, IHidePerimeterEditor editor, IResourceLifetimeManager lifetimeManager)
            : base(layer, editor, lifetimeManager, Matrix3x2.Identity, true)
        {
            // Paint strokes take no part in hit testing.
            IsHitTestable = false;

            var width = layer.StrokeWidth;
            // Caps are sized by half the stroke width so they match the line; a width of 8 gives
            // radius 4 and caps 8 units across.
            var radius = width * 0.5;

            switch (layer.BrushType)
            {
                case BrushType.Circle:
                {
                    // Only a single-point stroke needs a dot; with two or more points the
                    // polyline's round caps already cover the ends, and with no points nothing is
                    // drawn.
                    if (layer.CanvasPoints.Count == 1)
                    {
                        var point = layer.CanvasPoints.First();
                        RenderDescriptions.Add(MakeCircleCapDescription(layer, point, radius));
                    }

                    break;
                }
                case BrushType.Square:
                {
                    // Square strokes always get a cap at the first point; an empty point list
                    // makes First() throw here.
                    var point = layer.CanvasPoints.First();
                    RenderDescriptions.Add(MakeSquareCapDescription(layer, point, radius));

                    // Flat line caps stop exactly at the end points, so the squares give both ends
                    // their square shape; a one-point stroke gets only the single square.
                    if (layer.CanvasPoints.Count > 1)
                    {
                        point = layer.CanvasPoints.Last();
                        RenderDescriptions.Add(MakeSquareCapDescription(layer, point, radius));
                    }
                    break;
                }
                default:
                    // Any other brush type throws before the polyline is added.
                    throw new ArgumentOutOfRangeException();
            }

            // The points are already in canvas coordinates, so the transform is identity and the
            // layer's origin is not applied.
            if (layer.CanvasPoints.Count > 1)
            {
                RenderDescriptions.Add(
                    new RenderDescription(
                        new GeometryElement(
                            new TransformedGeometry(
                                ResourceManager.Direct2DFactory,
                                PolylineBuilder.Make(new Poly2d(layer.CanvasPoints)),
                                Matrix3x2.Identity),
                            Editor.Brushes.User[layer.Color],
                            BasicElementFlags.None,
                            GeometryDrawMethod.Stroked,
                            (float)width,
                            strokeStyle: new StrokeStyle(ResourceManager.Direct2DFactory, GetStrokeStyle(layer.BrushType))))
                    {
                        ZOrder = HidePerimeterRenderingZOrders.Paint
                    });
            }
        }

        private RenderDescription MakeSquareCapDescription(
            PaintLayer layer,
            Point2d initialPoint,
            double strokeRadius)
        {
            // Corners of a square of side 2 * strokeRadius around the point: (10, 10) with radius
            // 4 gives (6, 6), (6, 14), (14, 14), (14, 6), filled as one polygon.
            var points = new List<Point2d>
            {
                new Point2d(initialPoint.X - strokeRadius, initialPoint.Y - strokeRadius),
                new Point2d(initialPoint.X - strokeRadius, initialPoint.Y + strokeRadius),
                new Point2d(initialPoint.X + strokeRadius, initialPoint.Y + strokeRadius),
                new Point2d(initialPoint.X + strokeRadius, initialPoint.Y - strokeRadius)
            };

            return new RenderDescription(
                new GeometryElement(
                    new TransformedGeometry(
                        ResourceManager.Direct2DFactory,
                        PolylineBuilder.Make(new Poly2d(points)),
                        Matrix3x2.Identity),
                    Editor.Brushes.User[layer.Color],
                    BasicElementFlags.None,
                    GeometryDrawMethod.Filled,
                    1,
                    GeometryStrokeWidthOptions.UseStrokeWidthFromElement))
            {
                ZOrder = HidePerimeterRenderingZOrders.Paint
            };
        }

        private RenderDescription MakeCircleCapDescription(
            PaintLayer layer,
            Point2d point,
            double radius)
        {
            // A filled circle of the given radius centered on the point, used only for one-point
            // circle strokes.
            return new RenderDescription(
                new GeometryElement(
                    new TransformedGeometry(
                        ResourceManager.Direct2DFactory,
                        CircleBuilder.Make(point.ToVector2(), (float)radius),
                        Matrix3x2.Identity),
                    Editor.Brushes.User[layer.Color],
                    BasicElementFlags.None,
                    GeometryDrawMethod.Filled,
                    1,
                    GeometryStrokeWidthOptions.UseStrokeWidthFromElement))
            {
                ZOrder = HidePerimeterRenderingZOrders.Paint
            };
        }

        /// <summary>
        /// Gets the <see cref="StrokeStyleProperties"/> corresponding to the given <paramref name="type"/>.
        /// </summary>
        /// <param name="type">The <see cref="BrushType"/> of stroke style to retrieve.</param>
        /// <returns>The <see cref="StrokeStyleProperties"/>.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown if the given <see cref="BrushType"/> does not have a style mapping in this method.
        /// </exception>
        private static StrokeStyleProperties GetStrokeStyle(BrushType type)
        {
            switch (type)
            {
                // Round caps and joins make the line look like a disk dragged along the path,
                // matching the circle dot.
                case BrushType.Circle:
                {
                    var props = new StrokeStyleProperties();
                    props.EndCap = props.StartCap = CapStyle.Round;
                    props.LineJoin = LineJoin.Round;
                    return props;
                }

                // Flat caps end the line at its end points, leaving the square caps added in the
                // constructor to shape the ends.
                case BrushType.Square:
                {
                    var props = new StrokeStyleProperties();
                    props.EndCap = props.StartCap = CapStyle.Flat;
                    props.LineJoin = LineJoin.Miter;
                    return props;
                }

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <inheritdoc />
        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Rectangle;

    }
}
