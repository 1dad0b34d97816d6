/*
 * Looks for slit notches at the two open ends of each polyline target set, turns each match into a
 * Slit Notch dynamic entity, and removes the notch leg from the geometry. An end qualifies when
 * its last leg is within the configured slit length range and meets the next leg at 80 to 100
 * degrees. It must then also show unequal legs (a partial cut) or touch the opposite end of
 * another polyline in the collection. The first partial cut found can reverse the whole collection
 * and restart the scan from index 0. Each processed set gets its rebuilt PolyEntity and edited
 * geometry appended to ReturnPolyEntities and ReturnPolys.
 */
using Quaneren.Core.Entities;
using static Quaneren.Core.Entities.ContinuousEntity;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using System;
using System.Linq;

namespace Quaneren.Core.PatternOptimizationEngine
{
    public class SNotches
    {
        public static void Find(
            TargetSetCollection targetSetCollection,
            ToolMap toolMap,
            AutomaticReplacementConfiguration config)
        {
            // With no config or no sets there is nothing to scan, and no set receives any output.
            if (config == null || targetSetCollection == null || !targetSetCollection.Any()) return;
            // Collects the current set's original dynamic entities plus any new notches. It is
            // cleared after each set and on every skip or restart.
            var newdynEntCollection = new DynamicEntityCollection();
            // Records that a partial-cut restart has been considered. It is set before the
            // reversal test and never reset, so at most one restart happens per call, which keeps
            // the loop from cycling.
            var tracker = false;
            var gen_nt = new NonnegativeDouble(0.0, 0.00001);
            var SlitMinLength = config.Notches.SlitNotchLength.Minimum;
            var SlitMaxLength = config.Notches.SlitNotchLength.Maximum;

            var targetSetsCount = targetSetCollection.Count;
            for (var i = 0; i < targetSetsCount; i++)
            {
                var tracker2 = false;
                if (targetSetCollection[i] is TargetSetPoly pLayerOpt && pLayerOpt.TargetEntity is PolyEntity beginPoly)
                {
                    newdynEntCollection.AddRange(beginPoly.DynamicEntities);
                    var lastOptimalPointInPatternsetPotentialSet = beginPoly.Geometry;
                    // Fewer than three points cannot form a corner. The set is skipped with no
                    // entries added to its return lists.
                    if (lastOptimalPointInPatternsetPotentialSet.Count < 3)
                    {
                        newdynEntCollection.Clear();
                        continue;
                    }
                    // The name is misleading: this holds IsClosed. Because every isNotch test
                    // requires it to be false, only open polylines are ever notched.
                    var reversed = beginPoly.IsClosed;
                    // The start corner uses points 0, 1 and 2, and the leg from point 1 to point 0
                    // is the candidate slit.
                    var end = lastOptimalPointInPatternsetPotentialSet[0];
                    var corner = lastOptimalPointInPatternsetPotentialSet[1];
                    var beginning = lastOptimalPointInPatternsetPotentialSet[2];
                    var ab = beginning - corner;
                    var bc = end - corner;
                    // This is the angle between the two legs at the corner. A zero-length leg
                    // produces NaN, which fails every range comparison, so no notch is found.
                    var angle = Math.Acos(ab.Dot(bc) / (bc.DistanceTo(Point2d.Zero) * ab.DistanceTo(Point2d.Zero)));
                    var length = corner.DistanceTo(end);
                    // The result is the difference between the two leg lengths. With points (0,0),
                    // (0,1), (3,1), the angle is 90, length is 1 and cDiff is 2, which exceeds
                    // 0.05 and counts as a partial cut.
                    var cDiff = corner.DistanceTo(beginning) - length;
                    var isNotch = !reversed && length <= SlitMaxLength && length >= SlitMinLength && angle >= CallabexMath.ToRadians(80) && angle <= CallabexMath.ToRadians(100);
                    var partialCut = Math.Abs(cDiff) > 0.05;
                    if (isNotch && !partialCut)
                    {
                        // When the legs are nearly equal, the end counts only if its corner lies
                        // within 0.005 of one of the last two points of another polyline. If the
                        // end point itself touches first, the search stops with tracker2 still
                        // false.
                        for (var j = 0; j < targetSetsCount; j++)
                        {
                            if (i == j) continue;
                            if (targetSetCollection[j] is not TargetSetPoly pLayerInt) continue;
                            if (pLayerInt.TargetEntity is not PolyEntity p) continue;
                            var poly = p.Geometry;
                            var polyCount = poly.Count;
                            if (end.IsWithinCircle(poly[polyCount - 1], 0.005) || end.IsWithinCircle(poly[polyCount - 2], 0.005)) break;
                            if (corner.IsWithinCircle(poly[polyCount - 1], 0.005) || corner.IsWithinCircle(poly[polyCount - 2], 0.005))
                            {
                                tracker2 = true;
                                break;
                            }
                        }
                    }

                    if (isNotch && (partialCut || tracker2))
                    {
                        // On the first partial cut only, the end point is rotated about the
                        // corner. If that lands nearer to the third point, every set's output so
                        // far is cleared, the sets are reversed, and i is set to -1 so that
                        // continue resumes the scan at 0.
                        if (!tracker && partialCut)
                        {
                            tracker = true;
                            var rotated = end.RotateAbout(corner, 1.57075);
                            if (rotated.DistanceTo(beginning) < end.DistanceTo(beginning))
                            {
                                for (var j = 0; j <= i; j++)
                                {
                                    if (targetSetCollection[j] is TargetSetPoly plO)
                                    {
                                        plO.ReturnPolyEntities.Clear();
                                        plO.ReturnPolys.Clear();
                                    }
                                }
                                targetSetCollection.ReverseSets();
                                newdynEntCollection.Clear();
                                i = -1;
                                continue;
                            }
                        }

                        // With exactly three points, removing the end would leave two. So the
                        // midpoint of points 1 and 2 is inserted first: [e, c, b] becomes [c, mid,
                        // b].
                        if (lastOptimalPointInPatternsetPotentialSet.Count < 4)
                        {
                            var c = lastOptimalPointInPatternsetPotentialSet[1];
                            var cn = c.Center(lastOptimalPointInPatternsetPotentialSet[2]);
                            lastOptimalPointInPatternsetPotentialSet.Insert(2, cn);
                        }
                        lastOptimalPointInPatternsetPotentialSet.RemoveAt(0);
                        var length2 = new PositiveDouble(bc.DistanceTo(Point2d.Zero));

                        // The notch goes on the first Notch-process tool layer. When there is
                        // none, the default pair's null key falls through to the first Cut layer,
                        // and First throws if no Cut entry exists either.
                        var first = toolMap.FirstOrDefault(p => p.Value.ProcessType == ProcessType.Notch).Key ?? toolMap.First(p => p.Value.ProcessType == ProcessType.Cut).Key;

                        // The depth is the length of the removed leg, and the notch is anchored at
                        // offset 0 from the start.
                        newdynEntCollection.Add(new Notch(layer: first, style: Style.Slit, depth: length2, width: gen_nt, position: new Entities.Notches.Position(0.0, Placement.Start, DistanceUnits.Native, Side.Internal, -1)));
                    }

                    // The count is checked again because the start handling may have shortened the
                    // list. The end corner uses the last three points, mirroring the start test.
                    if (lastOptimalPointInPatternsetPotentialSet.Count >= 3)
                    {
                        var lastIndex = lastOptimalPointInPatternsetPotentialSet.Count - 1;
                        end = lastOptimalPointInPatternsetPotentialSet[lastIndex];
                        corner = lastOptimalPointInPatternsetPotentialSet[lastIndex - 1];
                        beginning = lastOptimalPointInPatternsetPotentialSet[lastIndex - 2];
                        ab = beginning - corner;
                        bc = end - corner;
                        angle = Math.Acos(ab.Dot(bc) / (bc.DistanceTo(Point2d.Zero) * ab.DistanceTo(Point2d.Zero)));
                        length = corner.DistanceTo(end);
                        cDiff = corner.DistanceTo(beginning) - length;
                        isNotch = !reversed && length <= SlitMaxLength && length >= SlitMinLength && angle >= CallabexMath.ToRadians(80) && angle <= CallabexMath.ToRadians(100);
                        partialCut = Math.Abs(cDiff) > 0.05;
                        tracker2 = false;
                        if (isNotch && !partialCut)
                        {
                            // This mirrors the start search, but checks the first two points of
                            // the other polylines, so a slit forms where this polyline's end meets
                            // another one's start.
                            for (var j = 0; j < targetSetsCount; j++)
                            {
                                if (i == j) continue;
                                if (targetSetCollection[j] is not TargetSetPoly pLayerInt) continue;
                                if (pLayerInt.TargetEntity is not PolyEntity p) continue;
                                var poly = p.Geometry;
                                if (end.IsWithinCircle(poly[0], 0.005) || end.IsWithinCircle(poly[1], 0.005)) break;
                                if (!corner.IsWithinCircle(poly[0], 0.005) && !corner.IsWithinCircle(poly[1], 0.005)) continue;
                                tracker2 = true;
                                break;
                            }
                        }

                        if (isNotch && (partialCut || tracker2))
                        {
                            if (!tracker && partialCut)
                            {
                                tracker = true;
                                var rotated = end.RotateAbout(corner, 1.57075);
                                // The reversal condition is the opposite of the start case: a
                                // restart happens when the rotated point lands farther from the
                                // third-to-last point.
                                if (rotated.DistanceTo(beginning) > end.DistanceTo(beginning))
                                {
                                    for (var j = 0; j <= i; j++)
                                    {
                                        if (targetSetCollection[j] is not TargetSetPoly plO) continue;
                                        plO.ReturnPolyEntities.Clear();
                                        plO.ReturnPolys.Clear();
                                    }
                                    targetSetCollection.ReverseSets();
                                    newdynEntCollection.Clear();
                                    i = -1;
                                    continue;
                                }
                            }

                            // With three points left, the midpoint of points 0 and 1 is inserted
                            // at index 1 before the last point is dropped, so three points remain.
                            if (lastOptimalPointInPatternsetPotentialSet.Count < 4)
                            {
                                var c = lastOptimalPointInPatternsetPotentialSet[0];
                                var cn = c.Center(lastOptimalPointInPatternsetPotentialSet[1]);
                                lastOptimalPointInPatternsetPotentialSet.Insert(1, cn);
                            }
                            lastOptimalPointInPatternsetPotentialSet.RemoveAt(lastOptimalPointInPatternsetPotentialSet.Count - 1);
                            var length2 = new PositiveDouble(bc.DistanceTo(Point2d.Zero));
                            var first = toolMap.FirstOrDefault(p => p.Value.ProcessType == ProcessType.Notch).Key ?? toolMap.First(p => p.Value.ProcessType == ProcessType.Cut).Key;
                            newdynEntCollection.Add(new Notch(layer: first, style: Style.Slit, depth: length2, width: gen_nt, position: new Entities.Notches.Position(0.0, Placement.End, DistanceUnits.Native, Side.Internal, -1)));
                        }
                    }

                    // The rebuilt entity keeps the original layers and seam, uses the edited point
                    // list, and carries the accumulated dynamic entities.
                    var newE = new PolyEntity(beginPoly.Layer, beginPoly.SecondaryLayers, lastOptimalPointInPatternsetPotentialSet.Points, beginPoly.Seam, newdynEntCollection.AsReadOnly());
                    pLayerOpt.ReturnPolyEntities.Add(newE);
                    pLayerOpt.ReturnPolys.Add(lastOptimalPointInPatternsetPotentialSet);
                    newdynEntCollection.Clear();
                }
            }
        }
    }
}
