using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Presentation.Pattern.Elements
{
    /// <summary>Utilities class for points. </summary>
    public static class PointUtilities
    {
        /// <summary>Constrains a point to minimum length when it gets too close to another point.</summary>
        public static Point2d GetPointConstrainedToMinimumLength(this Point2d point1, Point2d point2)
        {
            // Check if the point-point distance is not large enough
            var diff = point1 - point2;
            // Points 0.0195 or more apart are returned unchanged.
            if (diff.Abs() >= 0.0195)
            {
                return point1;
            }

            // Move this point in line with the other point away so it becomes at 0.0195 mm
            return point2 + diff.Unit() * 0.0195;
        }
    }
}
