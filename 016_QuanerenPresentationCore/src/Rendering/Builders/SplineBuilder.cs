/*
 * Converts a spline's curves into Direct2D Bezier segments, either appended to a figure that is
 * already open or built as an open path starting at the spline's start point.
 */
namespace Quaneren.Presentation.Core.Rendering.Builders
{
    using System.Linq;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Extensions;
    using SharpDX.Direct2D1;
    using Geometry = SharpDX.Direct2D1.Geometry;

    public static class SplineBuilder
    {
        public static void Add(GeometrySink sink, SplineEntity entity)
        {
            sink.AddBeziers(BezierGroupBuilder.MakeSegments(entity.Geometry.Curves).ToArray());
        }

        public static Geometry Make(SplineEntity entity)
        {
            var start = entity.Start.ToVector2();

            PathGeometry g = new PathGeometry(ResourceManager.Direct2DFactory);
            // Cast requires every curve to be a Bezier2d; any other type throws
            // InvalidCastException when ToArray enumerates the sequence.
            var bezier = entity.Geometry.Curves.Cast<Bezier2d>().Select(BezierBuilder.MakeBezierSegment).ToArray();

            using (GeometrySink sink = g.Open())
            {
                sink.SetFillMode(FillMode.Winding);
                sink.BeginFigure(start, FigureBegin.Filled);
                sink.AddBeziers(bezier);
                sink.EndFigure(FigureEnd.Open);
                sink.Close();
            }

            return g;
        }
    }
}
