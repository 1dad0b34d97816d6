// Stand-in for WW.Math (no registry serves it): internal geometry for the object coordinate systems of
// DXF entities.
namespace WW.Math.Geometry
{
    /// <summary>
    /// The DXF arbitrary axis algorithm: the object coordinate system of a planar entity follows from
    /// its extrusion direction alone.
    /// </summary>
    internal static class ObjectCoordinateSystem
    {
        /// <summary>
        /// The transform from object to world coordinates for the extrusion direction.
        /// </summary>
        public static Matrix4D ToWorld(Vector3D extrusion)
        {
            Vector3D normal = extrusion.Normalized();
            if (normal.X == 0 && normal.Y == 0 && normal.Z == 1)
            {
                return Matrix4D.Identity;
            }

            // Near the world Z axis the X axis is taken from world Y, elsewhere from world Z.
            Vector3D xAxis = System.Math.Abs(normal.X) < 1.0 / 64 && System.Math.Abs(normal.Y) < 1.0 / 64
                ? Vector3D.Cross(new Vector3D(0, 1, 0), normal).Normalized()
                : Vector3D.Cross(new Vector3D(0, 0, 1), normal).Normalized();
            Vector3D yAxis = Vector3D.Cross(normal, xAxis).Normalized();
            return Matrix4D.FromAxes(xAxis, yAxis, normal);
        }
    }
}
