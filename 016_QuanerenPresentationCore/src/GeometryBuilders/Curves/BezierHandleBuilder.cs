/*
 * Builds the edit handles for a cubic Bézier entity and applies drags straight to the live path.
 * The four draggable handles match control points 0 to 3: start, start control, end control and
 * end. A fifth, hidden handle marks the curve's arc-length midpoint for snapping. Each preview
 * callback edits the PathGeometry's first BezierSegment in place and moves shapes and display
 * lines by the drag delta. Each paired create callback instead rebuilds the entity from the
 * control points captured at construction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;

namespace Quaneren.Presentation.Core.GeometryBuilders.Curves
{
	/// <summary>
	/// The preview code casts Visual.Path.Data to a PathGeometry whose first figure starts with a
	/// BezierSegment. A visual built any other way will throw on the first drag.
	/// </summary>
	internal sealed class BezierHandleBuilder : GeometryHandleBuilder, IGeometryHandleBuilder
	{
		private readonly IToolHost _host;
		private readonly BezierEntity _entity;

		public BezierHandleBuilder(IToolHost host, EntityVisual visual)
			: base(visual)
		{
			_host = host;
			_entity = (BezierEntity)visual.Entity;
		}

		/// <summary>
		/// Moves the start point and its control point together, so the tangent's direction and
		/// length are kept. The delta is measured from the figure's current StartPoint, so each
		/// call is incremental. For example, start (0,0) with control (10,0), dragged to (5,5),
		/// gives a vector of (5,5) and moves the control to (15,5). The start-control handle and
		/// both ends of its display line shift by that vector too.
		/// </summary>
		private void MutatePoint1(GeometryHandle handle, Point2d point)
		{
			PathFigure figure = ((PathGeometry)Visual.Path.Data).Figures[0];
			BezierSegment segment = (BezierSegment)figure.Segments[0];
			Point2d start = GeometryBuilder.ToPoint(figure.StartPoint);
			Vector vector = GeometryBuilder.ToVector(point - start);
			figure.StartPoint = GeometryBuilder.ToPoint(point);
			segment.Point1 += vector;

			GeometryHandle point2 = Visual.Handles.GetHandle(BezierHandleProperty.StartHandle);

			CanvasManager.Translate(handle.Shape, vector);
			CanvasManager.Translate(point2.Shape, vector);
			TranslateDisplayLine(point2.DisplayLine, DisplayLinePoint.Both, vector);
		}

		/// <summary>
		/// Works from the original control points, not the live figure, but gives the same result:
		/// the start and point 1 both shift by the pointer's offset from the original start.
		/// </summary>
		private Entity CreateEntityAtPoint1(Point2d point)
		{
			Point2d[] points = _entity.ControlPoints.ToArray();
			Point2d delta = point - points[0];

			points[0] = point;
			points[1] = points[1] + delta;

			return _entity.WithGeometry(new Bezier2d(points));
		}

		private GeometryHandle BuildPoint1Handle()
		{
			return new GeometryHandle(
				Visual,
				BezierHandleProperty.Start,
				GeometryPointType.Start,
				0,
				_entity.Start,
				MakeRectangleShape(GeometryHandle.DefaultSize, _entity.Start, _host, "StartHandleFillBrush", "StartHandleStrokeBrush"),
				MakeRectangleCursorShape(_entity.Start, Cursors.Cross),
				null,
				MutatePoint1,
				CreateEntityAtPoint1,
				true,
				false
			);
		}

		/// <summary>
		/// Moves only the first control point. Only the display line's End is shifted, because that
		/// line runs from the curve start, which stays fixed, to this handle.
		/// </summary>
		private void MutatePoint2(GeometryHandle handle, Point2d point)
		{
			BezierSegment segment = (BezierSegment)((PathGeometry)Visual.Path.Data).Figures[0].Segments[0];
			Vector vector = GeometryBuilder.ToVector(point - GeometryBuilder.ToPoint(segment.Point1));
			segment.Point1 = GeometryBuilder.ToPoint(point);

			TranslateDisplayLine(handle.DisplayLine, DisplayLinePoint.End, vector);
			handle.Translate(vector);
		}

		/// <summary>
		/// Replaces control point 1 and leaves the curve's endpoints and the other control point
		/// alone.
		/// </summary>
		private Entity CreateEntityAtPoint2(Point2d point)
		{
			Point2d[] points = _entity.ControlPoints.ToArray();

			points[1] = point;

			return _entity.WithGeometry(new Bezier2d(points));
		}

		private GeometryHandle BuildPoint2Handle()
		{
			return new GeometryHandle(
				Visual,
				BezierHandleProperty.StartHandle,
				GeometryPointType.Point,
				1,
				_entity.Geometry.StartHandle,
				MakeEllipseShape(GeometryHandle.DefaultSize, _entity.Geometry.StartHandle, _host, "EndHandleFillBrush", "EndHandleStrokeBrush"),
				MakeEllipseCursorShape(_entity.Geometry.StartHandle, Cursors.Cross),
				MakeDisplayLineShape(_entity.Start, _entity.Geometry.StartHandle, _host, "DisplayLineStrokeBrush"),
				MutatePoint2,
				CreateEntityAtPoint2,
				false,
				false
			);
		}

		/// <summary>
		/// The same as MutatePoint2, but for segment.Point2, the end-side control point, and its
		/// display line.
		/// </summary>
		private void MutatePoint3(GeometryHandle handle, Point2d point)
		{
			BezierSegment segment = (BezierSegment)((PathGeometry)Visual.Path.Data).Figures[0].Segments[0];
			Vector vector = GeometryBuilder.ToVector(point - GeometryBuilder.ToPoint(segment.Point2));
			segment.Point2 = GeometryBuilder.ToPoint(point);

			TranslateDisplayLine(handle.DisplayLine, DisplayLinePoint.End, vector);
			handle.Translate(vector);
		}

		/// <summary>
		/// Replaces control point 2 only.
		/// </summary>
		private Entity CreateEntityAtPoint3(Point2d point)
		{
			Point2d[] points = _entity.ControlPoints.ToArray();

			points[2] = point;

			return _entity.WithGeometry(new Bezier2d(points));
		}

		private GeometryHandle BuildPoint3Handle()
		{
			return new GeometryHandle(
				Visual,
				BezierHandleProperty.EndHandle,
				GeometryPointType.Point,
				2,
				_entity.Geometry.EndHandle,
				MakeEllipseShape(GeometryHandle.DefaultSize, _entity.Geometry.EndHandle, _host, "EndHandleFillBrush", "EndHandleStrokeBrush"),
				MakeEllipseCursorShape(_entity.Geometry.EndHandle, Cursors.Cross),
				MakeDisplayLineShape(_entity.End, _entity.Geometry.EndHandle, _host, "DisplayLineStrokeBrush"),
				MutatePoint3,
				CreateEntityAtPoint3,
				false,
				false
			);
		}

		/// <summary>
		/// The end-side counterpart of MutatePoint1. Point3 is the curve end and Point2 its control
		/// point, and both move by the same vector, measured from the current Point3. The
		/// end-control handle and its whole display line follow.
		/// </summary>
		private void MutatePoint4(GeometryHandle handle, Point2d point)
		{
			BezierSegment segment = (BezierSegment)((PathGeometry)Visual.Path.Data).Figures[0].Segments[0];
			Point2d start = GeometryBuilder.ToPoint(segment.Point3);
			Vector vector = GeometryBuilder.ToVector(point - start);
			segment.Point3 = GeometryBuilder.ToPoint(point);
			segment.Point2 += vector;

			GeometryHandle point3 = Visual.Handles.GetHandle(BezierHandleProperty.EndHandle);

			CanvasManager.Translate(point3.Shape, vector);
			CanvasManager.Translate(handle.Shape, vector);
			TranslateDisplayLine(point3.DisplayLine, DisplayLinePoint.Both, vector);
		}

		/// <summary>
		/// Shifts point 3 and point 2 by the pointer's offset from the original end, the same way
		/// CreateEntityAtPoint1 handles the start.
		/// </summary>
		private Entity CreateEntityAtPoint4(Point2d point)
		{
			Point2d[] points = _entity.ControlPoints.ToArray();
			Point2d delta = point - points[3];

			points[3] = point;
			points[2] = points[2] + delta;

			return _entity.WithGeometry(new Bezier2d(points));
		}

		private GeometryHandle BuildPoint4Handle()
		{
			return new GeometryHandle(
				Visual,
				BezierHandleProperty.End,
				GeometryPointType.End,
				3,
				_entity.End,
				MakeEllipseShape(GeometryHandle.DefaultSize, _entity.End, _host, "EndHandleFillBrush", "EndHandleStrokeBrush"),
				MakeEllipseCursorShape(_entity.End, Cursors.Cross),
				null,
				MutatePoint4,
				CreateEntityAtPoint4,
				true,
				false
			);
		}

		/// <summary>
		/// Finds the point at half the arc length, computed once at build time. None of the mutate
		/// callbacks move this handle, so it stays where the curve was when the handles were built.
		/// Its cross shape starts hidden.
		/// </summary>
		private GeometryHandle BuildMiddleSnapPoint()
		{
			Point2d point = _entity.Geometry.PointAtDistance(_entity.GetArcLength() / 2.0, 5.0E-3);
			Shape shape = MakeCrossShape(GeometryHandle.DefaultSize, point, _host, "StartHandleFillBrush", "StartHandleStrokeBrush");
			shape.Visibility = Visibility.Hidden;

			return new SnappingHandle(
				Visual,
				point,
				shape,
				GeometryHandle.DefaultSize
			);
		}

		/// <summary>
		/// The indices 0 to 3 given to the four draggable handles match positions in ControlPoints,
		/// which the create callbacks index directly. The snapping handle comes last.
		/// </summary>
		public IEnumerable<GeometryHandle> Make()
		{
			yield return BuildPoint1Handle();
			yield return BuildPoint2Handle();
			yield return BuildPoint3Handle();
			yield return BuildPoint4Handle();
			yield return BuildMiddleSnapPoint();
		}
	}
}
