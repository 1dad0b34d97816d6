/*
 * Creates the interactive handles shown on an entity visual for editing. A static registry keyed
 * on the entity's exact runtime type picks a concrete handle builder through GetBuilder, and notch
 * dynamic entities go through BuildDynamicEntity. The static helpers make small handle shapes
 * centred on a point, with fill and stroke bound by name to properties of the tool host.
 * Subclasses use MakeDisplayLineShape to draw guide lines and TranslateDisplayLine to move their
 * ends in place.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.GeometryBuilders.Conics;
using Quaneren.Presentation.Core.GeometryBuilders.Curves;
using Quaneren.Presentation.Core.GeometryBuilders.Lines;
using Quaneren.Presentation.Core.GeometryBuilders.Notches;
using Quaneren.Presentation.Core.GeometryBuilders.Points;
using Quaneren.Presentation.Core.GeometryBuilders.Polygons;
using Quaneren.Presentation.Core.GeometryBuilders.Texts;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.VisualModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.GeometryBuilders
{
	internal abstract class GeometryHandleBuilder : GeometryBuilder
	{
		/// <summary>
		/// Factory per entity type, filled once in the static constructor; lookup needs an exact
		/// type match, so a subclass of a listed entity type is not found.
		/// </summary>
		private static readonly Dictionary<Type, Func<IToolHost, EntityVisual, IGeometryHandleBuilder>> Builders;

		/// <summary>
		/// Selects which end or ends of a display line TranslateDisplayLine moves.
		/// </summary>
		protected enum DisplayLinePoint
		{
			Start,
			End,
			Both
		}

		/// <summary>
		/// The visual whose entity the handles are built for; the constructor guarantees it is
		/// non-null.
		/// </summary>
		protected EntityVisual Visual;

		static GeometryHandleBuilder()
		{
			Builders = new Dictionary<Type, Func<IToolHost, EntityVisual, IGeometryHandleBuilder>>
			{
				{typeof(ArcEntity), (h, v) => new ArcHandleBuilder(h, v)},
				{typeof(BezierEntity), (h, v) => new BezierHandleBuilder(h, v)},
				{typeof(BezierGroupEntity), (h, v) => new BezierGroupHandleBuilder(h, v)},
				{typeof(CircleEntity), (h, v) => new CircleHandleBuilder(h, v)},
				{typeof(EllipseEntity), (h, v) => new EllipseHandleBuilder(h, v)},
				{typeof(LineEntity), (h, v) => new LineHandleBuilder(h, v)},
				{typeof(PolyEntity), (h, v) => new PolylineHandleBuilder(h, v)},
				{typeof(SplineEntity), (h, v) => new SplineHandleBuilder(h, v)},
				{typeof(PointEntity), (h, v) => new PointHandleBuilder(h, v)},
				{typeof(TextEntity), (h, v) => new TextHandleBuilder(h, v)},
                {typeof(BarcodeEntity), (h, v) => new BarcodeHandleBuilder(h, v)},
                {typeof(FontEntity), (h, v) => new FontHandleBuilder(h, v)},
                {typeof(RectangleEntity), (h, v) => new RectangleHandleBuilder(h, v)}
            };
		}

		protected GeometryHandleBuilder(EntityVisual visual)
		{
			// A null visual is rejected here, so subclasses can use Visual without checking it.
			if (visual == null)
			{
                throw new ArgumentException("A required dependency was null.");
            }
            
            Visual = visual;
		}

		public static Shape MakeRectangleShape(Size size, Quaneren.Core.Geometry.Point2d position, IToolHost host, string fillPropertyName, string strokePropertyName)
		{
			// The negative half-size margin puts the shape's centre, not its top-left corner, at
			// the transformed position: a 10 by 6 handle gets a margin of -5, -3.
			var rectangle = new System.Windows.Shapes.Rectangle
			{
				Width = size.Width,
				Height = size.Height,
				StrokeThickness = 1,
				Margin = new Thickness(-0.5 * size.Width, -0.5 * size.Height, 0, 0),
				RenderTransform = CanvasManager.MakeMatrixTransform(position),
				SnapsToDevicePixels = true
			};

			// The bindings read the brushes from the host by property name, so a brush the host
			// changes later is picked up without rebuilding the shape.
			var fillBinding = new Binding(fillPropertyName) {Source = host};
			var strokeBinding = new Binding(strokePropertyName) {Source = host};

			rectangle.SetBinding(Shape.FillProperty, fillBinding);
			rectangle.SetBinding(Shape.StrokeProperty, strokeBinding);

			return rectangle;
		}

        /// <summary>
        /// Makes an ellipse
        /// </summary>
		public static Shape MakeEllipseShape(Size size, Quaneren.Core.Geometry.Point2d position, IToolHost host, string fillPropertyName, string strokePropertyName)
		{
			var ellipse = new System.Windows.Shapes.Ellipse
			{
				Width = size.Width,
				Height = size.Height,
				StrokeThickness = 1,
				Margin = new Thickness(-0.5 * size.Width, -0.5 * size.Height, 0, 0),
				RenderTransform = CanvasManager.MakeMatrixTransform(position),
				SnapsToDevicePixels = true
			};

			var fillBinding = new Binding(fillPropertyName) {Source = host};
			var strokeBinding = new Binding(strokePropertyName) {Source = host};

			ellipse.SetBinding(Shape.FillProperty, fillBinding);
			ellipse.SetBinding(Shape.StrokeProperty, strokeBinding);

			return ellipse;
		}

		public static Shape MakeRectangleCursorShape(Quaneren.Core.Geometry.Point2d position, Cursor cursor)
		{
			// The cursor area is the default handle size grown by the tolerance on every side: a
			// tolerance of 3 adds 6 to both width and height.
			var tolerance = GeometryHandle.Tolerance;
			var size = new Size(GeometryHandle.DefaultSize.Width + tolerance*2,
				GeometryHandle.DefaultSize.Height + tolerance*2);

			// A transparent fill, unlike no fill, lets WPF hit-test the whole interior, so the
			// cursor shows anywhere inside the area.
			var ellipse = new System.Windows.Shapes.Ellipse
			{
				Width = size.Width,
				Height = size.Height,
				Fill = Brushes.Transparent,
				Margin = new Thickness(-0.5*size.Width, -0.5*size.Height, 0, 0),
				RenderTransform = CanvasManager.MakeMatrixTransform(position),
				Cursor = cursor,
				SnapsToDevicePixels = true
			};

			return ellipse;
		}

		public static Shape MakeEllipseCursorShape(Quaneren.Core.Geometry.Point2d position, Cursor cursor)
		{
			var tolerance = GeometryHandle.Tolerance;
			var size = new Size(GeometryHandle.DefaultSize.Width + tolerance*2,
				GeometryHandle.DefaultSize.Height + tolerance*2);

			var ellipse = new System.Windows.Shapes.Ellipse
			{
				Width = size.Width,
				Height = size.Height,
				Fill = Brushes.Transparent,
				Margin = new Thickness(-0.5*size.Width, -0.5*size.Height, 0, 0),
				RenderTransform = CanvasManager.MakeMatrixTransform(position),
				Cursor = cursor,
				SnapsToDevicePixels = true
			};

			return ellipse;
		}

		public static Shape MakeCrossShape(Size size, Quaneren.Core.Geometry.Point2d point,
			IToolHost host,
			string fillPropertyName, string strokePropertyName)
		{
			// Draws in a unit square: a vertical and a horizontal line through the centre, plus a
			// square outline that ends back at its start.
			var path = new Path();

			var line1Geometry = new LineSegment(new Point(0.5, 1), true);
			var line1Figure = new PathFigure(new Point(0.5, 0), new[] { line1Geometry }, false);
			var line2Geometry = new LineSegment(new Point(1, 0.5), true);
			var line2Figure = new PathFigure(new Point(0, 0.5), new[] { line2Geometry }, false);
			var squareGeometry = new PolyLineSegment(new[] { new Point(0, 1), new Point(1, 1), new Point(1, 0), new Point(0, 0) }, false);
			var squareFigure = new PathFigure(new Point(0, 0), new[] { squareGeometry }, false);
			path.Data = new PathGeometry(new[] { line1Figure, line2Figure, squareFigure });

			path.Width = size.Width;
			path.Height = size.Height;
			path.StrokeThickness = 1;
			path.Margin = new Thickness(-0.5 * size.Width, -0.5 * size.Height, 0, 0);
			path.RenderTransform = CanvasManager.MakeMatrixTransform(point);
			path.SnapsToDevicePixels = true;
			// Uniform stretch scales the unit-square geometry up to the requested width and
			// height.
			path.Stretch = Stretch.Uniform;

			var fillBinding = new Binding(fillPropertyName) {Source = host};
			var strokeBinding = new Binding(strokePropertyName) {Source = host};

			path.SetBinding(Shape.FillProperty, fillBinding);
			path.SetBinding(Shape.StrokeProperty, strokeBinding);

			return path;
		}

		/// <summary>
		/// Coordinates go straight into the geometry with no render transform, so the line spans
		/// the two points themselves; only the stroke is bound to the host.
		/// </summary>
		protected virtual Path MakeDisplayLineShape(Quaneren.Core.Geometry.Point2d point1,
			Quaneren.Core.Geometry.Point2d point2,
			IToolHost host,
			string strokePropertyName)
		{
			var path = new Path
			{
				Data = new LineGeometry(ToPoint(point1), ToPoint(point2)),
				StrokeThickness = 1,
				StrokeStartLineCap = PenLineCap.Round,
				StrokeEndLineCap = PenLineCap.Round,
				SnapsToDevicePixels = true
			};

			var strokeBinding = new Binding(strokePropertyName) {Source = host};

			path.SetBinding(Shape.StrokeProperty, strokeBinding);

			return path;
		}

		protected void TranslateDisplayLine(Shape shape, DisplayLinePoint point, Vector offset)
		{
			// The shape must be a Path whose Data is a LineGeometry, as MakeDisplayLineShape
			// builds; any other shape makes a cast throw.
			var lineGeometry = (LineGeometry) ((Path) shape).Data;

			switch (point)
			{
				case DisplayLinePoint.Start:
					lineGeometry.StartPoint += offset;
					break;
				case DisplayLinePoint.End:
					lineGeometry.EndPoint += offset;
					break;
				case DisplayLinePoint.Both:
					lineGeometry.StartPoint += offset;
					lineGeometry.EndPoint += offset;
					break;
			}
		}

		/// <summary>
		/// Returns null when the entity's exact type has no registered builder; the caller has to
		/// handle that case.
		/// </summary>
		public static IGeometryHandleBuilder GetBuilder(IToolHost host, EntityVisual visual)
		{
			Func<IToolHost, EntityVisual, IGeometryHandleBuilder> builderMaker;

			if (!Builders.TryGetValue(visual.Entity.GetType(), out builderMaker))
			{
				return null;
			}

			return builderMaker(host, visual);
		}

		public static IEnumerable<GeometryHandle> BuildDynamicEntity(IToolHost host, EntityVisual visual, 
			Quaneren.Core.Entities.ContinuousEntity entity, Quaneren.Core.Entities.DynamicEntity dynamicEntity,
			IToolMapSource toolMapSource)
		{
            // Notches are the only dynamic entity handled; they get a NotchHandleBuilder that also
            // takes the tool map source.
            var n = dynamicEntity as Quaneren.Core.Entities.Notches.Notch;

            if (n != null)
            {
                var nb = new NotchHandleBuilder(host, visual, n, toolMapSource);
                return nb.Make();
            }

            // Any other dynamic entity, or a null one, yields null rather than an empty sequence.
            return null;
		}
	}
}
