/*
 * Turns a text entity's absolute primitives into a WPF Path. Only the figure route works:
 * MakeFigures feeds MakeGeometry, which feeds Make. The single-segment and single-figure builders
 * do not produce output.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.GeometryBuilders.Texts
{
    internal sealed class TextBuilder : GeometryBuilder, IGeometryBuilder
    {
        private readonly TextEntity _entity;

        public TextBuilder(TextEntity entity, IToolMapSource toolMapSource)
            : base(entity, toolMapSource)
        {
            _entity = entity;
        }

        /// <summary>
        /// Returns null rather than throwing, unlike MakeSegments and MakeFigure.
        /// </summary>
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
            return GetPrimitiveFigures(_entity.AbsolutePrimitives, ToolMapSource);
        }

        public Geometry MakeGeometry()
        {
            // Each call rebuilds the figures from the primitives; the nonzero fill rule and an
            // identity MatrixTransform are fixed here.
            return new PathGeometry(MakeFigures(), FillRule.Nonzero, new MatrixTransform());
        }

        public Path Make()
        {
            // In WPF a transparent fill, unlike a null one, is hit-testable. The outline uses the
            // tool brush at one unit with round joins and caps.
            return new Path
            {
                Data = MakeGeometry(),
                Fill = Brushes.Transparent,
                Stroke = ToolBrush,
                StrokeThickness = 1.0,
                StrokeLineJoin = PenLineJoin.Round,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
            };
        }
    }
}
