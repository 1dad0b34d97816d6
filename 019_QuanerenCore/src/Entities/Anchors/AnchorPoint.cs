using System.Diagnostics;
using System.Drawing;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities.Anchors
{
    /// <summary>
    /// Represents an anchor point based on the parent's anchor point, where it exists on the parent.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class AnchorPoint
    {
        /// <summary>
        /// The distance from the start of the parent's anchor point.
        /// </summary>
        public double Distance { get; }

        /// <summary>
        /// The point along the parent entity.
        /// </summary>
        public Point2d Point { get; }

        /// <summary>
        /// Distance is measured along the parent from its start; Point is the location at that
        /// distance.
        /// </summary>
        public AnchorPoint(double distance, Point2d point)
        {
            this.Distance = distance;
            this.Point = point;
        }
    }
}
