using System.Collections.Generic;
using System.Windows;

using Quaneren.Core;

namespace Quaneren.UI.Wpf.Extensions
{
    /// <summary>Conversions between WPF points, rectangles and colours and the old geometry and colours.</summary>
    public static class WpfExtensions
    {
        public static Point2d ToPoint2d(this Point point)
        {
            return new Point2d(point.X, point.Y);
        }

        /// <summary>The corners of the rectangle, closed (the first repeated at the end).</summary>
        public static IEnumerable<Point2d> ToPoly(this Rect rect)
        {
            yield return new Point2d(rect.Left, rect.Top);
            yield return new Point2d(rect.Right, rect.Top);
            yield return new Point2d(rect.Right, rect.Bottom);
            yield return new Point2d(rect.Left, rect.Bottom);
            yield return new Point2d(rect.Left, rect.Top);
        }

        public static System.Windows.Media.Color ToColor(this CallabexColor color)
        {
            return EntityGraphics.ToColor(color);
        }

        public static CallabexColor ToCallabexColor(this System.Windows.Media.Color color)
        {
            return new CallabexColor(color.R, color.G, color.B);
        }
    }
}
