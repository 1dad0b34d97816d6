/*
 * Builds the on-screen shapes for a paint layer: a polyline through the layer's canvas points,
 * stroked at the brush diameter from settings, plus filled end caps whose shape depends on the
 * brush type. Circle brushes rely on round stroke caps and add a filled circle only for a
 * single-point stroke. Square brushes use flat caps and draw a filled square at the first and last
 * point. The second constructor builds nothing and wraps an existing ElementVisual, and the visual
 * never takes part in hit testing.
 */
using Quaneren.CadShotVision.Presentation.Perimeter;
using Quaneren.CadShotVision.Presentation.Visuals;
using Quaneren.CadShotVision.Settings;
using Quaneren.CadShotVision.Tools.Painting;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using SharpDX;
using SharpDX.Direct2D1;
using System;
using System.Linq;

namespace Quaneren.CadShotVision.Presentation.Marking
{
    /// <summary>
    ///     Represents a drawn color path for an un-baked layer.
    /// </summary>
    internal sealed class PaintVisual : CadShotVisual
    {
        public PaintVisual( PaintLayer layer, ICadShotEditor editor ) : base( layer, editor, Matrix3x2.Identity )
        {
            IsHitTestable = false;

            var diameter = Settings.Settings.Default.PaintBrushSize;
            // For example, a brush size of 10 gives a radius of 5, so a square cap spans 10 units,
            // matching the stroke width.
            var radius   = diameter * 0.5;
            switch ( layer.BrushType )
            {
                case BrushType.Circle:
                    // With more than one point the stroke's round caps already cover the ends, so
                    // a circle is added only when there is no segment to stroke.
                    if ( layer.CanvasPoints.Count == 1 )
                        RenderDescriptions.Add( MakeCircleCapDescription( layer.CanvasPoints.First(), radius ) );
                    break;
                case BrushType.Square:
                    // A Square layer needs at least one point, because First throws on an empty
                    // list. A Circle layer with no points gets no descriptions at all.
                    RenderDescriptions.Add( MakeSquareCapDescription( layer.CanvasPoints.First(), radius ) );
                    // For a single point the last-point cap would duplicate the first, so it is
                    // added only for longer strokes.
                    if ( layer.CanvasPoints.Count > 1 )
                        RenderDescriptions.Add( MakeSquareCapDescription( layer.CanvasPoints.Last(), radius ) );
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // A polyline needs two points, so a single-point stroke is shown by its cap alone.
            if ( layer.CanvasPoints.Count > 1 )
            {
                // The line is stroked at the full diameter with the style from GetStrokeStyle, so
                // its width equals the cap size.
                RenderDescriptions.Add( new RenderDescription(
                                            new GeometryElement( 
                                                                 new TransformedGeometry( Canvas.Factory,
                                                                                          PolylineBuilder.Make( 
                                                                                                                new Poly2d( layer.CanvasPoints ) ),
                                                                                          Matrix3x2.Identity ),
                                                                 Editor.Brushes.User[ layer.Color ], BasicElementFlags.None, GeometryDrawMethod.Stroked,
                                                                 (float) diameter, GeometryStrokeWidthOptions.UseStrokeWidthFromElement, new StrokeStyle( Canvas.Factory, GetStrokeStyle( layer.BrushType ) ) ) )
                {
                    RenderingGroup = CadShotEditorMode.ElementSelection,
                    ZOrder         = CadShotRenderingZOrders.Paint,
                } );
            }
        }

        /// <summary>
        /// Builds no render descriptions; it hands the base an existing visual and a translation to
        /// the element's location.
        /// </summary>
        public PaintVisual( CadShotElement element, ICadShotEditor editor, ElementVisual visual ) : base( element, editor, null, visual, Matrix3x2.Translation( element.Location.ToVector2() ) )
        {
        }

        /// <summary>
        /// Builds a filled square of side 2 × strokeRadius centred on initialPoint. With point
        /// (100, 50) and radius 5, the corners run from (95, 45) to (105, 55).
        /// </summary>
        private RenderDescription MakeSquareCapDescription( Point2d initialPoint, double strokeRadius )
        {
            var polyPoints = new[]
            {
                new Point2d( initialPoint.X - strokeRadius, initialPoint.Y - strokeRadius ),
                new Point2d( initialPoint.X - strokeRadius, initialPoint.Y + strokeRadius ),
                new Point2d( initialPoint.X + strokeRadius, initialPoint.Y + strokeRadius ),
                new Point2d( initialPoint.X + strokeRadius, initialPoint.Y - strokeRadius ),
            };

            // The cast to PaintLayer holds because this helper is only called from the constructor
            // that takes a PaintLayer.
            return new RenderDescription(
                                         new GeometryElement( 
                                                              new TransformedGeometry( Canvas.Factory,
                                                                                       PolylineBuilder.Make( 
                                                                                                             new Poly2d( polyPoints ) ),
                                                                                       Matrix3x2.Identity ),
                                                              Editor.Brushes.User[ ( (PaintLayer) CadShotElement ).Color ], BasicElementFlags.None, GeometryDrawMethod.Filled,
                                                              1f, GeometryStrokeWidthOptions.UseStrokeWidthFromElement ) )
            {
                RenderingGroup = CadShotEditorMode.ElementSelection,
                ZOrder         = CadShotRenderingZOrders.Paint,
            };
        }

        /// <summary>
        /// Filled circle of the given radius at the point, with the same color, group and Z-order
        /// as the square cap, and the same reliance on the PaintLayer cast.
        /// </summary>
        private RenderDescription MakeCircleCapDescription( Point2d point, double radius )
        {
            return new RenderDescription(
                                         new GeometryElement( 
                                                              new TransformedGeometry( Canvas.Factory,
                                                                                       CircleBuilder.Make( 
                                                                                                           point.ToVector2(),
                                                                                                           (float) radius ),
                                                                                       Matrix3x2.Identity ),
                                                              Editor.Brushes.User[ ( (PaintLayer) CadShotElement ).Color ], BasicElementFlags.None, GeometryDrawMethod.Filled,
                                                              1f, GeometryStrokeWidthOptions.UseStrokeWidthFromElement ) )
            {
                RenderingGroup = CadShotEditorMode.ElementSelection,
                ZOrder         = CadShotRenderingZOrders.Paint,
            };
        }

        /// <summary>
        /// Circle brushes get round caps and joins, so the stroke's ends and corners look like a
        /// round brush. Square brushes get flat caps, which stop at the end points and leave the
        /// separately drawn squares to finish the ends, with mitred corners. Any other type throws.
        /// </summary>
        private static StrokeStyleProperties GetStrokeStyle( BrushType type )
        {
            switch ( type )
            {
                case BrushType.Circle:
                    return new StrokeStyleProperties
                    {
                        EndCap    = CapStyle.Round,
                        StartCap  = CapStyle.Round,
                        LineJoin  = LineJoin.Round,
                    };
                case BrushType.Square:
                    return new StrokeStyleProperties
                    {
                        EndCap    = CapStyle.Flat,
                        StartCap  = CapStyle.Flat,
                        LineJoin  = LineJoin.Miter,
                    };
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override bool InHitTestableMode( CadShotEditorMode mode ) => false;

        /// <summary>
        /// The perimeter is reported as a rectangle, unlike the circle used for marks.
        /// </summary>
        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Rectangle;
    }
}
