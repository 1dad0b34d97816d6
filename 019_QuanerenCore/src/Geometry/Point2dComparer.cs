using System.Collections.Generic;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Geometry
{
    public class Point2dComparer : IEqualityComparer<Point2d>
    {
        private readonly PositiveDouble _tolerance;


        public Point2dComparer()
        {
            _tolerance = new PositiveDouble(0.001);
        }

        public Point2dComparer(PositiveDouble tolerance)
        {
            _tolerance = tolerance;
        }


        public PositiveDouble Tolerance
        {
            get { return _tolerance; }
        }


        /// <summary>
        /// Points count as equal when one lies within the tolerance circle of the other, 0.001 by
        /// default.
        /// </summary>
        public bool Equals(Point2d x, Point2d y)
        {
            return x.IsWithinCircle(y, _tolerance);
        }

        /// <summary>
        /// Hashing cannot follow a tolerance, so every point hashes alike and hashed collections
        /// rely on Equals.
        /// </summary>
        public int GetHashCode(Point2d obj)
        {
            return 0;
        }
    }
}
