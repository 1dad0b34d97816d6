/*
 * Turns a rectangle entity into a WPF Path: a single closed figure that starts at the entity's
 * Start point. A stroked polyline runs through four vertices of the entity's polygon form. No fill
 * is set, unlike the ellipse builder, and the stroke uses the tool brush at a thickness of 1.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;
using PathGeometry = System.Windows.Media.PathGeometry;
using PathSegment = System.Windows.Media.PathSegment;
using PolyLineSegment = System.Windows.Media.PolyLineSegment;

namespace Quaneren.Presentation.Core.GeometryBuilders.Polygons
{
    internal sealed class RectangleBuilder : GeometryBuilder , IGeometryBuilder
    {
        private readonly RectangleEntity _entity;

        public RectangleBuilder(RectangleEntity entity, IToolMapSource toolMapSource) : base (entity, toolMapSource)
        {
            _entity = entity;
        }

        public PathSegment MakeSegment()
        {
            // Skips the first polygon vertex and takes the next four. With vertices P0 to P4, the
            // segment passes through P1 to P4, and the closed figure draws the last edge back to
            // Start.
            return new PolyLineSegment(GeometryBuilder.ToPoint(_entity.AsPoly.Geometry.Skip(1).Take(4)), true);
        }

        public IEnumerable<PathSegment> MakeSegments()
        {
            yield return MakeSegment();
        }

        public PathFigure MakeFigure()
        {
            return new PathFigure(ToPoint(_entity.Start), MakeSegments(), true);
        }

        public IEnumerable<PathFigure> MakeFigures()
        {
            yield return MakeFigure();
        }

        public Geometry MakeGeometry()
        {
            // A new identity MatrixTransform is attached to each geometry instead of leaving the
            // transform unset.
            return new PathGeometry(MakeFigures(), FillRule.Nonzero, new MatrixTransform());
        }

        public Path Make()
        {
            return new Path()
            {
                Data = MakeGeometry(),
                Stroke = ToolBrush,
                StrokeThickness = 1.0,
                StrokeStartLineCap = PenLineCap.Square,
                StrokeEndLineCap = PenLineCap.Square,
            };
        }
    }
}
