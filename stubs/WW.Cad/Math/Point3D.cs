// Stand-in for WW.Math (no registry serves it): the members of Point3D that Quaneren.Conversion's DXF code uses.
namespace WW.Math
{
    /// <summary>
    /// A point in space.
    /// </summary>
    public struct Point3D
    {
        public readonly double X;
        public readonly double Y;
        public readonly double Z;

        internal Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point3D(Point2D point, double z)
            : this(point.X, point.Y, z)
        {
        }

        public static Point3D operator +(Point3D point, Vector3D vector)
        {
            return new Point3D(point.X + vector.X, point.Y + vector.Y, point.Z + vector.Z);
        }
    }
}
