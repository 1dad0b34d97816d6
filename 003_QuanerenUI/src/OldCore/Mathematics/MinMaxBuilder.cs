/*
 * Collects points from the constructor and any later Include calls. Each read of MinMax builds new
 * bounds from every point gathered so far, with no caching.
 */
using System.Collections.Generic;

namespace Quaneren.Mathematics
{
    /// <summary>Gathers points and gives the bounds round all of them.</summary>
    public class MinMaxBuilder
    {
        private readonly List<Point2d> _points = new List<Point2d>();

        public MinMaxBuilder(IEnumerable<Point2d> points)
        {
            Include(points);
        }

        public void Include(IEnumerable<Point2d> points)
        {
            _points.AddRange(points);
        }

        public MinMax MinMax
        {
            get { return new MinMax(_points); }
        }
    }
}
