/*
 * Int32Rect helpers for clipping and for testing whether a point lies inside, plus the four
 * corners of RectangularBounds in a frame where Y grows upward.
 */
using System.Windows;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class RectangleExtensions
    {
        /// <summary>
        /// Each corner is checked on its own, and a corner outside the bounds snaps to the matching
        /// corner of the bounds on both axes at once. For rect (-5, 10, 20, 20) in bounds (0, 0,
        /// 100, 100), the top-left (-5, 10) is outside and becomes (0, 0). The bottom-right (15,
        /// 30) is inside, so the result is (0, 0, 15, 30).
        /// </summary>
        public static Int32Rect Constrain(this Int32Rect rect, Int32Rect constrainBounds)
        {
            var topLeft = new Point(rect.X, rect.Y);
            if (!constrainBounds.Contains(topLeft))
            {
                topLeft = new Point(constrainBounds.X, constrainBounds.Y);
            }

            var bottomRight = new Point(rect.X + rect.Width, rect.Y + rect.Height);
            if (!constrainBounds.Contains(bottomRight))
            {
                bottomRight = new Point(constrainBounds.X + constrainBounds.Width, constrainBounds.Y + constrainBounds.Height);
            }

            return new Int32Rect((int)topLeft.X, (int)topLeft.Y, (int)(bottomRight.X - topLeft.X), (int)(bottomRight.Y - topLeft.Y));
        }

        public static bool Contains(this Int32Rect rect, Point point)
        {
            // The test is inclusive on all four edges, so a point on the right or bottom edge
            // counts as inside.
            return point.X >= rect.X && point.Y >= rect.Y && point.X <= rect.X + rect.Width && point.Y <= rect.Y + rect.Height;
        }
        /// <summary>
        /// Top here means the larger Y: Min is the bottom-left corner and Max is the top-right
        /// corner.
        /// </summary>
        public static Point2d TopLeft(this RectangularBounds bounds)
        {
            return new Point2d(bounds.Min.X, bounds.Max.Y);
        }
        public static Point2d TopRight(this RectangularBounds bounds)
        {
            return bounds.Max;
        }
        public static Point2d BottomLeft(this RectangularBounds bounds)
        {
            return bounds.Min;
        }
        public static Point2d BottomRight(this RectangularBounds bounds)
        {
            return new Point2d(bounds.Max.X, bounds.Min.Y);
        }
    }
}
