/*
 * Converts points between the core Point2d type and WPF Point and Vector, rotates WPF points, and
 * maps Point2d coordinates to and from native length units with a LengthConverter.
 */
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using LengthConverter = Quaneren.Core.LengthConverter;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class PointExtensions
    {
        public static Point ToPoint(this Point2d point)
        {
            return new Point(point.X, point.Y);
        }

        public static Point2d ToPoint(this Point point)
        {
            return new Point2d(point.X, point.Y);
        }

        public static Vector ToVector(this Point2d point)
        {
            return new Vector(point.X, point.Y);
        }

        /// <summary>
        /// Converts to Point2d so its rotation can be used. The arguments are passed to
        /// Point2d.RotateAbout as center first and angle second.
        /// </summary>
        public static Point RotateAbout(this Point point, double angle, Point2d center)
        {
            var point2 = new Point2d(point.X, point.Y);
            return point2.RotateAbout(center, angle).ToPoint();
        }

        /// <summary>
        /// Each axis is converted on its own with the same converter, and FromNative applies the
        /// reverse conversion in the same way.
        /// </summary>
        public static Point2d ToNative(this Point2d point, LengthConverter converter)
        {
            return new Point2d(converter.ToNative(point.X), converter.ToNative(point.Y));
        }

        public static Point2d FromNative(this Point2d point, LengthConverter converter)
        {
            return new Point2d(converter.FromNative(point.X), converter.FromNative(point.Y));
        }
    }
}
