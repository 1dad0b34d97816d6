using Quaneren.Core.Geometry;
using System.Collections.Generic;

namespace Quaneren.PrintedGraphics
{
    /// <summary>
    /// Represents locations of master fiducials that match printed locations in the original printed graphic.
    /// An offset value represents the distance added to the printed locations so that they are on a
    /// positive coordinate axis.
    /// </summary>
    public class MasterFiducialLocations
    {
        public MasterFiducialLocations(IReadOnlyList<Point2d> locations, double offset)
        {
            Locations = locations;
            Offset = offset;
        }

        public IReadOnlyList<Point2d> Locations { get; }
        public double Offset { get; }

        /// <summary>
        /// Only X is shifted: this adds the offset back to reach the coordinates printed in the
        /// original graphic.
        /// </summary>
        public Point2d GetOriginalLocation(Point2d point)
        {
            return new Point2d(point.X + Offset, point.Y);
        }
    }
}
