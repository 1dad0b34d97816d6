// Stand-in for WW.Math (no registry serves it): the members of Point2D that Quaneren.Conversion's DXF code uses.
namespace WW.Math
{
    /// <summary>
    /// A point in the plane.
    /// </summary>
    public struct Point2D
    {
        public readonly double X;
        public readonly double Y;

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
