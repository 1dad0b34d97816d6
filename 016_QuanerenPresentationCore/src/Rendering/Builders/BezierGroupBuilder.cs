/*
 * Builds Direct2D geometry for chains of cubic Bezier curves. Each curve is cast to Bezier2d and
 * converted by BezierBuilder, and the segments are added in order, so each one starts where the
 * previous one ended. Only the chain's first start point is set explicitly, when a figure is
 * begun.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using static Quaneren.Presentation.Core.Rendering.Extensions.VectorExtensions;
using D2DBezierSegment = SharpDX.Direct2D1.BezierSegment;
using D2DFigureBegin = SharpDX.Direct2D1.FigureBegin;
using D2DFigureEnd = SharpDX.Direct2D1.FigureEnd;
using D2DGeometry = SharpDX.Direct2D1.Geometry;
using D2DGeometryRealization = SharpDX.Direct2D1.GeometryRealization;
using D2DGeometrySink = SharpDX.Direct2D1.GeometrySink;
using D2DPathGeometry = SharpDX.Direct2D1.PathGeometry;

namespace Quaneren.Presentation.Core.Rendering.Builders {
	public static class BezierGroupBuilder {
		/// <summary>
		/// Cast throws InvalidCastException for a curve that is not a Bezier2d, but only when the
		/// sequence is enumerated, here by the callers' ToArray.
		/// </summary>
		public static IEnumerable<D2DBezierSegment> MakeSegments(IEnumerable<Curve2d> curves) {
			return curves.Cast<Bezier2d>().Select(BezierBuilder.MakeBezierSegment);
		}

		/// <summary>
		/// The first curve starts at the sink's current point, so a figure must already be open at
		/// the group's start.
		/// </summary>
		public static void Add(D2DGeometrySink sink, BezierGroupEntity entity) {
			sink.AddBeziers(MakeSegments(entity.Geometry.Curves).ToArray());
		}

		public static D2DGeometry Make(BezierGroupEntity entity) {
			var start = entity.Start.ToVector2();
			var pathGeometry = new D2DPathGeometry(ResourceManager.Direct2DFactory);

			using (var sink = pathGeometry.Open()) {
				sink.SetFillMode(SharpDX.Direct2D1.FillMode.Winding);
				sink.BeginFigure(start, D2DFigureBegin.Filled);
				sink.AddBeziers(MakeSegments(entity.Geometry.Curves).ToArray());
				sink.EndFigure(D2DFigureEnd.Open);
				sink.Close();
			}

			return pathGeometry;
		}

		/// <summary>
		/// This builds the same open, winding-filled figure as the entity overload, but from a
		/// group value instead.
		/// </summary>
		public static D2DGeometry Make(BezierGroup2d bezierGroup) {
			var start = bezierGroup.Start.ToVector2();
			var pathGeometry = new D2DPathGeometry(ResourceManager.Direct2DFactory);

			using (var sink = pathGeometry.Open()) {
				sink.SetFillMode(SharpDX.Direct2D1.FillMode.Winding);
				sink.BeginFigure(start, D2DFigureBegin.Filled);
				sink.AddBeziers(MakeSegments(bezierGroup.Curves).ToArray());
				sink.EndFigure(D2DFigureEnd.Open);
				sink.Close();
			}

			return pathGeometry;
		}
	}
}
