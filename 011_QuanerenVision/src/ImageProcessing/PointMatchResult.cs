/*
 * Holds the outcome of a fiducial point match: image locations in design order, design points left
 * unmapped with their estimated positions, and a flag for matching anchored on a master.
 */
using System.Collections.Generic;
using Quaneren.Core.Geometry;

namespace Quaneren.Vision.ImageProcessing
{
    public class PointMatchResult
    {
        /// <summary>
        /// Stores the given lists as references, so later changes by the caller show through.
        /// </summary>
        public PointMatchResult(IReadOnlyList<FiducialLocation> orderedFiducialLocations,
                                IReadOnlyList<KeyValuePair<int, Point2d>> unmappedPoints, bool usesMaster)
        {
            OrderedFiducialLocations = orderedFiducialLocations;
            UnmappedPoints = unmappedPoints;
            UsesMaster = usesMaster;
        }

        public IReadOnlyList<FiducialLocation> OrderedFiducialLocations { get; }

        public IReadOnlyList<KeyValuePair<int, Point2d>> UnmappedPoints { get; }

        public bool UsesMaster { get; }
    }
}
