/*
 * Turns an ellipse entity into a WPF Path. The ellipse is sampled into a polyline with
 * GetInterpolatedPoly(0.001) and placed in one closed figure that starts at the entity's Start
 * point. EllipseHandleBuilder calls MakeGeometry on its own, with a null tool map source, to
 * rebuild the path data while editing.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;
using System.Collections.Generic;
using System.Windows.Media;
using Geometry = System.Windows.Media.Geometry;
using System.Windows.Shapes;
using PathGeometry = System.Windows.Media.PathGeometry;
using PathSegment = System.Windows.Media.PathSegment;

namespace Quaneren.Presentation.Core.GeometryBuilders.Conics
{
    internal sealed class EllipseBuilder : GeometryBuilder, IGeometryBuilder
    {
        private readonly EllipseEntity _entity;

        public EllipseBuilder(EllipseEntity entity, IToolMapSource toolMapSource) : base (entity, toolMapSource)
        {
            _entity = entity;
        }

        public PathSegment MakeSegment()
        {
            // The true argument marks the polyline as stroked. The polyline approximates the curve
            // instead of using an arc segment.
            return new System.Windows.Media.PolyLineSegment(GeometryBuilder.ToPoint (_entity.GetInterpolatedPoly(0.001).Points), true);
        }

        public IEnumerable<PathSegment> MakeSegments()
        {
            yield return MakeSegment();
        }

        public PathFigure MakeFigure()
        {
            // The closed flag joins the last sampled point back to Start.
            return new PathFigure(ToPoint(_entity.Start), MakeSegments(), true);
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
            // An entity without geometry yields no path at all, so callers must handle null.
            if (_entity.Geometry == null)
                return null;

            return new Path()
            {
                Data = MakeGeometry(),
                Fill = Brushes.Transparent,
                Stroke = ToolBrush,
                StrokeThickness = 1.0,
                StrokeLineJoin = PenLineJoin.Miter,
                StrokeStartLineCap = PenLineCap.Square,
                StrokeEndLineCap = PenLineCap.Square,
            };
        }
    }
}
