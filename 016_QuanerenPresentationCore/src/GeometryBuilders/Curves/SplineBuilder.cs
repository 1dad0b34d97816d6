/*
 * Builds a stroked WPF Path for a spline by converting it to Bezier form: MakeSegment runs
 * EntityToBezierConverter and turns its first result into a PolyBezierSegment, and the figure is
 * closed exactly when the spline is.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.GeometryBuilders.Curves
{
    internal sealed class SplineBuilder : GeometryBuilder, IGeometryBuilder
    {
        private readonly SplineEntity _entity;

        public SplineBuilder(SplineEntity entity, IToolMapSource toolMapSource)
            : base(entity, toolMapSource)
        {
            _entity = entity;
        }

        public PathSegment MakeSegment()
        {
            // The cast assumes the converter's first result is a BezierGroupEntity; First throws
            // if the converter returns nothing.
            BezierGroupEntity bge = (BezierGroupEntity)new EntityToBezierConverter().Convert(_entity).First();
            // Skipping the first converted point leaves only the curve triples, since the figure
            // takes its start from the spline's own Start.
            return new PolyBezierSegment(ToPoint(bge.ControlPoints.Skip(1)), true);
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
            return new PathGeometry(MakeFigures(), FillRule.Nonzero, new MatrixTransform());
        }

        public Path Make()
        {
            // Unlike the Bezier builders, this tests the entity's ControlPoints rather than
            // Geometry.ControlPoints; a spline with no geometry or no points gives null.
            if (_entity.Geometry == null || !_entity.ControlPoints.Any())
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
