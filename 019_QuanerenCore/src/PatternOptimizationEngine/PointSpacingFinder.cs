/*
 * Simplifies each polyline target by removing interior points that are either too close to their
 * neighbours or lie on a gentle arc within the deviation limits. Each result is appended to its
 * target set; the results are then pushed into the target entities, and FourPointSpacing.Find runs
 * on the same collection. A null configuration skips every step, including that second pass.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using System;
using System.Linq;
using static System.Math;

namespace Quaneren.Core.PatternOptimizationEngine
{
    public class PointSpacingFinder
    {
        public static void Find(TargetSetCollection targetSetCollection, AutomaticReplacementConfiguration config)
        {
            if (config == null)
                return;

            double maxPointSpaceing = config.Filters.PointSpacing.MinPointSpacing;

            double threshold = config.Filters.PointSpacing.MaxDeviation;


            for (int i = 0; i < targetSetCollection.Count; i++)
            {
                if (targetSetCollection[i] is TargetSetPoly targetSetPoly)
                {
                    if (targetSetPoly.TargetEntity is PolyEntity entity)
                    {
                        Geometry.Poly2d geometry = new Geometry.Poly2d(entity.Geometry);

                        for (int j = 1; j < geometry.Count - 1; j++)
                        {
                            // This is checked before each test, so a polyline with more than three
                            // points is never reduced below three, and one with three or fewer is
                            // copied unchanged.
                            if (geometry.Count <= 3)
                                break;

                            // This is the radius of the circle through the three consecutive
                            // points, measured from the middle point to the centre.
                            double radius = geometry[j].DistanceTo(Arc2d.ThreePointCenter(geometry[j - 1], geometry[j], geometry[j + 1]));
                            double chordOfPoints = geometry[j - 1].DistanceTo(geometry[j + 1]);

                            
                            // For example, a radius of 50.005 gives Sqrt(50 / 12.5) = 2, so the
                            // chord A–C may be at most 2 for the arc test to pass.
                            double radiusLimit = Sqrt(Abs(radius - 0.005) / 12.5);
                            double chordAC = geometry[j - 1].DistanceTo(geometry[j + 1]);
                            double distanceFromPointToAC = geometry[j].DistanceToLine(geometry[j - 1], geometry[j + 1]);
                            double angleOfArc_AC_From_014Curve = Atan2(chordAC, radius);

                            // This is the sagitta of an arc with that radius, with the angle taken
                            // from Atan2(chord, radius); for a chord of 2 and a radius of 50 it
                            // comes to about 0.01.
                            double distanceFromMidpointOfChordToPoint_B = radius * (1 - Cos(angleOfArc_AC_From_014Curve / 2));

                            // The middle point is removed if chord A–C is within MinPointSpacing.
                            // It is also removed if its offset from A–C and the sagitta are both
                            // within MaxDeviation, the chord is within radiusLimit, and the
                            // sagitta is under 2.5 times that offset.
                            if (chordOfPoints <= maxPointSpaceing || ((distanceFromPointToAC <= threshold)
                                && (distanceFromMidpointOfChordToPoint_B <= threshold) && (chordOfPoints <= radiusLimit)
                                && (distanceFromMidpointOfChordToPoint_B < (2.5 * distanceFromPointToAC))))
                            {
                                geometry.RemoveAt(j);
                                // Stepping back tests the same index again, which now holds the
                                // following point, against its new neighbour.
                                j--;
                            }
                        }

                        PolyEntity result = new PolyEntity(entity.Layer, entity.SecondaryLayers, geometry.Points, entity.Seam, entity.DynamicEntities);

                        targetSetPoly.ReturnPolyEntities.Add(result);
                        targetSetPoly.ReturnPolys.Add(geometry);
                    }
                }
            }

            // Need this to run 4PSF

            targetSetCollection.PushChangesToTargetEntity();

            // Call 4 Point Spacing Finder
            FourPointSpacing.Find(targetSetCollection, config);
        }
    }
}
