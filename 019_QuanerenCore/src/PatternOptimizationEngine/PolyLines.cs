/*
 * Join walks the targets in order and copies them into a new collection. An open polyline target
 * whose end meets the next one's start, on the same layer, is merged into it. Any target that is
 * not a joinable polyline is copied unchanged and ends the current run. JoinTwo builds the merged
 * entity and carries over the dynamic entities of both pieces. The caller's collection is refilled
 * in place at the end.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.PatternOptimizationEngine
{
    /// <summary>
    /// Rejoins polyline targets that follow each other end to start on the same layer, so later
    /// steps see whole runs instead of the pieces earlier steps left.
    /// </summary>
    public static class PolyLines
    {
        public static void Join(TargetSetCollection targetSetCollection, AutomaticReplacementConfiguration config)
        {
            if (config == null)
                return;

            var result = new TargetSetCollection();
            // Non-null only while the last entry of result is a joinable polyline, so joins happen
            // only between neighbouring targets.
            TargetSetPoly current = null;
            foreach (var targetSet in targetSetCollection)
            {
                // Targets that already hold returned polylines, such as those the corner splitting
                // filled, pass through untouched and break the run.
                if (targetSet is TargetSetPoly poly && poly.TargetEntity is PolyEntity next && !poly.ReturnPolyEntities.Any())
                {
                    if (current != null && CanJoin((PolyEntity)current.TargetEntity, next))
                    {
                        // Chains grow step by step: for A, B, C that all meet, the slot holds A,
                        // then A+B, then (A+B)+C.
                        current = new TargetSetPoly(JoinTwo((PolyEntity)current.TargetEntity, next));
                        result[result.Count - 1] = current;
                        continue;
                    }
                    current = poly;
                    result.Add(poly);
                    continue;
                }

                current = null;
                result.Add(targetSet);
            }

            // Cleared and refilled rather than replaced, so callers holding this collection see
            // the joined targets.
            targetSetCollection.Clear();
            targetSetCollection.AddRange(result);
        }

        private static bool CanJoin(PolyEntity first, PolyEntity second)
        {
            // Only the first's end against the second's start is tested, so a reversed piece never
            // joins, and closed polylines never do.
            return first.Layer == second.Layer && !first.IsClosed && !second.IsClosed
                   && first.End.IsWithinCircle(second.Start, Entity.JoinTolerance);
        }

        private static PolyEntity JoinTwo(PolyEntity first, PolyEntity second)
        {
            var points = new Poly2d(first.Geometry);
            // Skip(1) drops the second's first point, which lies within tolerance of the first's
            // end.
            points.Append(second.Geometry.Skip(1));
            var joined = first.WithGeometry(points);
            var dynamics = joined.GetUpdatedNotchesFromDynamicEntities(new ContinuousEntity[] { first, second }).ToList();
            return joined.With(dynamicEntities: dynamics.AsReadOnly());
        }
    }
}
