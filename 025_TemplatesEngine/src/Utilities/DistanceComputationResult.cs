using Quaneren.Core.Geometry;

namespace Templates.Engine.Utilities
{
    /// <summary>
    /// The two positions that satisfy a pair of constraints, ordered by their distance to the
    /// point being placed.
    /// </summary>
    public class DistanceComputationResult
    {
        public DistanceComputationResult(Point2d closer, Point2d further)
        {
            Closer = closer;
            Further = further;
        }

        public Point2d Closer { get; }

        public Point2d Further { get; }

        /// <summary>
        /// True when the constraints meet at a single point.
        /// </summary>
        public bool PointsEqual => Closer == Further;
    }
}
