/*
 * Turns a polyline entity into a WPF Path with one figure that starts at the entity's Start, draws
 * a single PolyLineSegment through the points that follow, and is closed when the entity is
 * closed.
 */
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.GeometryBuilders.Lines
{
	internal sealed class PolylineBuilder : GeometryBuilder, IGeometryBuilder
	{
		private readonly PolyEntity _entity;

		public PolylineBuilder(PolyEntity entity, IToolMapSource toolMapSource) : base(entity, toolMapSource)
		{
			_entity = entity;
		}

		public PathSegment MakeSegment()
		{
			// An open polyline with 4 points gives a count of 3, so points 1 to 3 follow the
			// start. A closed one with a Count of 5 also gives 3, so its last point is left out
			// and the figure's closed flag draws the edge back to Start.
			var count = _entity.IsClosed ? _entity.Geometry.Count - 2 : _entity.Geometry.Count - 1;
			return new PolyLineSegment(ToPoint(_entity.Points.Skip(1).Take(count)), true);
		}

		public IEnumerable<PathSegment> MakeSegments()
		{
			yield return MakeSegment();
		}

		public PathFigure MakeFigure()
		{
			return new PathFigure(ToPoint(_entity.Start), MakeSegments(), _entity.IsClosed);
		}

		public IEnumerable<PathFigure> MakeFigures()
		{
			yield return MakeFigure();
		}

		public Geometry MakeGeometry()
		{
			return new PathGeometry(MakeFigures()) { FillRule = FillRule.Nonzero, Transform = new MatrixTransform() };
		}

		public Path Make()
		{
			// Returns null for a missing geometry or an empty point list, so callers must handle a
			// null Path.
			if (_entity.Geometry == null || !_entity.Points.Any())
				return null;
			return new Path()
			{
				Data = MakeGeometry(),
				Fill = System.Windows.Media.Brushes.Transparent,
				Stroke = ToolBrush,
				StrokeThickness = 1,
				StrokeLineJoin = PenLineJoin.Round,
				StrokeStartLineCap = PenLineCap.Round,
				StrokeEndLineCap = PenLineCap.Round
			};
		}
	}
}
