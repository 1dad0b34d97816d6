/*
 * Builds a WPF path for a font entity from its absolute primitives, drawn as outlines with the
 * tool brush and a transparent fill. Segment-level and single-figure building do not apply here:
 * MakeSegment returns null and the other two methods throw.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.GeometryBuilders.Texts
{
    internal sealed class FontBuilder : GeometryBuilder, IGeometryBuilder
    {
        private readonly FontEntity _entity;

        public FontBuilder(FontEntity entity, IToolMapSource toolMapSource) : base(entity, toolMapSource)
        {
            _entity = entity;
        }

        public PathSegment MakeSegment()
        {
            return null;
        }

        public IEnumerable<PathSegment> MakeSegments()
        {
            throw new System.NotSupportedException();
        }

        public PathFigure MakeFigure()
        {
            throw new System.NotSupportedException();
        }

        public IEnumerable<PathFigure> MakeFigures()
        {
            return GeometryBuilder.GetPrimitiveFigures(_entity.AbsolutePrimitives, ToolMapSource);
        }

        public Geometry MakeGeometry()
        {
            // Uses the Nonzero fill rule with an identity transform, the same as the barcode
            // builder.
            return new PathGeometry(MakeFigures(), FillRule.Nonzero, new MatrixTransform());
        }

        public Path Make()
        {
            // With no primitives, no Path is created at all, so callers must handle a null result.
            if (!_entity.AbsolutePrimitives.Any())
            {
                return null;
            }

            return new Path()
            {
                Data = MakeGeometry(),
                Fill = Brushes.Transparent,
                Stroke = ToolBrush,
                StrokeThickness = 1,
                StrokeLineJoin = PenLineJoin.Round,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round
            };
        }
    }
}
