/*
 * Internal contract that produces WPF path data at each level, from one PathSegment up to a
 * finished Shapes.Path element.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.GeometryBuilders
{
    interface IGeometryBuilder
    {
        PathSegment MakeSegment();
        IEnumerable<PathSegment> MakeSegments();
        PathFigure MakeFigure();
        IEnumerable<PathFigure> MakeFigures();
        Geometry MakeGeometry();
        Path Make();
    }
}
