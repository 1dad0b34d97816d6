/*
 * Turns a drag of one corner handle of a text entity into per-axis scale factors. The constructor
 * resolves the handle's geometry point, converts its view-space grab offset into canvas units,
 * reads the entity bounds and names its four corners, then computes ScaleFactor. Every value is
 * fixed once the object is built. Each corner scales about the opposite corner, which stays put.
 */
using System;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;

namespace Quaneren.Presentation.Pattern.Elements.Font
{
    internal class FontGeometryScaleResults
    {
        public FontGeometryScaleResults(FontGeometryPointMutationSource source, Point2d point, FontGeometryPointProperty property)
        {
            Source = source ?? throw new ArgumentNullException(nameof(source));
            Point = point;
            Property = property;

            // A property with no geometry point stops construction here with a
            // NullReferenceException.
            GeometryPoint = source.VisualBuilder.GetGeometryPoint(property) ?? throw new NullReferenceException("Failed to get geometry point from property.");

            // The offset is brought into canvas units because it is subtracted from Point
            // alongside the bounds corners.
            Displacement = source.VisualBuilder.Editor.Canvas.Viewer.GetCanvasVector(GeometryPoint.ViewSpaceDisplacement).ToPoint2d();

            Bounds = source.Entity.GetBounds();
            // Min is taken as the lower-left corner, so Y grows upward here.
            LowerLeft = Bounds.Min;
            LowerRight = new Point2d(Bounds.Max.X, Bounds.Min.Y);
            UpperRight = Bounds.Max;
            UpperLeft = new Point2d(Bounds.Min.X, Bounds.Max.Y);
            // This must stay last, because GetScaleFactors reads Point, Displacement and the
            // corners assigned above.
            ScaleFactor = GetScaleFactors();
        }

        public FontGeometryPointMutationSource Source { get; }

        public Point2d Point { get; }
        public FontGeometryPointProperty Property { get; }

        public RectangularBounds Bounds { get; }

        public Point2d LowerLeft { get; }
        public Point2d LowerRight { get; }
        public Point2d UpperRight { get; }
        public Point2d UpperLeft { get; }

        public GeometryPoint GeometryPoint { get; }

        public Point2d Displacement { get; }

        public Vector2 ScaleFactor { get; }

        protected Vector2 GetScaleFactors()
        {
            switch (Property)
            {
                case FontGeometryPointProperty.Center:
                    throw new NotSupportedException("Can't get scale factors for center property.");
                case FontGeometryPointProperty.UpperLeft:
                    var ulVector = Point - Displacement - LowerRight;
                    var ulBasis = UpperLeft - LowerRight;
                    return (ulVector / ulBasis).ToVector2();
                case FontGeometryPointProperty.UpperRight:
                    // Example: with bounds (0,0)-(10,5), a handle moved to (20,10) with no offset
                    // gives (20,10) over (10,5), a factor of 2 on each axis.
                    var urVector = Point - Displacement - LowerLeft;
                    var urBasis = UpperRight - LowerLeft;
                    return (urVector / urBasis).ToVector2();
                case FontGeometryPointProperty.LowerRight:
                    var brVector = Point - Displacement - UpperLeft;
                    var brBasis = LowerRight - UpperLeft;
                    return (brVector / brBasis).ToVector2();
                case FontGeometryPointProperty.LowerLeft:
                    var blVector = Point - Displacement - UpperRight;
                    var blBasis = LowerLeft - UpperRight;
                    return (blVector / blBasis).ToVector2();
                default:
                    throw new ArgumentOutOfRangeException(nameof(Property), Property, null);
            }
        }
    }
}
