// Stand-in for WW.Math (no registry serves it): the members of Matrix4D that Quaneren.Conversion's DXF code uses.
namespace WW.Math
{
    /// <summary>
    /// An affine transform of space: a 3x3 linear part (M00..M22) and a translation (M03, M13, M23),
    /// applied to column vectors.
    /// </summary>
    public struct Matrix4D
    {
        public static readonly Matrix4D Identity = new Matrix4D(
            1, 0, 0, 0,
            0, 1, 0, 0,
            0, 0, 1, 0);

        public readonly double M00, M01, M02;
        public readonly double M10, M11, M12;
        public readonly double M20, M21, M22;
        internal readonly double M03, M13, M23;

        internal Matrix4D(
            double m00, double m01, double m02, double m03,
            double m10, double m11, double m12, double m13,
            double m20, double m21, double m22, double m23)
        {
            M00 = m00; M01 = m01; M02 = m02; M03 = m03;
            M10 = m10; M11 = m11; M12 = m12; M13 = m13;
            M20 = m20; M21 = m21; M22 = m22; M23 = m23;
        }

        /// <summary>
        /// The matrix whose columns are the three axes, with no translation.
        /// </summary>
        internal static Matrix4D FromAxes(Vector3D xAxis, Vector3D yAxis, Vector3D zAxis)
        {
            return new Matrix4D(
                xAxis.X, yAxis.X, zAxis.X, 0,
                xAxis.Y, yAxis.Y, zAxis.Y, 0,
                xAxis.Z, yAxis.Z, zAxis.Z, 0);
        }

        public Point3D Transform(Point3D p)
        {
            return new Point3D(
                M00 * p.X + M01 * p.Y + M02 * p.Z + M03,
                M10 * p.X + M11 * p.Y + M12 * p.Z + M13,
                M20 * p.X + M21 * p.Y + M22 * p.Z + M23);
        }

        /// <summary>
        /// Transforms the point taken at Z = 0 and keeps X and Y of the result.
        /// </summary>
        public Point2D Transform(Point2D p)
        {
            return new Point2D(
                M00 * p.X + M01 * p.Y + M03,
                M10 * p.X + M11 * p.Y + M13);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Matrix4D m))
            {
                return false;
            }

            return M00 == m.M00 && M01 == m.M01 && M02 == m.M02 && M03 == m.M03 &&
                   M10 == m.M10 && M11 == m.M11 && M12 == m.M12 && M13 == m.M13 &&
                   M20 == m.M20 && M21 == m.M21 && M22 == m.M22 && M23 == m.M23;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                foreach (double d in new[] { M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23 })
                {
                    hash = hash * 31 + d.GetHashCode();
                }

                return hash;
            }
        }
    }
}
