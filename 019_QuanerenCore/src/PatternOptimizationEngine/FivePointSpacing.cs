/*
 * Smooths each polyline target by sliding interior vertices along locally fitted circles, so that
 * vertex spacing follows the curvature on either side. Find walks every TargetSetPoly whose target
 * is a PolyEntity. For each candidate vertex it looks at five consecutive points and moves that
 * vertex in place when three tests pass: the segment lengths are balanced, the neighboring circle
 * centers lie on one side of the chord, and the middle radius is at most 30. Each processed poly,
 * changed or not, is appended to the set's ReturnPolys, and a matching PolyEntity is appended to
 * ReturnPolyEntities.
 */
using System;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.PatternOptimizationEngine
{
    public class FivePointSpacing
    {
        public static void Find(TargetSetCollection targetSetCollection, AutomaticReplacementConfiguration config)
        {
            if (config == null) return;

            double minRadiusRatio = config.Breakpoints.SoftCorners.MinRadiusRatio;

            int count = targetSetCollection.Count;

            for (int index = 0; index < count; index++)
            {
                if (!(targetSetCollection[index] is TargetSetPoly info)) continue;
                if (!(info.TargetEntity is PolyEntity pe)) continue;

                Poly2d poly = pe.Geometry;
                
                // Only vertices with two neighbors on each side are candidates, so a poly with
                // fewer than six points is passed through unchanged.
                for (int i = 2; i < poly.Count - 3; i++)
                {
                    Point2d pt1 = i > 1 ? poly[i - 2] : Point2d.Zero;
                    Point2d pt2 = poly[i - 1];
                    Point2d pt3 = poly[i];
                    Point2d pt4 = poly[i + 1];
                    Point2d pt5 = i < poly.Count - 3 ? poly[i + 2] : Point2d.Zero;

                    double len1 = pt2.DistanceTo(pt3);
                    double len2 = pt3.DistanceTo(pt4);
                    // Ratio of the segment before the vertex to the segment after it; lengths 3
                    // and 2 give 1.5.
                    double ratio = len1 / len2;

                    Point2d center1 = Arc2d.ThreePointCenter(pt1, pt2, pt3);
                    Point2d center2 = Arc2d.ThreePointCenter(pt2, pt3, pt4);
                    Point2d center3 = Arc2d.ThreePointCenter(pt3, pt4, pt5);

                    // Derived from the left circle's radius: a radius of 12.505 gives sqrt(12.5 /
                    // 12.5) = 1. The two values only weight how far the vertex moves below.
                    double testSagitta1 = Math.Sqrt(((center1.DistanceTo(pt2) - 0.005) / 12.5));
                    double radiusTransformationMid = center2.DistanceTo(pt3);
                    double testSagitta2 = Math.Sqrt(((center3.DistanceTo(pt4) - 0.005) / 12.5));


                    Line2d centerLine = new Line2d(pt2, pt4);
                    SameSideCode centerSide = centerLine.SameSide(center1, center3);

                    // With minRadiusRatio 2 the length ratio must lie in [0.5, 2], so the setting
                    // has to be at least 1 for any vertex to qualify.
                    if (ratio <= minRadiusRatio && ratio >= (1 / minRadiusRatio) //ratio within tolerance
                        && centerSide == SameSideCode.SameSide //centers aren't on opposite sides of line
                                                               //which means our angle iteration will end up outside we're thinking
                        && radiusTransformationMid <= 30//no large features
                        && center1 != Point2d.Zero && center2 != Point2d.Zero) //avoid divide by zero
                    {
                        Point2d v1 = pt2 - center2;
                        Point2d v2 = pt4 - center2;

                        double localSagitta1Ratio = testSagitta1 / (testSagitta1 + testSagitta2);
                        // pt2, pt3 and pt4 all lie on the circle about center2, so both vectors
                        // have length radiusTransformationMid and acos gives the angle from pt2 to
                        // pt4. For example, 0.6 rad with equal weights rotates pt2 by 0.3 rad.
                        double rotationalDelta = Math.Acos(v1.Dot(v2) / (radiusTransformationMid * radiusTransformationMid)) * localSagitta1Ratio;

                        Point2d point = pt2.RotateAbout(center2, rotationalDelta);

                        double pointDist = pt2.DistanceTo(pt4);
                        // If the rotated point ends up farther from pt4 than pt2 is, the rotation
                        // went the wrong way round, so pt2 is rotated the other way.
                        if (point.DistanceTo(pt4) > pointDist)
                            point = pt2.RotateAbout(center2, -rotationalDelta);
                        // The vertex is overwritten in place, so the next iteration's pt2 is this
                        // moved point.
                        poly[i] = point;
                    }
                }

                var polyEntity = new PolyEntity(pe.Layer, pe.SecondaryLayers, poly.Points, pe.Seam, pe.DynamicEntities);
                info.ReturnPolyEntities.Add(polyEntity);
                info.ReturnPolys.Add(poly);
            }
        }


    }
}
