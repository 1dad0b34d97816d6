using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Presentation.Pattern.Elements
{
    /// <summary>Utilities class for multipoint pattern elements. </summary>
    public static class MultiPointUtilities
    {
        /// <summary>Constrains a point to minimum length.</summary>
        public static Point2d? GetPointConstrainedToMinimumLength(this List<Point2d> points, int pointIndex, Point2d point)
        {
            // Interior vertices have two neighbours to respect; endpoints have one. The list must
            // hold at least two points.
            if (pointIndex > 0 && pointIndex < points.Count - 1)
            {
                // For a vertex (not start or end point), find its neighbours
                var prevPoint = points[pointIndex - 1];
                var nextPoint = points[pointIndex + 1];

                // Check if the prev-this distance is not large enough
                var diff = point - prevPoint;
                if (diff.Abs() < 0.0195)
                {
                    // Move this point in line with the other point away so it becomes at 0.0195 mm 
                    // Do not allow it to go over the next point but give up on the operation then
                    var newPoint = prevPoint + diff.Unit() * 0.0195;
                    // If pushing it away from one neighbour brings it too close to the other, null
                    // rejects the whole edit.
                    if ((newPoint - nextPoint).Abs() < 0.0195)
                    {
                        return null;
                    }

                    return newPoint;
                }

                // Check if the this-next distance is not large enough
                diff = point - nextPoint;
                // The previous-neighbour check runs first, so when both neighbours are too close
                // only the previous one is handled.
                if (diff.Abs() < 0.0195)
                {
                    // Move this point in line with the other point away so it becomes at 0.0195 mm
                    // Do not allow it to go over the previous point but give up on the operation then
                    var newPoint = nextPoint + diff.Unit() * 0.0195;
                    if ((newPoint - prevPoint).Abs() < 0.0195)
                    {
                        return null;
                    }

                    return newPoint;
                }

                return point;
            }

            // For a border case point find the other point adjacent to it
            var closestPoint = pointIndex == 0 ? points[1] : points[points.Count - 2];

            // Check if the this-next distance is not large enough
            var diff2 = point - closestPoint;
            if (diff2.Abs() < 0.0195)
            {
                // Move this point in line with the other point away so it becomes at 0.0195 mm
                return closestPoint + diff2.Unit() * 0.0195;
            }

            return point;
        }
    }
}
