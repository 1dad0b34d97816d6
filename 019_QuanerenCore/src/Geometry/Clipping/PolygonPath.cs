/*
 * Wraps point sequences as integer-point polygon paths for clipping. PolygonPath converts each
 * Point2d to an IntPoint, and PolygonPaths holds one or more such paths, built from a single point
 * sequence or from several.
 */
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Core.Geometry.Clipping
{
    public class PolygonPath : List<IntPoint>
    {
        public PolygonPath(IEnumerable<Point2d> points) :
            base(points.Select(p => new IntPoint(p))) { }

        public PolygonPath(int count) :
            base(count) { }

    }

    public class PolygonPaths : List<PolygonPath>
    {
        public PolygonPaths() { }

        public PolygonPaths(IEnumerable<Point2d> path)
        {
            Add(new PolygonPath(path));
        }


        public PolygonPaths(IEnumerable<IEnumerable<Point2d>> paths)
        {
            foreach (var path in paths)
            {
                Add(new PolygonPath(path));
            }
        }
    }
}
