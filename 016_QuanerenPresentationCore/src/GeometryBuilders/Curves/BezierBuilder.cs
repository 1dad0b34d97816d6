/*
 * Turns a single cubic Bezier entity into a stroked WPF Path. Make checks that control points
 * exist, then each Make method wraps the one below it: MakeGeometry builds a PathGeometry from
 * MakeFigures, whose one open figure starts at the entity's Start and holds the single segment
 * from MakeSegment.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Geometry = System.Windows.Media.Geometry;
using System.Windows.Shapes;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.GeometryBuilders.Curves
{
    internal sealed class BezierBuilder : GeometryBuilder, IGeometryBuilder
    {
        private readonly BezierEntity _entity;

        public BezierBuilder(BezierEntity entity, IToolMapSource toolMapSource)
            : base(entity, toolMapSource)
        {
            _entity = entity;
        }

        public PathSegment MakeSegment()
        {
            Point2d[] points = _entity.ControlPoints.ToArray();
            // Index 0 is the start, which the figure already supplies, so points 1 and 2 become
            // the two control handles and point 3 the end; with fewer than four control points the
            // indexing throws here.
            return new BezierSegment(ToPoint(points[1]), ToPoint(points[2]), ToPoint(points[3]), true);
        }

        public IEnumerable<PathSegment> MakeSegments()
        {
            yield return MakeSegment();
        }

        public PathFigure MakeFigure()
        {
            return new PathFigure(ToPoint(_entity.Start), MakeSegments(), false);
        }

        public IEnumerable<PathFigure> MakeFigures()
        {
            yield return MakeFigure();
        }

        public Geometry MakeGeometry()
        {
            return new PathGeometry(MakeFigures(), FillRule.Nonzero, new MatrixTransform());
        }

        public Path Make()
        {
            // An entity with no geometry or no control points yields null instead of a Path, so
            // callers of Make get nothing to add.
            if (_entity.Geometry == null || !_entity.Geometry.ControlPoints.Any())
            {
                return null;
            }
            return new Path
            {
                Data = MakeGeometry(),
                Fill = Brushes.Transparent,
                Stroke = ToolBrush,
                StrokeThickness = 1,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
            };
        }
    }
}
