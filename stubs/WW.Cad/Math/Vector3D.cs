// Stand-in for WW.Math (no registry serves it): the members of Vector3D that Quaneren.Conversion's DXF code uses.
namespace WW.Math
{
    /// <summary>
    /// A direction and length in space.
    /// </summary>
    public struct Vector3D
    {
        public readonly double X;
        public readonly double Y;
        internal readonly double Z;

        internal Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// The vector from the origin to the point.
        /// </summary>
        public Vector3D(Point3D point)
            : this(point.X, point.Y, point.Z)
        {
        }

        public double GetLength()
        {
            return System.Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        internal static Vector3D Cross(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        internal Vector3D Normalized()
        {
            double length = GetLength();
            return length == 0 ? this : new Vector3D(X / length, Y / length, Z / length);
        }
    }
}
