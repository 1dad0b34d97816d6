/*
 * Turns polylines into Direct2D path geometries, either by appending segments to an open sink or
 * by building a complete single-figure path. Both standalone overloads close the figure when its
 * first and last points lie within 0.005 of each other and leave it open otherwise. The PolyEntity
 * overload delegates to the entity's geometry, and no level-of-detail alternates are produced.
 */
namespace Quaneren.Presentation.Core.Rendering.Builders
{
    using System.Collections.Generic;
    using System.Linq;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Quaneren.Presentation.Core.Rendering.Elements;
    using Quaneren.Presentation.Core.Rendering.Extensions;
    using SharpDX;
    using SharpDX.Direct2D1;
    using Geometry = SharpDX.Direct2D1.Geometry;

    public static class PolylineBuilder
    {
        public static void Add(GeometrySink sink, PolyEntity entity)
        {
            // The first point is skipped because the caller's figure must already start there;
            // only lines to the remaining points are added.
            IEnumerable<Vector2> points = entity.Points.Skip(1).Select(p => p.ToVector2());
            foreach (Vector2 p in points)
            {
                sink.AddLine(p);
            }
        }

        public static Geometry Make(Poly2d poly)
        {
            Vector2 start = poly.Start.ToVector2();
            IEnumerable<Vector2> points = poly.Points.Skip(1).Select(p => p.ToVector2());

            PathGeometry path = new PathGeometry(ResourceManager.Direct2DFactory);

            // Example: a first point at (0,0) and a last point at (0.003,0) are 0.003 apart, under
            // 0.005, so the figure is closed; a poly with a single point is also closed and has no
            // segments.
            FigureEnd end = poly[0].DistanceTo(poly[poly.Count - 1]) < 0.005 ? FigureEnd.Closed : FigureEnd.Open;

            using (GeometrySink sink = path.Open())
            {
                sink.SetFillMode(FillMode.Winding);
                sink.BeginFigure(start, FigureBegin.Filled);
                foreach (Vector2 point in points)
                {
                    sink.AddLine(point);
                }
                sink.EndFigure(end);
                sink.Close();
            }

            return path;
        }

        public static Geometry Make(IReadOnlyList<Point2d> points)
        {
            // Reads index 0 and index Count - 1, so the list needs at least one point.
            Vector2 start = points[0].ToVector2();

            PathGeometry path = new PathGeometry(ResourceManager.Direct2DFactory);

            FigureEnd end = points[0].DistanceTo(points[points.Count - 1]) < 0.005 ? FigureEnd.Closed : FigureEnd.Open;

            using (GeometrySink sink = path.Open())
            {
                sink.SetFillMode(FillMode.Winding);
                sink.BeginFigure(start, FigureBegin.Filled);
                foreach (Vector2 point in points.Skip(1).Select(p => p.ToVector2()))
                {
                    sink.AddLine(point);
                }
                sink.EndFigure(end);
                sink.Close();
            }

            return path;
        }

        public static Geometry Make(PolyEntity entity)
        {
            return Make(entity.Geometry);
        }

        public static IEnumerable<AlternateElement> BuildAlternateElements(PolyEntity entity, Matrix3x2 transform)
        {
            yield break;
        }
    }
}
