using System;

namespace Quaneren.Core.Geometry.Clipping
{
    /// <summary>
    /// Integer point for clipping: drawing coordinates are held in millionths, so clipping works
    /// on exact integers and ToPoint2d gives the coordinates back to that precision.
    /// </summary>
    public struct IntPoint : IEquatable<IntPoint>
    {
        public const double Scale = 1e6;

        public long X { get; }

        public long Y { get; }

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public IntPoint(Point2d point)
            : this((long)Math.Round(point.X * Scale), (long)Math.Round(point.Y * Scale))
        {
        }

        public Point2d ToPoint2d() => new Point2d(X / Scale, Y / Scale);

        public bool Equals(IntPoint other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is IntPoint other && Equals(other);

        public override int GetHashCode() => unchecked(X.GetHashCode() * 397 ^ Y.GetHashCode());

        public override string ToString() => $"{X},{Y}";
    }
}
