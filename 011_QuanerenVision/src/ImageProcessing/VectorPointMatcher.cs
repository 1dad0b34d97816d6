using Quaneren.Core.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Vision.ImageProcessing
{
    public static class VectorPointMatcher
    {
        /// <summary>
        /// Static and shared by all callers. It must be set before matching, since the search
        /// radius is 8 diameters.
        /// </summary>
        public static double FiducialDiameter { private get; set;  }
        private const double MaximumRotation = Math.PI / 4; // +/- 45°

        /// <summary>
        /// Gets the index of the master fiducial in the locations collection 
        /// </summary>
        /// <param name="locations">the collection of locations to search against</param>
        private static int GetMasterIndex(IReadOnlyList<FiducialLocation> locations)
        {
            // A scan from the end returns the last master when several are flagged. The result is
            // -1 when none is flagged.
            for (int i = locations.Count - 1; i >= 0; i--) // Iterate backwards - master is more likely near the end
            {
                if (locations[i].IsMaster)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets the index of a design fiducial location that is used during matching to establish a coordinate system for
        /// the design.
        /// </summary>
        /// <param name="locations">the collection of design fiducial locations</param>
        /// <param name="enforceOrientation"></param>
        public static int GetMasterSetIndex(IReadOnlyList<FiducialLocation> locations, bool enforceOrientation)
        {
            bool foundMasterSet = false;
            for (int index = 0; index < locations.Count; index++)
            {
                for (int innerIndex = 0; innerIndex < locations.Count; innerIndex++)
                {
                    if (innerIndex == index) continue;

                    // The squared bounds 0.56 and 1.56 mean a distance between 0.75 and 1.25 units
                    // from the candidate master.
                    var masterTestDistance = locations[index].Location.DistanceToSquared(locations[innerIndex].Location);

                    // Use distance Squared to avoid needing to compute sqrt.
                    if (masterTestDistance > 0.56 && masterTestDistance < 1.56)
                    {
                        // Find the matching tertiary point
                        for (int tertiaryTestIndex = 0; tertiaryTestIndex < locations.Count; tertiaryTestIndex++)
                        {
                            if (tertiaryTestIndex == index || tertiaryTestIndex == innerIndex) continue;

                            masterTestDistance = locations[index].Location.DistanceToSquared(locations[tertiaryTestIndex].Location);

                            if (masterTestDistance > 0.56 && masterTestDistance < 1.56)
                            {
                                // Okay, we have a match, let's compare the points to see if they are at right angles.

                                // Master --> Secondary
                                var masterToSecondaryVector = locations[innerIndex].Location - locations[index].Location;

                                // Master --> Tertiary
                                var masterToTertiaryVector = locations[tertiaryTestIndex].Location - locations[index].Location;

                                // Get the delta
                                var angleOfSeconaryVectorFromAxis = masterToSecondaryVector.Angle;
                                var angleOfTertiaryVectorFromAxis = masterToTertiaryVector.Angle;

                                // Let them be imprecise because we'll work things out later. 
                                double isPerpendicular = Math.Abs(Point2d.AngleBetween(masterToSecondaryVector, masterToTertiaryVector) - Math.PI/2);
                                // The two legs may be off square by up to 0.1 rad, about 5.7°.
                                if (isPerpendicular < .1)
                                {
                                    if (enforceOrientation)
                                    {
                                        // Add an axis constraint for the design data to come up with a stable designX and designY.
                                        if ((Math.Abs(angleOfSeconaryVectorFromAxis) < 0.1d &&
                                             Math.Abs(angleOfTertiaryVectorFromAxis - Math.PI / 2) < 0.1d)
                                            || (Math.Abs(angleOfTertiaryVectorFromAxis) < 0.1d &&
                                                Math.Abs(angleOfSeconaryVectorFromAxis - (Math.PI / 2)) < 0.1d))
                                        {
                                            foundMasterSet = true;
                                            break;

                                        }

                                        // An axis-misaligned right angle is skipped, and the
                                        // search moves on to the next tertiary candidate.
                                        continue;
                                        
                                    }

                                    foundMasterSet = true;
                                    break;
                                }
                            }
                        }

                        if (foundMasterSet) break;
                    }
                } // inner index

                // The index of the first point with a qualifying pair of neighbours is returned.
                if (foundMasterSet) return index;
            } // outer index

            return -1; // Could not find
        }

        /// <summary>
        /// Finds the master fiducial in both the collections and calls MatchPointsFromMaster
        /// </summary>
        /// <param name="designPoints"></param>
        /// <param name="imagePoints"></param>
        /// <param name="minimumRequiredFiducials"></param>
        /// <param name="orderedFiducialLocations"></param>
        /// <returns>whether or not we found the master set</returns>
        public static bool FindImageMasterAndMatchPoints(IReadOnlyList<FiducialLocation> designPoints, IReadOnlyList<FiducialLocation> imagePoints, int minimumRequiredFiducials, out PointMatchResult orderedFiducialLocations)
        {
            // Get the index of image master
            int imageMasterIndex = GetMasterSetIndex(imagePoints, false);
            if (imageMasterIndex < 0)
            {
                orderedFiducialLocations = null;
                return false;
            }

            // Get the index of design master
            int designMasterIndex = GetMasterSetIndex(designPoints, true);
            if (designMasterIndex < 0)
            {
                orderedFiducialLocations = null;
                return false;
            }


            // orderedFiducialLocations is null on the false returns above.
            orderedFiducialLocations = MatchPointsFromMasters(designPoints, designMasterIndex, imagePoints, imageMasterIndex, minimumRequiredFiducials);

            return true;
        }

        public static PointMatchResult MatchPoints(IReadOnlyList<FiducialLocation> designPoints, IReadOnlyList<FiducialLocation> imagePoints, int minimumRequiredFiducials)
        {
            // Get the index of design master
            int designMasterIndex = GetMasterIndex(designPoints);

            // Get the index of image master
            int imageMasterIndex = GetMasterIndex(imagePoints);

            if (designMasterIndex < 0 || imageMasterIndex < 0)
            {
                // Only the IsMaster flag is used here, unlike the geometric search in
                // FindImageMasterAndMatchPoints.
                throw new ArgumentException("Both collections must have a master fiducial.");
            }
            
            return MatchPointsFromMasters(designPoints, designMasterIndex, imagePoints, imageMasterIndex, minimumRequiredFiducials);
        }

        /// <summary>
        /// Predicts each design point's image position from the master-to-master offset and takes
        /// the closest unused image point. Once one match is found, later predictions are rotated
        /// by the measured angle.
        /// </summary>
        private static PointMatchResult MatchPointsFromMasters(IReadOnlyList<FiducialLocation> designPoints, int designMasterIndex, 
            IReadOnlyList<FiducialLocation> imagePoints, int imageMasterIndex, int minimumRequiredFiducials)
        {
            bool rotationAvailable = false;
            double rotationOffset = 0;
            
            // Stores a list of all 'usedFiducials'
            List<int> usedFiducials = new List<int>();

            List<FiducialLocation> orderedFiducialLocations = new List<FiducialLocation>(designPoints.Count);
            
            // Number of non-master points that could not be mapped so far
            int numberUnmappedFiducials = 0;
            // max # of non-master fiducials we can drop and still map fiducials to a master
            int maxFiducialsToLose = designPoints.Count- minimumRequiredFiducials;

            // use this to store points that we do not successfully map from the first pass
            List<KeyValuePair<int, Point2d>> unmappedPoints = new List<KeyValuePair<int, Point2d>>();

            // Initialize the placeholder of default objects
            for (int i = 0; i < designPoints.Count; i++)
            {
                // Unmapped entries stay invalid unless a placeholder or a match replaces them.
                orderedFiducialLocations.Add(FiducialLocation.InvalidLocation);
            }

            for (int index = 0; index < designPoints.Count; index++)
            {
                // Assign design master to image master and continue
                if (index == designMasterIndex)
                {
                    // The image location is re-wrapped with the master flag set to true.
                    orderedFiducialLocations[index] = new FiducialLocation(imagePoints[imageMasterIndex].Location, true, imagePoints[imageMasterIndex].OriginalLocation);
                    continue;
                }

                // Get offset to other design points
                Point2d offsetToDesignPoint = designPoints[index].Location - designPoints[designMasterIndex].Location;
                
                // If we have shifted the 'rotation' parameter (a means to make search more efficient), rotate the axis to locate
                // the next point.
                if (rotationAvailable)
                {
                    offsetToDesignPoint = offsetToDesignPoint.Rotate(rotationOffset);
                }

                // Add as offset to image master -
                var maybeImagePoint = imagePoints[imageMasterIndex].Location + offsetToDesignPoint;
                
                // Half of the 8-diameter search window. It sets the tolerance band for the
                // master-relative distance check below.
                var searchRangeHalfMinimum = FiducialDiameter * 8.0 * 0.5;
                
                var maximumDistanceFromMaster = offsetToDesignPoint.Abs() + searchRangeHalfMinimum;
                var minimumDistanceFromMaster = offsetToDesignPoint.Abs() - searchRangeHalfMinimum;

                // First try a nearest neighborhood search.
                int nearestValidIndex = -1;
                double nearestDistance = double.MaxValue;
                for (int imageIndex = 0; imageIndex < imagePoints.Count; imageIndex++)
                {
                    if (imageIndex == imageMasterIndex || usedFiducials.Contains(imageIndex)) continue;

                    var distance = imagePoints[imageIndex].Location.DistanceTo(maybeImagePoint);

                    // A candidate tied with the current best distance still replaces it, so the
                    // later index wins.
                    if (distance > nearestDistance) continue;

                    if (distance < FiducialDiameter * 8)
                    {
                        nearestDistance = distance;
                        nearestValidIndex = imageIndex;
                    }
                    else if (!rotationAvailable)
                    {
                        // The image is too rotated or sparse to find a point based on its coordinates.
                        // Limit the search to points that align with other points we have already found, and try the search again.
                        var imagePointOffsetFromMaster =
                            imagePoints[imageIndex].Location.DistanceTo(imagePoints[imageMasterIndex].Location);

                        // Is the point convincing? It should not be too far or too close from the master. 
                        if (imagePointOffsetFromMaster < maximumDistanceFromMaster &&
                            imagePointOffsetFromMaster > minimumDistanceFromMaster)
                        {
                            // Accepts candidates within 45° of the predicted direction whose
                            // distance from the master lies within half a window of the predicted
                            // distance.
                            if (Point2d.AngleBetween(imagePoints[imageIndex].Location - imagePoints[imageMasterIndex].Location, offsetToDesignPoint) < MaximumRotation)
                            {
                                nearestDistance = distance;
                                nearestValidIndex = imageIndex;
                            }
                        }
                    }
                }
                
                if (nearestValidIndex < 0)
                {
                    if (numberUnmappedFiducials < maxFiducialsToLose)
                    {
                        // Add in a placeholder value for the fiducial to indicate we need more fiducials to help find these.
                        orderedFiducialLocations[index] = new FiducialLocation(maybeImagePoint, false);
                        numberUnmappedFiducials++;
                    }
                    else
                    {
                        unmappedPoints.Add(new KeyValuePair<int, Point2d>(index, maybeImagePoint));
                    }
                }
                else
                {
                    // If we just found the first valid fiducial relative to the design, save our rotation offset so we can be sure we scan for the next point correctly if we do so later.
                    if (!rotationAvailable)
                    {
                        rotationAvailable = true;
                        // The angle is measured once, from the first match, and is reused
                        // unchanged for all later points.
                        rotationOffset = SignedAngleBetween(offsetToDesignPoint, imagePoints[nearestValidIndex].Location - imagePoints[imageMasterIndex].Location);
                    }

                    usedFiducials.Add(nearestValidIndex);
                    orderedFiducialLocations[index] = imagePoints[nearestValidIndex];
                }
            }

            // UsesMaster is always true from this path.
            return new PointMatchResult(orderedFiducialLocations, unmappedPoints, true);
        }

        private static double SignedAngleBetween(Point2d a, Point2d b)
        {
            // As an angle gets close to 0, the sign carries almost no meaning, so nearly equal vectors
            // are treated as not rotated at all.
            if (a.IsWithinCircle(b, 0.011d))
            {
                return 0;
            }

            var angle = Point2d.AngleBetween(a, b);
            // The sign of the 2D cross product: negative means b lies clockwise of a.
            return a.X * b.Y - a.Y * b.X < 0 ? -angle : angle;
        }
    }
}
