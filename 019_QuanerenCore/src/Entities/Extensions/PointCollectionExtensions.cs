/*
 * Adds a nearest-point lookup to point sequences: it scans every point once, keeps the first at
 * the smallest distance, and returns the query point itself when the sequence is empty.
 */
using Quaneren.Core.Geometry;
using System.Collections.Generic;

namespace Quaneren.Core.Entities.Extensions
{
    public static class PointCollectionExtensions
    {
        public static Point2d ClosestPoint(this IEnumerable<Point2d> points, Point2d point)
        {
            Point2d closestPoint = point;
            double closestPointDistance = double.PositiveInfinity;

            foreach (Point2d entityPoint in points)
            {
                if (point.DistanceTo(entityPoint) < closestPointDistance)
                {
                    closestPoint = entityPoint;
                    closestPointDistance = point.DistanceTo(entityPoint);
                }
            }

            return closestPoint;
        }
    }
}
