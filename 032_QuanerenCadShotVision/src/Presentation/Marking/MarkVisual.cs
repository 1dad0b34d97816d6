/*
 * Draws a mark as a crosshair of two line segments and a circle, all centred on the mark's
 * location and coloured by a user setting chosen from the mark type. The first constructor builds
 * these shapes through BuildMarkDescriptions. The second builds none and instead receives an
 * existing ElementVisual with a translation to the element location. Hit testing uses a square
 * around the location scaled by the viewer's scale factor, and it is enabled only in element
 * selection mode.
 */
using Quaneren.CadShotVision.Presentation.Perimeter;
using Quaneren.CadShotVision.Presentation.Visuals;
using Quaneren.CadShotVision.Settings;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using SharpDX;
using SharpDX.Direct2D1;
using System;
using System.Collections.Generic;

namespace Quaneren.CadShotVision.Presentation.Marking
{
    internal sealed class MarkVisual : CadShotVisual
    {
        // Radius of the crosshair
        private const double Radius = 10.0;

        public MarkVisual( Mark mark, ICadShotEditor editor, bool isVisible = true, RenderDescriptionLoadOption loadOption = RenderDescriptionLoadOption.AddToCanvas ) : base( mark, editor,
            Matrix3x2.Identity, isVisible, loadOption )
        {
            // The descriptions are made once here, so the mark's location and type are read only
            // at construction.
            AddRenderDescriptions( BuildMarkDescriptions( Editor, mark.Location, mark.Type ) );
        }

        public MarkVisual( CadShotElement element, ICadShotEditor editor, ElementVisual visual, bool isVisible = true ) : base( element, editor, null, visual,
            Matrix3x2.Translation( element.Location.ToVector2() ), isVisible )
        {
        }

        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Circle;

        public static IEnumerable<RenderDescription> BuildMarkDescriptions( IEditor editor, Point2d location, MarkType type )
        {
            // Both arms run from -10 to Radius (10) about the origin, making the crosshair 20
            // units across before the translation below moves it to the location.
            var horizontalLine = new Line2d( new Point2d( -10, 0 ), new Point2d( Radius, 0 ) );
            var verticalLine   = new Line2d( new Point2d(  0, -10 ), new Point2d(  0, Radius ) );

            // All three shapes share one translation, so they stay centred on the same point.
            var transform = Matrix3x2.Translation( location.ToVector2() );

            // The brush is resolved once and reused by every shape, so the lines and circle always
            // share a color.
            var brush = GetBrush( editor, type );

            yield return new RenderDescription(
                new GeometryElement( new TransformedGeometry( editor.Canvas.Factory, LineBuilder.Make( horizontalLine ), transform ), brush, BasicElementFlags.None ) )
            {
                // Each of the three shapes uses the same rendering group and Z-order.
                RenderingGroup = CadShotEditorMode.ElementSelection,
                ZOrder         = CadShotRenderingZOrders.Mark,
            };

            yield return new RenderDescription(
                new GeometryElement( new TransformedGeometry( editor.Canvas.Factory, LineBuilder.Make( verticalLine ), transform ), brush, BasicElementFlags.None ) )
            {
                RenderingGroup = CadShotEditorMode.ElementSelection,
                ZOrder         = CadShotRenderingZOrders.Mark,
            };

            // The circle is built at the origin with both radii equal to the arm length and is
            // positioned by the same transform as the lines.
            yield return new RenderDescription( new EllipseElement( new SharpDX.Direct2D1.Ellipse( Vector2.Zero, 10, 10 ), transform, brush, -1, BasicElementFlags.None ) )
            {
                RenderingGroup = CadShotEditorMode.ElementSelection,
                ZOrder         = CadShotRenderingZOrders.Mark,
            };
        }

        /// <summary>
        /// Looks up the user brush for the color setting that matches the type and returns it as an
        /// int. Any MarkType value outside the three cases throws.
        /// </summary>
        private static int GetBrush( IEditor editor, MarkType type )
        {
            switch ( type )
            {
                case MarkType.Pattern:
                    return editor.Brushes.User[ Settings.Settings.Default.PatternMarkColor ];
                case MarkType.Hole:
                    return editor.Brushes.User[ Settings.Settings.Default.HoleMarkColor ];
                case MarkType.Table:
                    return editor.Brushes.User[ Settings.Settings.Default.TableMarkColor ];
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override RectangularBounds GetHitTestableBounds()
        {
            var location = Element.Location;
            // Dividing by the scale factor makes the box track zoom: with ScaleFactor 2 the
            // half-size is 5, and with 0.5 it is 20.
            var radius   = Radius / Editor.Canvas.Viewer.ScaleFactor;

            // The box spans location ± radius on both axes, so it is a square of side 2 × radius
            // around the mark.
            return new RectangularBounds( new Point2d( location.X - radius, location.Y - radius ), new Point2d( location.X + radius, location.Y + radius ) );
        }

        /// <summary>
        /// Gets whether this visual can be hit tested in the specified editor mode.
        /// </summary>
        public override bool InHitTestableMode( CadShotEditorMode mode ) => mode == CadShotEditorMode.ElementSelection;
    }
}
