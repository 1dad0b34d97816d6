/*
 * Converts between the geometry Point2d and the elements Point by copying X and Y into a new
 * value.
 */
using Quaneren.Core.Geometry;
using Quaneren.MotionControl.Engine.Elements;

namespace Quaneren.MotionControl.Engine.ElementGeneration
{
    internal static class ElementGeneratorExtensionMethods
    {
        public static Point ToPoint(this Point2d p) => new Point(p.X, p.Y);
        public static Point2d ToPoint2d(this Point p) => new Point2d(p.X, p.Y);
    }
}
