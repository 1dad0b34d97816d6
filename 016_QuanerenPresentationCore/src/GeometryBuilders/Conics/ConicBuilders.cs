/*
 * Turns arc and circle entities into WPF path shapes and gives arcs draggable edit handles.
 * ArcBuilder and CircleBuilder read an entity and produce the stroked Path used as the visual.
 * ArcHandleBuilder makes four handles (center, start, middle, end); each one pairs a live-preview
 * callback with a callback that builds the changed entity. The preview callback rebuilds the
 * geometry through a throwaway ArcBuilder and moves the sibling handles to match. The three
 * snapping rules all return every handle of the visual, whichever handle is passed in.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Geometry = System.Windows.Media.Geometry;
using System.Windows.Shapes;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.VisualModel;
using DrawPath = System.Windows.Shapes.Path;

namespace Quaneren.Presentation.Core.GeometryBuilders.Conics
{
	/// <summary>
	/// Returns the visual's full handle set and ignores the handle argument, so the list is the
	/// same for any dragged handle. CircleHandleSnappingRule and EllipseHandleSnappingRule below do
	/// exactly the same.
	/// </summary>
	public class ArcHandleSnappingRule : GeometryHandleSnappingRule
	{
		public ArcHandleSnappingRule(EntityVisual visual)
			: base(visual)
		{
		}

		public override IEnumerable<GeometryHandle> GetImpracticalHandles(GeometryHandle handle)
		{
			return Visual.Handles;
		}
	}

	public class CircleHandleSnappingRule : GeometryHandleSnappingRule
	{
		public CircleHandleSnappingRule(EntityVisual visual)
			: base(visual)
		{
		}

		public override IEnumerable<GeometryHandle> GetImpracticalHandles(GeometryHandle handle)
		{
			return Visual.Handles;
		}
	}

	public class EllipseHandleSnappingRule : GeometryHandleSnappingRule
	{
		public EllipseHandleSnappingRule(EntityVisual visual)
			: base(visual)
		{
		}

		public override IEnumerable<GeometryHandle> GetImpracticalHandles(GeometryHandle handle)
		{
			return Visual.Handles;
		}
	}

	/// <summary>
	/// MakeGeometry needs only the entity, so the handle builder can create this class with a null
	/// tool map source to redraw a preview. Make also reads ToolBrush, which comes from that
	/// source.
	/// </summary>
	internal sealed class ArcBuilder : GeometryBuilder, IGeometryBuilder
	{
		private readonly ArcEntity _entity;

		public ArcBuilder(ArcEntity entity, IToolMapSource toolMapSource)
			: base(entity, toolMapSource)
		{
			_entity = entity;
		}

		/// <summary>
		/// The entity's direction is inverted when it is mapped to a WPF sweep, so Clockwise
		/// becomes Counterclockwise. The large-arc flag is set when the sweep magnitude is at least
		/// π: a sweep of 3π/2 sets it, π/2 does not, and exactly π or -π also sets it.
		/// </summary>
		public PathSegment MakeSegment()
		{
			SweepDirection direction = (_entity.Direction == CircularDirection.Clockwise) ?
				SweepDirection.Counterclockwise :
				SweepDirection.Clockwise;

			return new ArcSegment(
				ToPoint(_entity.End),
				new Size(_entity.Radius, _entity.Radius),
				0.0,
				_entity.SweepAngle >= Math.PI || _entity.SweepAngle <= -Math.PI,
				direction,
				true
			);
		}

		public IEnumerable<PathSegment> MakeSegments()
		{
			yield return MakeSegment();
		}

		/// <summary>
		/// The figure starts at the entity's Start and is left open, so the arc is never joined
		/// back to its start. Its one segment runs to End.
		/// </summary>
		public PathFigure MakeFigure()
		{
			return new PathFigure(
				ToPoint(_entity.Start),
				new[] { MakeSegment() },
				false
			);
		}

		public IEnumerable<PathFigure> MakeFigures()
		{
			yield return MakeFigure();
		}

		/// <summary>
		/// The transform is an identity MatrixTransform, so the geometry stays in the entity's own
		/// coordinates.
		/// </summary>
		public Geometry MakeGeometry()
		{
			return new PathGeometry(
				MakeFigures(),
				FillRule.Nonzero,
				new MatrixTransform()
			);
		}

		/// <summary>
		/// Returns null when the entity has no geometry, so callers must check for it. A
		/// Transparent fill, unlike a null fill, still lets the path's interior take hit tests.
		/// </summary>
		public DrawPath Make()
		{
			if (_entity.Geometry == null)
				return null;

			return new DrawPath
			{
				Data = MakeGeometry(),
				Fill = Brushes.Transparent,
				Stroke = ToolBrush,
				StrokeThickness = 1.0,
				StrokeStartLineCap = PenLineCap.Round,
				StrokeEndLineCap = PenLineCap.Round,
			};
		}
	}

	/// <summary>
	/// _entity is captured once, in the constructor. Every mutate and recreate callback derives its
	/// result from that original arc, so each drag position is applied to the arc as it was when
	/// the handles were built, not to the previous preview.
	/// </summary>
	internal sealed class ArcHandleBuilder : GeometryHandleBuilder, IGeometryHandleBuilder
	{
		private readonly IToolHost _host;
		private readonly ArcEntity _entity;

		public ArcHandleBuilder(IToolHost host, EntityVisual visual)
			: base(visual)
		{
			_host = host;
			_entity = (ArcEntity)visual.Entity;
		}

		/// <summary>
		/// Moves the arc to the new center and keeps its radius and angles. Start, middle and end
		/// therefore shift along with it, and all three handles are repositioned. The dragged
		/// handle is then placed exactly at the pointer.
		/// </summary>
		private void MutateCenter(GeometryHandle handle, Point2d point)
		{
			ArcEntity a = _entity.WithGeometry(new Arc2d(
				point,
				_entity.Radius,
				_entity.StartAngle,
				_entity.SweepAngle,
				false
			));

			ArcBuilder builder = new ArcBuilder(a, null);

			Visual.Path.Data = builder.MakeGeometry();
			MutateStartHandle(a);
			MutateMiddleHandle(a);
			MutateEndHandle(a);
			handle.SetPosition(point);
		}

		/// <summary>
		/// Builds the same arc as MutateCenter, but only returns the entity and leaves the visual
		/// alone. The preview and the final result must stay in step.
		/// </summary>
		private Entity RecreateWithCenter(Point2d point)
		{
			return _entity.WithGeometry(new Arc2d(
				point,
				_entity.Radius,
				_entity.StartAngle,
				_entity.SweepAngle,
				false
			));
		}

		private GeometryHandle BuildCenterHandle()
		{
			return new GeometryHandle(
				Visual,
				ArcHandleProperty.Center,
				GeometryPointType.Center,
				-1,
				_entity.Center,
				MakeRectangleShape(GeometryHandle.DefaultSize, _entity.Center, _host, "StartHandleFillBrush", "StartHandleStrokeBrush"),
				MakeRectangleCursorShape(_entity.Center, Cursors.SizeAll),
				null,
				MutateCenter,
				RecreateWithCenter,
				true,
				false
			);
		}

		/// <summary>
		/// These helpers look each handle up by its property in Visual.Handles. They rely on the
		/// handles from Make having been registered there before any drag starts.
		/// </summary>
		private void MutateCenterHandle(ArcEntity entity)
		{
			GeometryHandle center = Visual.Handles.GetHandle(ArcHandleProperty.Center);

			center.SetPosition(entity.Center);
		}

		private void MutateStartHandle(ArcEntity entity)
		{
			GeometryHandle start = Visual.Handles.GetHandle(ArcHandleProperty.Start);

			start.SetPosition(entity.Start);
		}

		private void MutateMiddleHandle(ArcEntity entity)
		{
			GeometryHandle middle = Visual.Handles.GetHandle(ArcHandleProperty.Middle);

			middle.SetPosition(entity.Middle);
		}

		private void MutateEndHandle(ArcEntity entity)
		{
			GeometryHandle end = Visual.Handles.GetHandle(ArcHandleProperty.End);

			end.SetPosition(entity.End);
		}

		/// <summary>
		/// The end handle is not moved, because a new start leaves End unchanged. The start handle
		/// is set to a.Start, the point the entity computed, which is not necessarily the raw
		/// pointer position.
		/// </summary>
		private void MutateStart(GeometryHandle handle, Point2d point)
		{
			ArcEntity a = _entity.WithStart(point);
			ArcBuilder builder = new ArcBuilder(a, null);

			Visual.Path.Data = builder.MakeGeometry();
			MutateCenterHandle(a);
			MutateStartHandle(a);
			MutateMiddleHandle(a);
		}

		private Entity RecreateWithStart(Point2d point)
		{
			return _entity.WithStart(point);
		}

		private GeometryHandle BuildStartHandle()
		{
			return new GeometryHandle(
				Visual,
				ArcHandleProperty.Start,
				GeometryPointType.Start,
				-1,
				_entity.Start,
				MakeRectangleShape(GeometryHandle.DefaultSize, _entity.Start, _host, "StartHandleFillBrush", "StartHandleStrokeBrush"),
				MakeRectangleCursorShape(_entity.Start, Cursors.Cross),
				null,
				MutateStart,
				RecreateWithStart,
				true,
				false
			);
		}

		/// <summary>
		/// WithClosestMiddle can change the center, so the center and middle handles follow the new
		/// arc. Start and end stay where they are.
		/// </summary>
		private void MutateMiddle(GeometryHandle handle, Point2d point)
		{
			ArcEntity a = _entity.WithClosestMiddle(point);
			ArcBuilder builder = new ArcBuilder(a, null);

			Visual.Path.Data = builder.MakeGeometry();
			MutateCenterHandle(a);
			MutateMiddleHandle(a);
		}

		private Entity RecreateWithMiddle(Point2d point)
		{
			return _entity.WithClosestMiddle(point);
		}

		private GeometryHandle BuildMiddleHandle()
		{
			return new GeometryHandle(
				Visual,
				ArcHandleProperty.Middle,
				GeometryPointType.Middle,
				-1,
				_entity.Middle,
				MakeEllipseShape(GeometryHandle.DefaultSize, _entity.Middle, _host, "PointHandleFillBrush", "PointHandleStrokeBrush"),
				MakeEllipseCursorShape(_entity.Middle, Cursors.Cross),
				null,
				MutateMiddle,
				RecreateWithMiddle,
				true,
				true
			);
		}

		/// <summary>
		/// Mirrors MutateStart: the center, middle and end handles follow the rebuilt arc, and the
		/// start handle is left in place.
		/// </summary>
		private void MutateEnd(GeometryHandle handle, Point2d point)
		{
			ArcEntity a = _entity.WithEnd(point);
			ArcBuilder builder = new ArcBuilder(a, null);

			Visual.Path.Data = builder.MakeGeometry();
			MutateCenterHandle(a);
			MutateMiddleHandle(a);
			MutateEndHandle(a);
		}

		private Entity RecreateWithEnd(Point2d point)
		{
			return _entity.WithEnd(point);
		}

		private GeometryHandle BuildEndHandle()
		{
			return new GeometryHandle(
				Visual,
				ArcHandleProperty.End,
				GeometryPointType.End,
				-1,
				_entity.End,
				MakeEllipseShape(GeometryHandle.DefaultSize, _entity.End, _host, "EndHandleFillBrush", "EndHandleStrokeBrush"),
				MakeEllipseCursorShape(_entity.End, Cursors.Cross),
				null,
				MutateEnd,
				RecreateWithEnd,
				true,
				false
			);
		}

		/// <summary>
		/// Yields center, start, middle, end. The handles are built lazily as the sequence is
		/// enumerated, each from the entity captured at construction.
		/// </summary>
		public IEnumerable<GeometryHandle> Make()
		{
			yield return BuildCenterHandle();
			yield return BuildStartHandle();
			yield return BuildMiddleHandle();
			yield return BuildEndHandle();
		}
	}

	/// <summary>
	/// Draws a full circle as an EllipseGeometry. The segment and figure methods are not usable for
	/// it.
	/// </summary>
	internal sealed class CircleBuilder : GeometryBuilder, IGeometryBuilder
	{
		private readonly CircleEntity _entity;

		public CircleBuilder(CircleEntity entity, IToolMapSource toolMapSource)
			: base(entity, toolMapSource)
		{
			_entity = entity;
		}

		/// <summary>
		/// Returns null instead of throwing. The other three segment and figure methods throw
		/// NotSupportedException, so only MakeGeometry and Make give usable output.
		/// </summary>
		public PathSegment MakeSegment()
		{
			return null;
		}

		public IEnumerable<PathSegment> MakeSegments()
		{
			throw new NotSupportedException();
		}

		public PathFigure MakeFigure()
		{
			throw new NotSupportedException();
		}

		public IEnumerable<PathFigure> MakeFigures()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Both radii are the entity radius, which makes the ellipse a circle centered on Center,
		/// under an identity transform.
		/// </summary>
		public Geometry MakeGeometry()
		{
			return new EllipseGeometry(
				ToPoint(_entity.Center),
				_entity.Radius,
				_entity.Radius,
				new MatrixTransform()
			);
		}

		/// <summary>
		/// Returns null without geometry, like ArcBuilder. No line caps are set, since the ellipse
		/// outline has no open ends.
		/// </summary>
		public DrawPath Make()
		{
			if (_entity.Geometry == null)
				return null;

			return new DrawPath
			{
				Data = MakeGeometry(),
				Fill = Brushes.Transparent,
				Stroke = ToolBrush,
				StrokeThickness = 1.0,
			};
		}
	}
}
