/*
 * Builds a stroked WPF Path for a chain of cubic Bezier curves through the same Make chain as the
 * single-curve builder: one open figure starting at the entity's Start and holding one
 * PolyBezierSegment.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.GeometryBuilders.Curves
{
    internal sealed class BezierGroupBuilder : GeometryBuilder, IGeometryBuilder
    {
        private readonly BezierGroupEntity _entity;

        public BezierGroupBuilder(BezierGroupEntity entity, IToolMapSource toolMapSource)
            : base(entity, toolMapSource)
        {
            _entity = entity;
        }

        public PathSegment MakeSegment()
        {
            // The first control point is the figure's start, so it is skipped; PolyBezierSegment
            // reads the rest in triples, e.g. seven points give a start plus two curves of three
            // points each. The spline handle builder also calls this method to rebuild its drag
            // preview.
            return new PolyBezierSegment(ToPoint(_entity.ControlPoints.Skip(1)), true);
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
