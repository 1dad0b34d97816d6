// Stand-in for WW.Math (no registry serves it): the members of Transformation2D that Quaneren.Conversion's DXF code uses.
namespace WW.Math
{
    /// <summary>
    /// Builders for transforms of the plane.
    /// </summary>
    public static class Transformation2D
    {
        /// <summary>
        /// Counterclockwise rotation about the origin by the angle in radians.
        /// </summary>
        public static Matrix4D Rotate(double angle)
        {
            double cos = System.Math.Cos(angle);
            double sin = System.Math.Sin(angle);
            return new Matrix4D(
                cos, -sin, 0, 0,
                sin, cos, 0, 0,
                0, 0, 1, 0);
        }
    }
}
