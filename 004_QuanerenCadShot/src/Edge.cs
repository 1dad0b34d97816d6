/*
 * Pairs a WPF shape with a polygon's points. The two building constructors draw the screen-space
 * points as a closed, round-joined path that ignores hit testing. Points keeps the separate
 * original polygon, so what is drawn and what is stored use different coordinate sets. One
 * constructor sets the stroke colour and thickness directly; the other binds them so they follow a
 * binding source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Quaneren.CadShot.Core;
using Quaneren.Mathematics;

namespace Quaneren.CadShot
{
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Shapes;
	using Point = System.Windows.Point;

	class Edge
	{
		internal Shape Shape { get; private set; }

		internal IEnumerable<Point2d> Points { get; private set; }

		internal Edge(Shape shape, IEnumerable<Point2d> points)
		{
			Shape = shape;
			Points = points;
		}

		/// <summary>
		/// screenPoly gives the drawn outline, and originalPoly is only stored in Points.
		/// </summary>
		internal Edge(IEnumerable<Point2d> originalPoly, IEnumerable<Point2d> screenPoly, Color brushColor, double strokeThickness)
		{
			// The projection is lazy, so screenPoly is enumerated twice, once by Skip(1) and once
			// by First; an empty sequence makes First throw InvalidOperationException.
			var points = screenPoly.Select(p => new Point(p.X, p.Y));
			var polyline = new PathFigure();
			var path = new PolyLineSegment(points.Skip(1), true);

			polyline.StartPoint = points.First();
			// Closing the figure joins the last point back to StartPoint, so the point lists need
			// not repeat the first point.
			polyline.IsClosed = true;
			polyline.Segments.Add(path);

			var tmp = new Path
					  {
						  Data = new PathGeometry(new[] {polyline}),
						  Stroke = new SolidColorBrush(brushColor),
						  StrokeLineJoin = PenLineJoin.Round,
						  StrokeThickness = strokeThickness,
						  IsHitTestVisible = false
					  };
			// With IsHitTestVisible false the path takes no mouse input, so clicks reach the
			// elements beneath it.
			Shape = tmp;
			Points = originalPoly;
		}
		internal Edge(IEnumerable<Point2d> originalPoly, IEnumerable<Point2d> screenPoly, Binding brushColor, Binding strokeThickness)
		{
			var points = screenPoly.Select(p => new Point(p.X, p.Y));
			var polyline = new PathFigure();
			var path = new PolyLineSegment(points.Skip(1), true);

			polyline.StartPoint = points.First();
			polyline.IsClosed = true;
			polyline.Segments.Add(path);

			var tmp = new Path
					  {
						  Data = new PathGeometry(new[] { polyline }),
					  };
			// Binding instead of assigning lets the stroke and its thickness change later when the
			// bound sources change.
			tmp.SetBinding(Shape.StrokeProperty, brushColor);
			tmp.StrokeLineJoin = PenLineJoin.Round;
			tmp.SetBinding(Shape.StrokeThicknessProperty, strokeThickness);
			tmp.IsHitTestVisible = false;

			Shape = tmp;
			Points = originalPoly;
		}
	}
}
