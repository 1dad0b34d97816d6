// Stand-in for WW.Math (no registry serves it): the members of Bounds2D that Quaneren.Conversion's DXF code uses.
namespace WW.Math
{
    /// <summary>
    /// An axis-aligned rectangle given by its lower-left and upper-right corners.
    /// </summary>
    public class Bounds2D
    {
        internal Bounds2D(Point2D min, Point2D max)
        {
            Min = min;
            Max = max;
        }

        public Point2D Min { get; }

        public Point2D Max { get; }
    }
}
