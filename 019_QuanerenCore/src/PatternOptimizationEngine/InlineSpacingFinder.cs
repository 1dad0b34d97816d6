/*
 * Thins each polyline target by dropping interior points that lie almost on the line between the
 * last kept point and the next point. Each target gets one new PolyEntity that keeps the source's
 * layer, secondary layers, seam and dynamic entities. The result is appended to the target set's
 * ReturnPolyEntities and ReturnPolys, and the source entity is only read.
 */
using Quaneren.Core.Entities;
using System.Linq;

namespace Quaneren.Core.PatternOptimizationEngine
{
    public class InlineSpacingFinder
    {
        public static void Find(TargetSetCollection targetSetCollection, AutomaticReplacementConfiguration config)
        {
            // A null configuration leaves every target set untouched, and nothing is appended.
            if (config == null)
                return;

            // Max distance that line can be from non colinear point
            double threshold = config.Filters.Inline.OffsetThreshold;
            // Max ratio of distance of point to line / distance of line to shortest side of point triangle
            // ABfor Points A, B, C, where line AC is being tested
            double planeRatioLimit = config.Filters.Inline.RatioThreshold;

            for (int i = 0; i < targetSetCollection.Count; i++)
            {
                if (targetSetCollection[i] is TargetSetPoly targetSetPoly)
                {
                    if (targetSetPoly.TargetEntity is PolyEntity entity)
                    {
                        // Removals are made on this copy, so entity.Geometry keeps all its points.
                        Geometry.Poly2d geometry = new Geometry.Poly2d(entity.Geometry);

                        // aPoint is the last kept point, and it stays fixed while the points after
                        // it are dropped.
                        Geometry.Point2d aPoint = geometry[0];
                        // The bound is read again on each pass, so it shrinks as points are
                        // removed, and the first and last points are never tested.
                        for (int j = 1; j < geometry.Count - 1; j++)
                        {
                            double AB = aPoint.DistanceTo(geometry[j + 1]);
                            var p = geometry[j + 1];
                            double distToLine = geometry[j].DistanceToLine(aPoint, p);

                            // Both the absolute offset and its ratio to the anchor-to-next
                            // distance must be under their limits; with a zero AB, a positive
                            // offset gives an infinite ratio and the point stays.
                            if (distToLine < threshold && distToLine / AB < planeRatioLimit)
                            {
                                geometry.RemoveAt(j);
                                // Stepping back tests the same index again, which now holds the
                                // next point, against the same anchor; for A, B, C, D, dropping B
                                // leads to C being tested against A–D.
                                j--;
                            }
                            else
                            {
                                aPoint = geometry[j];
                            }
                        }

                        PolyEntity result = new PolyEntity(entity.Layer, entity.SecondaryLayers, geometry.Points, entity.Seam, entity.DynamicEntities);

                        targetSetPoly.ReturnPolyEntities.Add(result);
                        targetSetPoly.ReturnPolys.Add(geometry);
                    }
                }
            }
        }
    }
}
