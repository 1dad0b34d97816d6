/*
 * Creates the editing handles for a point entity that has a centre, a radius and a rotation, and
 * applies their edits directly to the WPF geometry group in Visual.Path.Data. Moving the centre
 * shifts every path geometry and every handle by the step since the last move, which is tracked in
 * _lastPoint. Moving the radius handle resizes ellipses, rebuilds two-line cross figures and
 * scales other paths about the centre. Make yields a radius handle, a centre handle and three
 * hidden snap points placed on the rotated circle.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.GeometryBuilders.Points
{
	internal sealed partial class PointHandleBuilder : GeometryHandleBuilder, IGeometryHandleBuilder
	{
		private readonly IToolHost _host;
		private readonly PointEntity _entity;

		/// <summary>
		/// The centre last applied to the drawing. It starts at the entity's centre and is updated
		/// after each MutateCenter, so each move is applied as a step from the previous one.
		/// </summary>
		private Point2d _lastPoint;

		public PointHandleBuilder(IToolHost host, EntityVisual visual)
			: base(visual)
		{
			_host = host;
			_entity = (PointEntity)visual.Entity;
			_lastPoint = _entity.Center;
		}

		private void MutateCenter(GeometryHandle handle, Point2d point)
		{
			var g = (GeometryGroup)Visual.Path.Data;
			// The step from the previous centre: with _lastPoint (0,0), a point of (3,4) gives
			// (3,4), and a following point of (5,4) gives only (2,0).
			var vector = ToVector(point - _lastPoint);
			foreach (var geometry in g.Children)
			{
				if (geometry is PathGeometry geo)
				{
					// Transform.Identity is a frozen shared instance in WPF, so it is replaced
					// with a new MatrixTransform before being translated.
					if (geo.Transform.Equals(Transform.Identity))
						geo.Transform = new MatrixTransform();
					CanvasManager.Translate((MatrixTransform)geo.Transform, vector);
				}
				else if (geometry is EllipseGeometry ellipse)
					ellipse.Center = ToPoint(point);
			}

			// Every handle, including the dragged one, moves by the same step so the snap points
			// stay on the circle.
			foreach (var h in Visual.Handles)
				h.Translate(vector);
			_lastPoint = point;
		}

		/// <summary>
		/// Rotates the offset (x, y) from the entity's centre by the entity's rotation about that
		/// centre, giving a point on the rotated axes.
		/// </summary>
		private Point GetRotated(double x, double y)
			=> ToPoint((_entity.Center + new Point2d(x, y)).RotateAbout(_entity.Center, _entity.Rotation));

		private void MutateRadius(GeometryHandle handle, Point2d point)
		{
			var g = (GeometryGroup)Visual.Path.Data;
			var radius = (point - _entity.Center).Abs();
			foreach (var geometry in g.Children)
			{
				if (geometry is PathGeometry geo)
				{
					// A path with two figures that each begin with a LineSegment is treated as the
					// cross marker, and its four ends are set at the new radius along the rotated
					// axes.
					if (geo.Figures.Count == 2 && geo.Figures.All(f => f.Segments[0] is LineSegment))
					{
						var ls1 = (LineSegment)geo.Figures[0].Segments[0];
						var ls2 = (LineSegment)geo.Figures[1].Segments[0];
						geo.Figures[0].StartPoint = GetRotated(radius, 0);
						geo.Figures[1].StartPoint = GetRotated(0, -radius);
						ls1.Point = GetRotated(-radius, 0);
						ls2.Point = GetRotated(0, radius);
					}
					else
					{
						var transform = new MatrixTransform();
						var matrix = transform.Matrix;
						// The scale is the new radius over the entity's stored radius, applied
						// about the centre; for example, 15 over 10 gives 1.5. The new transform
						// replaces the previous one.
						matrix.ScaleAt(radius / _entity.Radius, radius / _entity.Radius, _entity.Center.X,
							_entity.Center.Y);
						transform.Matrix = matrix;
						geo.Transform = transform;
					}
				}
				else if (geometry is EllipseGeometry ellipse)
				{
					ellipse.RadiusX = radius;
					ellipse.RadiusY = radius;
				}
			}

			// The radius handle is put back on the rotated +x axis at the new radius, whatever
			// direction the pointer took.
			handle.SetPosition(ToPoint(GetRotated(radius, 0)));
		}

		private Entity CreateEntityWithRadius(Point2d point)
		{
			// The distance from the centre becomes the new radius.
			var radius = new NonnegativeDouble((point - _entity.Center).Abs());
			return _entity.WithRadius(radius);
		}

		private GeometryHandle BuildRadiusHandle()
		{
			// The radius handle sits on the rotated +x axis, which is why the snap points below
			// cover only the left, top and bottom.
			var point = new Point2d(_entity.Center.X + _entity.Radius, _entity.Center.Y)
				.RotateAbout(_entity.Center, _entity.Rotation);
			return new GeometryHandle(Visual, PointHandleProperty.Radius, GeometryPointType.Point, -1, point,
				MakeEllipseShape(GeometryHandle.DefaultSize, point, _host, "EndHandleFillBrush",
					"EndHandleStrokeBrush"),
				MakeEllipseCursorShape(point, Cursors.SizeWE), null,
				MutateRadius, CreateEntityWithRadius, true, false);
		}

		private GeometryHandle BuildLeftSnapPoint()
		{
			var point = new Point2d(_entity.Center.X - _entity.Radius, _entity.Center.Y)
				.RotateAbout(_entity.Center, _entity.Rotation);
			var shape = MakeCrossShape(GeometryHandle.DefaultSize, point, _host, "StartHandleFillBrush",
				"StartHandleStrokeBrush");
			// Snap points are hidden crosses created as SnappingHandle instances.
			shape.Visibility = Visibility.Hidden;
			return new SnappingHandle(Visual, point, shape, GeometryHandle.DefaultSize);
		}

		private GeometryHandle BuildTopSnapPoint()
		{
			var point = new Point2d(_entity.Center.X, _entity.Center.Y + _entity.Radius)
				.RotateAbout(_entity.Center, _entity.Rotation);
			var shape = MakeCrossShape(GeometryHandle.DefaultSize, point, _host, "StartHandleFillBrush",
				"StartHandleStrokeBrush");
			shape.Visibility = Visibility.Hidden;
			return new SnappingHandle(Visual, point, shape, GeometryHandle.DefaultSize);
		}

		private GeometryHandle BuildBottomSnapPoint()
		{
			var point = new Point2d(_entity.Center.X, _entity.Center.Y - _entity.Radius)
				.RotateAbout(_entity.Center, _entity.Rotation);
			var shape = MakeCrossShape(GeometryHandle.DefaultSize, point, _host, "StartHandleFillBrush",
				"StartHandleStrokeBrush");
			shape.Visibility = Visibility.Hidden;
			return new SnappingHandle(Visual, point, shape, GeometryHandle.DefaultSize);
		}

		public IEnumerable<GeometryHandle> Make()
		{
			// Handles are yielded in a fixed order: radius, centre, then the left, top and bottom
			// snap points.
			yield return BuildRadiusHandle();
			yield return BuildCenterHandle();
			yield return BuildLeftSnapPoint();
			yield return BuildTopSnapPoint();
			yield return BuildBottomSnapPoint();
		}
	}
}
