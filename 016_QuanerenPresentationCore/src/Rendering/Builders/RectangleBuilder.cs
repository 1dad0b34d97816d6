/*
 * Builds rectangle outlines as closed polylines, either from a position, size and rotation or from
 * a rectangle entity's own polygon. Each rectangle also gets a level-of-detail alternate whose
 * threshold depends on its longer side.
 */
namespace Quaneren.Presentation.Core.Rendering.Builders
{
    using System.Collections.Generic;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Quaneren.Presentation.Core.Rendering.Elements;
    using SharpDX;
    using SharpDX.Direct2D1;
    using Geometry = SharpDX.Direct2D1.Geometry;

    public static class RectangleBuilder
    {
        public static readonly float AlternateElementLevel0 = 1f;

        private static Poly2d GetRectanglePoly(float x, float y, float width, float height, float rotation)
        {
            Poly2d poly = new Poly2d();
            // Corners are laid out from the origin and then rotated and translated by a single
            // Transform2d; the fifth point repeats the first so that PolylineBuilder's 0.005
            // closing test closes the figure.
            poly.Add(new Point2d(0, 0));
            poly.Add(new Point2d(width, 0));
            poly.Add(new Point2d(width, height));
            poly.Add(new Point2d(0, height));
            poly.Add(new Point2d(0, 0));

            Transform2d t2d = new Transform2d();
            t2d.Rotate(rotation);
            t2d.Translate(new Point2d(x, y));

            return (Poly2d) poly.Transform(t2d).Result;
        }

        public static Geometry Make(float x, float y, float width, float height, float rotation)
        {
            Poly2d poly = GetRectanglePoly(x, y, width, height, rotation);
            return PolylineBuilder.Make(poly);
        }

        public static Geometry Make(RectangleEntity entity)
        {
            return PolylineBuilder.Make(entity.AsPoly);
        }

        private static AlternateElement GetAlternateElementLevel0(RectangleEntity entity)
        {
            RenderElement element = new BypassElement();
            // Uses the longer side: width 4 and height 10 give 1/10 = 0.1, and a larger rectangle
            // gets a smaller threshold.
            float scale = AlternateElementLevel0 / (float)System.Math.Max(entity.Width, entity.Height);

            return new AlternateElement(element, scale, LogicComparison.LessThanOrEqual);
        }

        public static IEnumerable<AlternateElement> BuildAlternateElements(RectangleEntity entity, Matrix3x2 transform)
        {
            yield return GetAlternateElementLevel0(entity);
        }
    }
}
