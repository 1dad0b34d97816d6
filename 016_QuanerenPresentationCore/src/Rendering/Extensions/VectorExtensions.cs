/*
 * Converts between WPF Point and Vector, Point2d and SharpDX Vector2. Conversions into Vector2
 * narrow double to float, which keeps only about seven significant digits, while conversions out
 * of Vector2 widen without loss.
 */
using System.Windows;
using Quaneren.Core.Geometry;
using SharpDX;
using Point = System.Windows.Point;

namespace Quaneren.Presentation.Core.Rendering.Extensions
{
    public static class VectorExtensions
    {
        public static Vector2 ToVector2(this Point point)
        {
            return new Vector2((float)point.X, (float)point.Y);
        }

        public static Vector2 ToVector2(this Vector vector)
        {
            return new Vector2((float)vector.X, (float)vector.Y);
        }

        public static Vector2 ToVector2(this Point2d point)
        {
            return new Vector2((float)point.X, (float)point.Y);
        }
        public static Point2d ToPoint2d(this Vector2 vector)
        {
            return new Point2d(vector.X, vector.Y);
        }

        public static Point ToPoint(this Vector2 vector)
        {
            return new Point(vector.X, vector.Y);
        }
    }
}
