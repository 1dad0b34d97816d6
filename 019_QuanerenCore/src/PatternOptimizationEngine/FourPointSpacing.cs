/*
 * Merges short segments that sit between much longer ones in every polyline target. For each
 * TargetSetPoly with a PolyEntity, Find builds a new Poly2d from the geometry and collapses each
 * qualifying segment onto one vertex. It then appends the result and a matching PolyEntity to the
 * set's return lists; sets with nothing to collapse still get an entry.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.PatternOptimizationEngine
{
    public class FourPointSpacing
    {
        public static void Find(TargetSetCollection targetSetCollection, AutomaticReplacementConfiguration config)
        {
            if (config == null)
                return;

            double minSegmentLenRatio = config.Breakpoints.Transitions.MinSegmentLengthRatio;
            double featureLength = config.Breakpoints.HardCorners.ShortestFeatureLength;
            
            for (int index = 0; index < targetSetCollection.Count; index++)
            {
                if (targetSetCollection[index] is TargetSetPoly info && info.TargetEntity is PolyEntity pe)
                {
                    Poly2d poly = new Poly2d(pe.Geometry);

                    for (int i = 1; i < poly.Count - 2; i++)
                    {
                        double len1 = poly[i].DistanceTo(poly[i - 1]);
                        double len2 = poly[i].DistanceTo(poly[i + 1]);
                        double ratio2 = poly[i + 1].DistanceTo(poly[i + 2]) / len2;
                        double ratio1 = len1 / len2;

                        // Segment i to i+1 collapses when it is shorter than featureLength and
                        // both neighboring segments exceed it by more than the ratio. For example,
                        // ratio 5, feature length 2 and lengths 10, 1, 10 qualify.
                        if (ratio2 > minSegmentLenRatio && ratio1 > minSegmentLenRatio && len2 < featureLength)
                        {
                            poly[i + 1] = poly[i].Center(poly[i + 1]);
                            poly.RemoveAt(i);
                            // Stepping back re-tests the same index, because removing poly[i]
                            // gives it new neighbors; the loop bound rereads the shrunken Count.
                            i--;
                        }
                    }

                    var polyEntity = new PolyEntity(pe.Layer, pe.SecondaryLayers, poly.Points, pe.Seam, pe.DynamicEntities);
                    info.ReturnPolyEntities.Add(polyEntity);
                    info.ReturnPolys.Add(poly);
                }
            }
        }
    }
}
