using System;
using System.Diagnostics;

namespace Quaneren.MotionControl.Engine.Elements
{
    /// <summary>
    /// A 2D point or vector of the motion engine.
    /// </summary>
    [DebuggerDisplay("({X}, {Y})")]
    public struct Point
    {
        public static readonly Point Zero = new Point(0, 0);

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        public double Length => Math.Sqrt(X * X + Y * Y);

        /// <summary>
        /// Direction of the vector from the x axis, in radians (-PI to PI).
        /// </summary>
        public double Angle => Math.Atan2(Y, X);

        /// <summary>
        /// The vector scaled to length 1; the zero vector stays zero.
        /// </summary>
        public Point Unit()
        {
            double length = Length;
            return length > 0 ? new Point(X / length, Y / length) : Zero;
        }

        public bool IsWithinRadius(Point other, double radius)
        {
            return (other - this).Length <= radius;
        }

        /// <summary>
        /// The point at fraction t of the way from this point to the other one.
        /// </summary>
        public Point PointAtFraction(Point other, double t)
        {
            return this + (other - this) * t;
        }

        /// <summary>
        /// Signed angle in radians turning from a to b, counterclockwise positive (-PI to PI).
        /// </summary>
        public static double AngleBetween(Point a, Point b)
        {
            return Math.Atan2(a.X * b.Y - a.Y * b.X, a.X * b.X + a.Y * b.Y);
        }

        public static Point operator +(Point a, Point b) => new Point(a.X + b.X, a.Y + b.Y);
        public static Point operator -(Point a, Point b) => new Point(a.X - b.X, a.Y - b.Y);
        public static Point operator -(Point a) => new Point(-a.X, -a.Y);
        public static Point operator *(Point a, double d) => new Point(a.X * d, a.Y * d);
        public static Point operator *(double d, Point a) => new Point(a.X * d, a.Y * d);
        public static Point operator /(Point a, double d) => new Point(a.X / d, a.Y / d);
    }
}
