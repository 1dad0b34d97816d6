/*
 * Copies coordinates between WPF point and vector types and the Quaneren geometry types, one field
 * at a time, and finds the midpoint of two 3D points.
 */
namespace Plugin.Revolver.Extensions
{
    using System.Windows;
    using System.Windows.Media.Media3D;
    using Quaneren.Core.Geometry;

    internal static class PointExtensions
    {
        public static Point2d ToPoint2d(this Point point)
        {
            return new Point2d(point.X, point.Y);
        }

        public static Point2d ToPoint2d(this Vector point)
        {
            return new Point2d(point.X, point.Y);
        }

        public static Vector3D ToVector3D(this Point3d point)
        {
            return new Vector3D(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// The point halfway between the two.
        /// </summary>
        public static Point3d Center(this Point3d point, Point3d other)
        {
            // For (0,0,0) and (2,4,6) this gives (1,2,3).
            return (point + other) / 2;
        }
    }
}
