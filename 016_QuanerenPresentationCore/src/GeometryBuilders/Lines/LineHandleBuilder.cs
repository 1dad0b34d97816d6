/*
 * Builds the WPF drawing of a straight line entity and its editing handles, and supplies rules
 * that pick which handles are left out of snapping for lines and polylines. LineBuilder turns the
 * entity's A and B points into a Path whose data is a LineGeometry. LineHandleBuilder later casts
 * that same Path data back to LineGeometry to move its ends in place, so the two classes must
 * agree on the geometry type. The handle builder yields a start handle, an end handle and a hidden
 * midpoint snap handle.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Geometry = System.Windows.Media.Geometry;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.GeometryBuilders.Lines
{
	/// <summary>
	/// <see cref="GeometryHandleSnappingRule"/>.
	/// </summary>
	public class LineHandleSnappingRule : GeometryHandleSnappingRule
	{
		/// <inheritdoc/>
		public LineHandleSnappingRule(EntityVisual visual)
			: base(visual)
		{ }

		/// <inheritdoc/>
		public override IEnumerable<GeometryHandle> GetImpracticalHandles(GeometryHandle handle)
		{
			// Ignores which handle is passed and returns the visual's whole handle list, so for a
			// line the start, end and midpoint handles are all reported.
			return Visual.Handles;
		}
	}

	/// <summary>
	/// <see cref="GeometryHandleSnappingRule"/>.
	/// </summary>
	public class PolylineHandleSnappingRule : GeometryHandleSnappingRule
	{
		/// <inheritdoc/>
		public PolylineHandleSnappingRule(EntityVisual visual)
			: base(visual)
		{ }

		/// <summary>
		/// Yields the handle at index1 when comparer accepts it, then the one at index2 if that is
		/// accepted too. When index1 is rejected nothing is yielded, which holds here because
		/// index2 lies further out in the same direction.
		/// </summary>
		private IEnumerable<GeometryHandle> GetNeighboringHandles(int index1, int index2, System.Func<int, bool> comparer)
		{
			if (!comparer(index1))
				yield break;

			yield return Visual.Handles[index1];
			if (comparer(index2))
				yield return Visual.Handles[index2];
		}

		/// <inheritdoc/>
		public override IEnumerable<GeometryHandle> GetImpracticalHandles(GeometryHandle handle)
		{
			// The queried handle is always reported first, even when it is itself a snapping
			// handle; only its neighbours are filtered.
			yield return handle;
			var index = Visual.Handles.IndexOf(handle);
			// Example with five handles and index 1: the backward walk gives handle 0 and stops at
			// -1, and the forward walk gives handles 2 and 3, so the result is 1, 0, 2, 3 minus
			// any SnappingHandle among the neighbours.
			foreach (var neighboringHandle in GetNeighboringHandles(index - 1, index - 2, i => i >= 0))
			{
				if (!SnappingHandle.Is(neighboringHandle))
					yield return neighboringHandle;
			}
			foreach (var neighboringHandle in GetNeighboringHandles(index + 1, index + 2, i => i < Visual.Handles.Count))
			{
				if (!SnappingHandle.Is(neighboringHandle))
					yield return neighboringHandle;
			}
		}
	}

	internal sealed class LineBuilder : GeometryBuilder, IGeometryBuilder
	{
		private readonly LineEntity _entity;

		public LineBuilder(LineEntity entity, IToolMapSource toolMapSource) : base(entity, toolMapSource)
		{
			_entity = entity;
		}

		public PathSegment MakeSegment()
		{
			// A segment draws from the figure's current point, so only B is given here; A becomes
			// the start point in MakeFigure.
			return new LineSegment(ToPoint(_entity.B), true);
		}

		public IEnumerable<PathSegment> MakeSegments()
		{
			yield return MakeSegment();
		}

		public PathFigure MakeFigure()
		{
			// The last argument leaves the figure open, so no edge runs back from B to A.
			return new PathFigure(ToPoint(_entity.A), MakeSegments(), false);
		}

		public IEnumerable<PathFigure> MakeFigures()
		{
			yield return MakeFigure();
		}

		public Geometry MakeGeometry()
		{
			// A fresh MatrixTransform is attached instead of the default shared Transform, which
			// gives later code a transform it can change.
			return new LineGeometry(ToPoint(_entity.A), ToPoint(_entity.B)) { Transform = new MatrixTransform() };
		}

		public Path Make()
		{
			return new Path()
			{
				Data = MakeGeometry(),
				Stroke = ToolBrush,
				StrokeThickness = 1,
				StrokeStartLineCap = PenLineCap.Round,
				StrokeEndLineCap = PenLineCap.Round,
			};
		}
	}

	internal sealed class LineHandleBuilder : GeometryHandleBuilder, IGeometryHandleBuilder
	{
		private readonly IToolHost _host;
		private readonly LineEntity _entity;

		public LineHandleBuilder(IToolHost host, EntityVisual visual)
			: base(visual)
		{
			_host = host;
			// The cast throws if the visual holds another kind of entity, so this builder only
			// works for visuals of a LineEntity.
			_entity = (LineEntity)visual.Entity;
		}

		private void MutatePointA(GeometryHandle handle, Point2d point)
		{
			// Relies on Visual.Path.Data being the LineGeometry made by LineBuilder.MakeGeometry.
			// The geometry is edited in place and the handle is moved to the same point, so the
			// drawing and the handle stay in step.
			var g = (LineGeometry)Visual.Path.Data;
			g.StartPoint = ToPoint(point);
			handle.SetPosition(point);
		}

		private GeometryHandle BuildPointA()
		{
			// MutatePointA edits the drawn line, while _entity.WithStart builds a new entity from
			// a point. The start handle uses a rectangle shape and the end handle an ellipse, so
			// the two ends look different.
			return new GeometryHandle(Visual, LineHandleProperty.Start, GeometryPointType.Start, -1, _entity.A,
				MakeRectangleShape(GeometryHandle.DefaultSize, _entity.A, _host, "StartHandleFillBrush",
					"StartHandleStrokeBrush"),
				MakeRectangleCursorShape(_entity.A, Cursors.Cross), null,
				MutatePointA, _entity.WithStart, true, false);
		}

		private void MutatePointB(GeometryHandle handle, Point2d point)
		{
			var g = (LineGeometry)Visual.Path.Data;
			g.EndPoint = ToPoint(point);
			handle.SetPosition(point);
		}

		private GeometryHandle BuildPointB()
		{
			return new GeometryHandle(Visual, LineHandleProperty.End, GeometryPointType.End, -1, _entity.B,
				MakeEllipseShape(GeometryHandle.DefaultSize, _entity.B, _host, "EndHandleFillBrush",
					"EndHandleStrokeBrush"),
				MakeEllipseCursorShape(_entity.B, Cursors.Cross), null,
				MutatePointB, _entity.WithEnd, true, false);
		}

		private GeometryHandle BuildMiddleSnapPoint()
		{
			var point = _entity.Geometry.Center();
			var shape = MakeCrossShape(GeometryHandle.DefaultSize, point, _host, "StartHandleFillBrush",
				"StartHandleStrokeBrush");
			shape.Visibility = Visibility.Hidden;
			// A hidden cross at the line's centre, created as a SnappingHandle so that rules such
			// as PolylineHandleSnappingRule can tell it apart from the editable handles.
			return new SnappingHandle(Visual, point, shape, GeometryHandle.DefaultSize);
		}

		public IEnumerable<GeometryHandle> Make()
		{
			// Handles are yielded in a fixed order: start, end, then midpoint.
			yield return BuildPointA();
			yield return BuildPointB();
			yield return BuildMiddleSnapPoint();
		}
	}
}
