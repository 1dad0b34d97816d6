/*
 * Converts Bezier entities and point lists into Direct2D cubic segments and open path geometries.
 * A segment holds only the two handles and the end point, and its start is the sink's current
 * point. For that reason Make begins a figure at the start point before adding the segment, while
 * Add relies on the caller having done so.
 */
using D2DBezierSegment = SharpDX.Direct2D1.BezierSegment;
using D2DFigureBegin = SharpDX.Direct2D1.FigureBegin;
using D2DFigureEnd = SharpDX.Direct2D1.FigureEnd;
using D2DGeometry = SharpDX.Direct2D1.Geometry;
using D2DGeometryRealization = SharpDX.Direct2D1.GeometryRealization;
using D2DGeometrySink = SharpDX.Direct2D1.GeometrySink;
using D2DPathGeometry = SharpDX.Direct2D1.PathGeometry;
using static Quaneren.Presentation.Core.Rendering.Extensions.VectorExtensions;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.Rendering.Builders {
	public static class BezierBuilder {
		/// <summary>
		/// StartHandle maps to Point1, EndHandle to Point2 and End to Point3.
		/// </summary>
		public static D2DBezierSegment MakeBezierSegment(Bezier2d bezier) {
			return new D2DBezierSegment {
				Point1 = bezier.StartHandle.ToVector2(),
				Point2 = bezier.EndHandle.ToVector2(),
				Point3 = bezier.End.ToVector2(),
			};
		}

		public static D2DBezierSegment MakeBezierSegment(Point2d point1, Point2d point2, Point2d point3) {
			return new D2DBezierSegment {
				Point1 = point1.ToVector2(),
				Point2 = point2.ToVector2(),
				Point3 = point3.ToVector2(),
			};
		}

		/// <summary>
		/// The entity's start point is not used here; the curve starts at the sink's current point.
		/// </summary>
		public static void Add(D2DGeometrySink sink, Quaneren.Core.Entities.BezierEntity entity) {
			sink.AddBezier(MakeBezierSegment(entity.Geometry));
		}

		public static D2DGeometry Make(Quaneren.Core.Entities.BezierEntity entity) {
			var start = entity.Start.ToVector2();
			var pathGeometry = new D2DPathGeometry(ResourceManager.Direct2DFactory);

			// The figure is begun as Filled but ended Open, so no closing segment is added back to
			// the start.
			using (var sink = pathGeometry.Open()) {
				sink.SetFillMode(SharpDX.Direct2D1.FillMode.Winding);
				sink.BeginFigure(start, D2DFigureBegin.Filled);
				sink.AddBezier(MakeBezierSegment(entity.Geometry));
				sink.EndFigure(D2DFigureEnd.Open);
				sink.Close();
			}

			return pathGeometry;
		}

		/// <summary>
		/// The list must hold exactly four points: start, first handle, second handle, end. Null or
		/// any other count throws before any geometry is created.
		/// </summary>
		public static D2DGeometry Make(System.Collections.Generic.List<Point2d> points) {
			if (points == null || points.Count != 4)
				throw new System.ArgumentOutOfRangeException(nameof(points));

			var geometryPath = new D2DPathGeometry(ResourceManager.Direct2DFactory);

			using (var sink = geometryPath.Open()) {
				sink.SetFillMode(SharpDX.Direct2D1.FillMode.Winding);
				sink.BeginFigure(points[0].ToVector2(), D2DFigureBegin.Filled);
				sink.AddBezier(MakeBezierSegment(points[1], points[2], points[3]));
				sink.EndFigure(D2DFigureEnd.Open);
				sink.Close();
			}

			return geometryPath;
		}
	}
}
