/*
 * Scans each polyline target set for V notches and slit notches, replaces their points with a
 * Notch dynamic entity, and appends the edited geometry and rebuilt PolyEntity to the set's return
 * lists. At each index j it examines five consecutive points, prev2, prev, current, next and
 * after, where current is the candidate notch tip between prev and next. Closed polylines are
 * first oriented to non-negative signed area and scanned from j=0, with the indices wrapping
 * around. Open polylines are scanned from j=3. A running arc length, geomLen, gives each notch its
 * position along the edited outline.
 */
using Quaneren.Core.Entities;
using static Quaneren.Core.Entities.ContinuousEntity;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Core.PatternOptimizationEngine
{
    public class VNotches
    {
        public static void Find(
            TargetSetCollection targetSetCollection,
            ToolMap toolMap,
            AutomaticReplacementConfiguration config)
        {
            if (config == null || targetSetCollection == null || !targetSetCollection.Any())
                return;
            // This is rebuilt from the target entity for each set, so notches never carry over
            // between sets.
            DynamicEntityCollection allDynEnts;

            var veeWidthMin = config.Notches.VeeNotchWidth.Minimum;
            var veeWidthMax = config.Notches.VeeNotchWidth.Maximum;
            var veeDepthMin = config.Notches.VeeNotchDepth.Minimum;
            var veeDepthMax = config.Notches.VeeNotchDepth.Maximum;
            var slitLengthMin = config.Notches.SlitNotchLength.Minimum;
            var slitLengthMax = config.Notches.SlitNotchLength.Maximum;
            var notchStyle = Style.V;

            var targetSetsCount = targetSetCollection.Count;
            for (var planIndex = 0; planIndex < targetSetsCount; planIndex++)
            {
                if (targetSetCollection[planIndex] is not TargetSetPoly pLayerOpt || pLayerOpt.TargetEntity is not PolyEntity originalPoly || !originalPoly.Points.Any())
                    continue;
                allDynEnts = new DynamicEntityCollection(pLayerOpt.TargetEntity.DynamicEntities);

                var closedPolyline = pLayerOpt.TargetEntity.IsClosed;
                // Closed polylines can have a notch across the seam, so they start at 0 and rely
                // on the wrapped indices below.
                var pLayerOptStart = closedPolyline ? 0 : 3;
                var poly = originalPoly.Geometry;
                var geomLen = 0.0;
                if (!closedPolyline)
                {
                    var currentP = poly[0];
                    geomLen = currentP.DistanceTo(poly[1]);
                    geomLen += poly.Count <= 2 ? 0d : poly[1].DistanceTo(poly[2]);
                }
                else
                {
                    if (poly.GetSignedArea() < 0.0)
                    {
                        // The point list is reversed in place when it is already a List; otherwise
                        // a copy is reversed. Either way the result is assigned back.
                        var newPoints = poly.Points as List<Point2d> ?? poly.Points.ToList();
                        newPoints.Reverse();
                        poly.Points = newPoints;
                    }
                }
                for (int j = pLayerOptStart; j < poly.Count - 1; j++)
                {
                    // Removals shrink the list, so the scan stops once fewer than four points
                    // remain.
                    if (poly.Count < 4)
                    {
                        break;
                    }
                    bool isV = false;
                    bool isSlit = false;
                    var notchType = Side.Internal;
                    // For j below 3, the indices wrap to the tail and skip the final point. For
                    // example, with 10 points and j=0, prev2, prev and current are points 6, 7 and
                    // 8.
                    var prev2 = j > 2 ? poly[j - 3] : poly[j + poly.Count - 4];
                    var prev = j > 1 ? poly[j - 2] : poly[j + poly.Count - 3];
                    var current = j > 0 ? poly[j - 1] : poly[j + poly.Count - 2];
                    var next = poly[j];
                    var after = poly[j + 1];
                    var VectorNC = next - current;
                    var vectorPC = prev - current;
                    var vectorPP2 = prev - prev2;
                    var vectorNP = next - prev;
                    var vectorAN = after - next;
                    var vectorNP2 = next - prev;
                    // The notch width is the distance from prev to next, measured across the notch
                    // opening.
                    var gen_nt = new NonnegativeDouble(vectorNP2.DistanceTo(Point2d.Zero), 0.00001);
                    var lengthNC = VectorNC.DistanceTo(Point2d.Zero);
                    var lengthPC = vectorPC.DistanceTo(Point2d.Zero);
                    var lengthDiff = Math.Abs(lengthNC - lengthPC);
                    // These are the angles the segments before and after the opening make with the
                    // direction from prev to next. At least one must be 20 degrees or less for a
                    // V.
                    var angle = Math.Abs(CallabexMath.ToDegrees(Math.Acos(vectorPP2.Dot(vectorNP) / (vectorPP2.DistanceTo(Point2d.Zero) * vectorNP.DistanceTo(Point2d.Zero)))));
                    var angle2 = Math.Abs(CallabexMath.ToDegrees(Math.Acos(vectorNP.Dot(vectorAN) / (vectorNP.DistanceTo(Point2d.Zero) * vectorAN.DistanceTo(Point2d.Zero)))));
                    // For a real opening, the depth is measured from current to its perpendicular
                    // foot on the prev-next line. For a closed opening (below 1e-3), next itself
                    // is used as the base point.
                    var posToActual = gen_nt > 1e-3 ? current.Perpendicular(prev, next) : next;
                    var actualVectorC = current - posToActual;
                    var actualLength = actualVectorC.DistanceTo(Point2d.Zero);
                    var validDepth = gen_nt >= veeWidthMin && gen_nt <= veeWidthMax;
                    var validDist = actualLength >= veeDepthMin && actualLength <= veeDepthMax;
                    // A V needs width and depth within their configured ranges, one flanking angle
                    // within the 20-degree limit, and two legs whose lengths differ by at most
                    // 0.070.
                    if (validDepth && validDist && (20.0 >= angle || 20.0 >= angle2) && lengthDiff <= 0.070)
                    {
                        isV = true;
                        notchStyle = Style.V;
                    }
                    // A slit needs an opening below 1e-3 and a depth within the slit length range.
                    // If both tests pass, the Slit style wins because it is assigned last, while
                    // the geometry edit still follows the V branch.
                    if (gen_nt < 1e-3 && actualLength >= slitLengthMin && actualLength <= slitLengthMax)
                    {
                        isSlit = true;
                        notchStyle = Style.Slit;
                        notchType = Side.Internal;
                    }
                    if (isV || isSlit)
                    {
                        // The notch is External when current lies on the opposite side of the base
                        // line from the rotated endpoint. Otherwise it stays Internal.
                        var lineSeg = isV ? new Line2d(prev, next) : new Line2d(next, after);
                        var rotateSeg = lineSeg.RotateAbout(lineSeg.A, 1.5707963267948966);
                        if (lineSeg.SameSide(rotateSeg.B, current) == SameSideCode.OppositeSides)
                        {
                            notchType = Side.External;
                        }
                        // Pulls geomLen back from current to prev, so the notch position is
                        // measured from the start of the opening.
                        geomLen -= prev.DistanceTo(current);
                        double pos;
                        // Only closed polylines reach these indices. The seam point at both ends
                        // becomes posToActual, the position and running length restart at 0, and
                        // each case removes two points and steps j back so the scan continues on
                        // the shortened list.
                        if (j <= 2)
                        {
                            var leftOverC = poly[poly.Count - 3];
                            poly[j] = next.Center(prev);
                            poly[j] = next.Center(leftOverC);
                            poly[0] = posToActual;
                            poly[poly.Count - 1] = posToActual;
                            pos = 0.0;
                            geomLen = 0.0;
                            switch (j)
                            {
                                case 0:
                                    poly.RemoveAt(poly.Count - 2);
                                    poly.RemoveAt(poly.Count - 2);
                                    break;

                                case 1:
                                    poly.RemoveAt(poly.Count - 2);
                                    poly.RemoveAt(j);
                                    j--;
                                    break;

                                case 2:
                                    poly.RemoveAt(j-1);
                                    poly.RemoveAt(j-1);
                                    j-=2;
                                    break;
                            }
                        }
                        else
                        {
                            if (notchType == Side.Internal)
                            {
                                // An internal notch collapses prev, current and next into their
                                // midpoint. After both removals the midpoint sits at j-2, which is
                                // why j drops by 2.
                                poly[j] = next.Center(prev);
                                poly.RemoveAt(j - 1);
                                poly.RemoveAt(j - 2);
                                j -= 2;
                            }
                            else
                            {   
                                // An external notch drops only the tip, so prev and next stay
                                // connected directly.
                                poly.RemoveAt(j - 1);
                                j--;
                            }
                            // Places the notch at the middle of the opening. For example, with
                            // geomLen 40 at prev and a width of 6, pos is 43.
                            pos = geomLen + gen_nt / 2;
                        }

                        var pnt = new PositiveDouble(actualLength);
                        // Uses the first Notch-process tool layer, or the first Cut layer when
                        // there is none. First throws if neither exists.
                        var first = toolMap.FirstOrDefault(p => p.Value.ProcessType == ProcessType.Notch).Key ?? toolMap.First(p => p.Value.ProcessType == ProcessType.Cut).Key;

                        var n = new Notch(first, notchStyle, pnt, gen_nt, new Entities.Notches.Position(pos, Placement.Start, DistanceUnits.Native, Side.Internal, -1),
                             ExecutionStyle.Discrete);
                        // External notches are re-created as Inline with their position side set
                        // to External. Internal ones stay Discrete.
                        if (notchType == Side.External)
                            allDynEnts.Add(n.WithExecutionStyle(ExecutionStyle.Inline)
                                .WithPosition(n.Position.WithSide(Side.External)));
                        else
                            allDynEnts.Add(n);

                    }
                    if (j != 0)
                    {
                        // Advances geomLen to poly[j]. After an edit, that length is measured from
                        // prev, since current is gone; otherwise it is the segment from current to
                        // next.
                        geomLen += poly[j].DistanceTo(isV || isSlit ? prev : current);
                    }
                }
                // The result keeps the original layer, secondary layers and seam, and uses the
                // edited points and the accumulated dynamic entities.
                var newE = new PolyEntity(originalPoly.Layer, originalPoly.SecondaryLayers, poly.Points, originalPoly.Seam, allDynEnts.AsReadOnly());
                pLayerOpt.ReturnPolyEntities.Add(newE);
                pLayerOpt.ReturnPolys.Add(poly);
            }
        }
    }
}
