using System;
using System.Collections.Generic;
using Quaneren.Core;
using System.Linq;

namespace Quaneren.Mathematics
{
    /// <summary>
    /// Slides copies within material bounds while holding spacing from obstructions; every move is
    /// applied to Copy.Position in place.
    /// </summary>
    public static class NestHelpers
    {
        /// <summary>
        /// Uses nesting for the purposes of comet order slipping.
        /// If no nestable position can be found then the best available one is the result.
        /// The function considers all items as a connected chain, such that all items move equally.
        /// </summary>
        /// <param name="arguments">Nesting arguments.</param>
        /// <param name="v">The slipping vector to attempt to perform.</param>
        public static void NestDependent(NestArguments arguments, Point2d v, bool testForCollision)
        {
            // A non-empty Slips means a perimeter stopped the group, so each slip vector is tried
            // in turn until one move leaves no further slips.
            NestResult vNest = NestDependentCore(arguments, v, testForCollision);
            if (!vNest.IsSlipZero)
            {
                // Copy couldn't move in desired direction,
                // find a way for the copy to slip in an
                // orthogonal direction by checking again...
                foreach (var slip in vNest.Slips)
                {
                    NestResult snest = NestDependentCore(arguments, slip, testForCollision);
                    if (snest.IsSlipZero)
                        break;
                }
            }
        }


        public static void NestIndependent(NestArguments arguments, Point2d v, bool testForCollision)
        {
            // Each item's own material-limited vector, in item order; the index i below must stay
            // aligned with this enumeration.
            Poly2d offsetNests = new Poly2d(NestHelpers.NestToMaterial(arguments.Bounds, arguments.Items, v));
            int i = 0;
            foreach (var copyA in arguments.Items)
            {
                NestResult vNest = new NestResult(offsetNests[i]);
                if (testForCollision)
                {
                    // do independent logic
                    // this copy could not move in its preferred direction
                    // by following the independent logic it will 
                    //     * move to slip but not more than every other
                    //       copy independently moves
                    //     * be prevented from slipping in any other direction
                    vNest = NestIndependentCore(arguments, vNest, copyA);

                    // A second pass runs from where the first left the copy, using the slip
                    // result's Possible vector.
                    if (!vNest.IsSlipZero)
                        NestIndependentCore(arguments, vNest, copyA);
                }
                else
                {
                    // Without collision testing the copy only takes its material-limited vector.
                    if ( !vNest.IsZero )
                        copyA.Position += vNest.Possible;
                }
                i++;
            }
        }


        /// <summary>
        /// Moves all items by one shared vector, the shortest one any item allows, so the group
        /// keeps its shape; returns early without moving anything when that vector is zero.
        /// </summary>
        private static NestResult NestDependentCore(NestArguments arguments, Point2d v, bool testForCollision)
        {
            // Bounding box of the whole group, so the material limit is shared rather than
            // computed per item.
            MinMax boundsCopies = new MinMax(arguments.Items);

            NestResult vnest = NestToMaterial(arguments.Bounds, boundsCopies, v);
            if (vnest.IsZero)
                return vnest;

            foreach (var a in arguments.Items)
            {
                var copyA = a;
                var copyNest = vnest;
                if (testForCollision)
                {
                    // Rotating by minus the vector angle puts the move along +X, so a box swept
                    // along the move can be built from axis-aligned corners.
                    Transform2d rot = new Transform2d();
                    rot.Rotate(-copyNest.Possible.Angle);
                    Point2d copyVectorR = rot.Transform(copyNest.Possible);
                    MinMax mmWithSpacingR = new MinMax(rot.Transform(copyA.Perimeter));
                    var spacingA = arguments.GetCopySpacing(copyA);
                    // Inflating by the copy's spacing makes boxes that sit within spacing count as
                    // intersecting.
                    mmWithSpacingR = mmWithSpacingR.Inflate(new Point2d(spacingA, spacingA));

                    // Swept box: the start box together with the box shifted by the full move;
                    // only obstructions meeting it are tested exactly.
                    var boundsWithSlipR = new MinMax(new Point2d[] { mmWithSpacingR.Min, mmWithSpacingR.Max, mmWithSpacingR.Min + copyVectorR, mmWithSpacingR.Max + copyVectorR });
                    foreach (var b in arguments.Obstructions)
                    {
                        var copyB = b;
                        var mmR = new MinMax(rot.Transform(copyB.Perimeter));

                        if (boundsWithSlipR.Intersects(mmR))
                        {
                            var nest = NestPerimeters(copyA.Perimeter, copyB.Perimeter, copyNest.Possible, arguments.GetCopySpacing(copyA, copyB));
                            if (nest != null)
                            {
                                // Each hit shortens the move, so the swept box is rebuilt and
                                // later obstructions are tested against the shorter sweep.
                                copyNest = nest;
                                copyVectorR = rot.Transform(copyNest.Possible);
                                boundsWithSlipR = new MinMax(new Point2d[] { mmWithSpacingR.Min, mmWithSpacingR.Max, mmWithSpacingR.Min + copyVectorR, mmWithSpacingR.Max + copyVectorR });
                            }
                        }
                    }
                }

                // Keeps the shortest vector over all items; a zero one ends the search since
                // nothing can move.
                if (copyNest.Possible.AbsSquared() < vnest.Possible.AbsSquared())
                {
                    vnest = copyNest;
                    if (vnest.IsZero)
                        return vnest;
                }
            }
            
            foreach (var copy in arguments.Items)
                copy.Position += vnest.Possible;

            return vnest;
        }

        /// <summary>
        /// Shortens the given vector against every obstruction except the copy itself, then moves
        /// only this copy.
        /// </summary>
        private static NestResult NestIndependentCore(NestArguments arguments, NestResult vNest, Copy copyA)
        {
            Transform2d rot = new Transform2d();

            rot.Rotate(-vNest.Possible.Angle);

            Point2d vRotated = rot.Transform(vNest.Possible);
            MinMax mmWithSpacingR = new MinMax(rot.Transform(copyA.Perimeter));
            var spacingA = arguments.GetCopySpacing(copyA);
            mmWithSpacingR = mmWithSpacingR.Inflate(new Point2d(spacingA, spacingA));

            MinMax boundsExtendedR = new MinMax(new Point2d[]{mmWithSpacingR.Min, mmWithSpacingR.Max, mmWithSpacingR.Min + vRotated, mmWithSpacingR.Max + vRotated});

            foreach (var copyB in arguments.Obstructions)
            {
                // Needed because obstructions passed here may include the copy being moved.
                if (copyB == copyA)
                    continue;

                MinMax mmR = new MinMax(rot.Transform(copyB.Perimeter));

                if (boundsExtendedR.Intersects(mmR))
                {
                    var nest = NestPerimeters(copyA.Perimeter, copyB.Perimeter, vNest.Possible, arguments.GetCopySpacing(copyA, copyB));

                    if (nest != null)
                    {
                        vNest = nest;
                        // Recompute parameters
                        vRotated = rot.Transform(vNest.Possible);
                        boundsExtendedR = new MinMax(new Point2d[] { mmWithSpacingR.Min, mmWithSpacingR.Max, mmWithSpacingR.Min + vRotated, mmWithSpacingR.Max + vRotated });
                    }
                }
            }

            if ( !vNest.IsZero )
                copyA.Position += vNest.Possible;
            
            return vNest;
        }

        /// <summary>
        /// Each copy independently returns a possible vector such that it can slip by the requested vector 
        /// as best as possible, limiting slipping to never exceed the slip of the least nestable copy.
        /// </summary>
        /// <returns>Returns the set of vectors, each being independently result by each copy in input order.</returns>
        public static IEnumerable<Point2d> NestToMaterial(MinMax bounds, IEnumerable<Copy> copies, Point2d v)
        {
            foreach (var vis in copies)
                yield return NestHelpers.NestToMaterial(bounds, vis.MinMax, v).Possible;
            yield break;
        }

        public static IEnumerable<Point2d> NestToMaterial(MinMax bounds, IEnumerable<IMinMaxable> mms, Point2d v)
        {
            foreach (Copy vis in mms)
                yield return NestHelpers.NestToMaterial(bounds, vis.MinMax, v).Possible;
            yield break;
        }

        /// <summary>
        /// Produces a minmax that can be used as the maximum travel required to cross this material in the 
        /// longitudinal direction, or its lateral direction.
        /// </summary>
        public static MinMax MaterialBounds(Material material, double edgeSpacing)
        {
            // Compute the total offsetted travel bounds for the material
            return new MinMax(new Point2d[] {new Point2d(edgeSpacing, edgeSpacing), new Point2d(Table.TotalLength - edgeSpacing, material.Width - edgeSpacing)});
        }

        /// <summary>
        /// Produces a nest which will constrain the input minmax to an material.
        /// </summary>
        public static NestResult NestToMaterial(MinMax bounds, MinMax mm, Point2d v)
        {
            Point2d dezigged = v;
            // Each axis is clamped on both sides in turn; if the box is larger than the bounds the
            // Min clamp runs last and wins.
            if (mm.Max.X + dezigged.X > bounds.Max.X)
                dezigged = new Point2d(bounds.Max.X - mm.Max.X, dezigged.Y);

            if (mm.Min.X + dezigged.X < bounds.Min.X)
                dezigged = new Point2d(bounds.Min.X - mm.Min.X, dezigged.Y);

            if (mm.Max.Y + dezigged.Y > bounds.Max.Y)
                dezigged = new Point2d(dezigged.X, bounds.Max.Y - mm.Max.Y);

            if (mm.Min.Y + dezigged.Y < bounds.Min.Y)
                dezigged = new Point2d(dezigged.X, bounds.Min.Y - mm.Min.Y);

            return new NestResult(dezigged);
        }

        /// <summary>
        /// Produces a vector that will keep the input minmax within a set of bounds.
        /// </summary>
        /// <returns>True when the input minmax can be nested into the particular bounds box.</returns>
        public static bool KeepWithinMaterial(MinMax bounds, MinMax mm, out Point2d v)
        {
            // deduce which direction the perimeters can be moved to avoid the obstruction
            var boundsWidthTooSmall = mm.Width > bounds.Width;
            var boundsHeightTooSmall = mm.Height > bounds.Height;

            double deziggedX = 0;
            double deziggedY = 0;
            if (boundsHeightTooSmall)
            {
                deziggedY = bounds.Min.Y - mm.Min.Y;
            }
            else
            {
                if (mm.Max.Y > bounds.Max.Y)
                    deziggedY = bounds.Max.Y - mm.Max.Y;
                else if (mm.Min.Y < bounds.Min.Y)
                    deziggedY = bounds.Min.Y - mm.Min.Y;
            }
            if (boundsWidthTooSmall)
            {
                deziggedX = bounds.Min.X - mm.Min.X;
            }
            else
            {
                if (mm.Max.X > bounds.Max.X)
                    deziggedX = bounds.Max.X - mm.Max.X;
                else if (mm.Min.X < bounds.Min.X)
                    deziggedX = bounds.Min.X - mm.Min.X;
            }

            v = new Point2d(deziggedX, deziggedY);

            return !boundsWidthTooSmall && !boundsHeightTooSmall;
        }

        public static NestResult NestPerimeters(IEnumerable<Point2d> perimMoving, IEnumerable<Point2d> perimFixed, Point2d v, double spacing)
        {
            // if the input vector is a zero, don't do anything...
            double vabs = v.Abs();
            // A near-zero request returns the shared Zero result before the angle is taken, since
            // a zero vector has no direction.
            if (vabs < 1e-6)
                return NestResult.Zero;

            Transform2d rot = new Transform2d();
            double angle = v.Angle;
            // In rotated space the move points along +X, so segment tests only compare Y ranges
            // and X distances.
            rot.Rotate(-angle);
            double vabsRotated = v.Abs();

            HashSet<Line2d> lnsRes = new HashSet<Line2d>();
            foreach (var lnA in Line2d.Segments(rot.Transform(perimMoving)))
            {
                foreach (var lnB in Line2d.Segments(rot.Transform(perimFixed)))
                {
                    if (SegmentsInteract(lnA, lnB, spacing))
                    {
                        var distTotal = SegmentMoveDistance(lnA, lnB, spacing);
                        // found a lower distance with a different line? clear the set
                        if (distTotal == 0 || distTotal < vabsRotated)
                        {
                            if (vabsRotated != distTotal)
                                lnsRes.Clear();
                            vabsRotated = distTotal;

                            if (!lnsRes.Contains(lnB))
                                lnsRes.Add(lnB);
                        }
                    }
                }
            }

            // No interacting segment leaves the distance at its starting length, and a distance of
            // MaxValue is reported as overlap.
            if (Double.IsInfinity(vabsRotated) || vabsRotated >= double.MaxValue || vabsRotated <= double.MinValue)
            {
                return NestResult.Overlapped;
            }
            
            Point2d slip = Point2d.Zero;
            if (lnsRes.Count > 0)
            {
                List<Point2d> slips = new List<Point2d>();

                foreach (var ln in lnsRes)
                {
                    // Each slip is the request projected onto a blocking edge's direction, rotated
                    // back to world space; e.g. v=(3,4) against a horizontal edge gives slip
                    // (3,0).
                    var resultUnit = ln.V.Unit();
                    // Rotate unit vector by original angle
                    resultUnit = resultUnit.Rotate(angle);
                    slip = resultUnit * v.Dot(resultUnit);

                    slips.Add(slip);

                    // With one blocking edge the request is shortened to the contact distance;
                    // e.g. |v|=5, distance 2 scales v by 0.4.
                    if (lnsRes.Count == 1)
                        v *= vabsRotated / vabs;
                }

                // Several blocking edges at the same distance leave no direct move, only the
                // slips.
                if (lnsRes.Count != 1)
                    v = Point2d.Zero;

                return new NestResult(v, slips);
            }

            // Null means nothing blocks the move; callers keep their current vector.
            return null;
        }

        public static bool SegmentsInteract(Line2d lnA, Line2d lnB, double spacing)
        {
            // Check if the opposite ends of A are pervading the interval perpendicular to B.
            Interval<double> ivH;
            // Open Y interval of B widened by spacing; A interacts if an end lies inside or it
            // spans the whole interval.
            if (lnB.A.Y < lnB.B.Y)
                ivH = Interval<double>.Open(lnB.A.Y - spacing, lnB.B.Y + spacing);
            else
                ivH = Interval<double>.Open(lnB.B.Y - spacing, lnB.A.Y + spacing);

            return ivH.Contains(lnA.A.Y) || ivH.Contains(lnA.B.Y) || (lnA.A.Y < ivH.A && lnA.B.Y > ivH.B) || (lnA.B.Y < ivH.A && lnA.A.Y > ivH.B);
        }

        /// <summary>
        /// Angle of the segment's perpendicular, signed so the point it picks on the circle lies
        /// toward +X.
        /// </summary>
        public static double CircleNestIntersectLine(Line2d ln)
        {
            if (ln.V.Y < 0)
            {
                return Math.Atan2(ln.V.X, -ln.V.Y);
            }
            else
            {
                return Math.Atan2(-ln.V.X, ln.V.Y);
            }
        }

        /// <summary>
        /// Computes the horizontal distance between a line and the perimeter of a circe.
        /// </summary>
        /// <returns>Return a Line with x of value 0 and the height of the circle layout with width as the nearest distance to the line, or null if no segment found</returns>
        public static Line2d? SegmentDistanceToCircle(Line2d line, Point2d center, double r)
        {
            var lnn = line - center;
            // since the circle is symmetrical about any line, the sign of the height doesn't matter
            // 1. determine the height at which the perpendicular of the line vector intersects the perimeter of the circle, spacing excluded
            var thetaPerp = CircleNestIntersectLine(lnn);
            // 2. find the point of intersection for both the top and bottom spacing circle arcs at this height
            var posx = r * Math.Cos(thetaPerp);
            var intersx = new Point2d(posx, r * Math.Sin(thetaPerp));
            double d;
            // In the case the h and k coefs of the implicit circle segment equal (i.e. p = k ) then the line intersects/bounds a single point at [0, h]
            if (Math.Abs(lnn.V.Y) < 1e-12)
            {
                Point2d p = lnn.A.X < lnn.B.X ? lnn.A : lnn.B;
                var inSqt = r * r - p.Y * p.Y;
                if (inSqt < 0)
                    return null;
                posx = Math.Sqrt(inSqt);
                intersx = new Point2d(posx, p.Y);
                d = p.X - posx;
            }
            else
            {
                // check to see if the intersection point isn't on the actual line segment
                var interspar = (r * Math.Sin(thetaPerp) - lnn.A.Y) / lnn.V.Y;
                // The perpendicular touch point lies off the segment, so the nearer end is used
                // instead.
                if (interspar < 0 || interspar > 1)
                {
                    // use the existing intersecting point with least delta, since it very possibly could be nearly perpendicular, or it actually is the globally minimum distance
                    if (interspar < 0)
                    {
                        var inSqt = r * r - lnn.A.Y * lnn.A.Y;
                        if (inSqt < 0)
                            return null;
                        posx = Math.Sqrt(inSqt);
                        intersx = new Point2d(posx, lnn.A.Y);
                        d = lnn.A.X - posx;
                    }
                    else
                    {
                        var inSqt = r * r - lnn.B.Y * lnn.B.Y;
                        if (inSqt < 0)
                            return null;
                        posx = Math.Sqrt(inSqt);
                        intersx = new Point2d(posx, lnn.B.Y);
                        d = lnn.B.X - posx;
                    }
                }
                else
                {
                    var yh = lnn.V.X * interspar + lnn.A.X;
                    d = yh - posx;                    
                }
            }

            // Slight negative distances from rounding give a zero-length result; larger ones mean
            // overlap and give null.
            if(d < -1e-11)
                return null;
            // 2a. compute the relevant width in which the line will be
            else if (d < 0)
                return new Line2d(center.X + intersx.X, center.Y + intersx.Y, center.X + intersx.X, center.Y + intersx.Y);

            return new Line2d(center.X + intersx.X, center.Y + intersx.Y, center.X + intersx.X + d, center.Y + intersx.Y);
        }

        /// <summary>
        /// Computes the horizontal distance between two lines
        /// </summary>
        /// <returns>Return a segment with x of value 0 and the height of overlap with width as the horizontal distance, or null if no overlap</returns>
        public static Line2d? SegmentDistanceToLine(Line2d lnA, Line2d lnB)
        {
            if (lnA.A.Y > lnA.B.Y)
                lnA = lnA.Reverse();
            if (lnB.A.Y > lnB.B.Y)
                lnB = lnB.Reverse();

            // Segments with no shared Y range cannot meet when moving along X.
            if (lnB.B.Y < lnA.A.Y || lnB.A.Y > lnA.B.Y)
                return null;

            // Find the horizontal distance between the points at which the line test segment B touches
            double dcap, dcapb;
            Point2d pcap;
            Point2d pcapb;
            if (lnA.A.Y > lnB.A.Y)
            {
                dcap = SegmentIntersectHorizontal(lnB, lnA.A.Y) - lnA.A.X;
                pcap = lnA.A;
            }
            else
            {
                double posX = SegmentIntersectHorizontal(lnA, lnB.A.Y);
                dcap = lnB.A.X - posX;
                pcap = new Point2d(posX, lnB.A.Y);
            }

            if (lnA.B.Y < lnB.B.Y)
            {
                dcapb = SegmentIntersectHorizontal(lnB, lnA.B.Y) - lnA.B.X;
                pcapb = lnA.B;
            }
            else
            {
                double posX = SegmentIntersectHorizontal(lnA, lnB.B.Y);
                dcapb = lnB.B.X - posX;
                pcapb = new Point2d(posX, lnB.B.Y);
            }

            // find the smallest horizontal distance, that will form the non-erroneous distance between the perimeters
            Line2d seg;
            // The end with the smaller horizontal gap is where contact happens first.
            if (dcap > dcapb)
            {
                seg = new Line2d(pcapb, new Point2d(pcapb.X + dcapb, pcapb.Y));
            }
            else
            {
                seg = new Line2d(pcap, new Point2d(pcap.X + dcap, pcap.Y));
            }
            // if this value of the difference in x is not basically 0, then there is an erroneous intersection
            if (seg.A.X - seg.B.X > 1e-5)
                return null;
            else if (seg.A.X - seg.B.X > 0)
                return new Line2d(seg.B, seg.B);

            return seg;
        }

        public static double SegmentIntersectHorizontal(Line2d ln, double y)
        {
            // A horizontal segment has no single X for a given Y, so its start X is used.
            if (ln.V.Y == 0)
                return ln.A.X;

            var tVal = (y - ln.A.Y) / ln.V.Y;

            return ln.V.X * tVal + ln.A.X;
        }

        /// <summary>
        /// Computes the length of the longest vector of minimum spacing, moving line A to the left, that will not interset line B
        /// </summary>
        public static double SegmentMoveDistance(Line2d lnA, Line2d lnB, double spacing)
        {
            // A may move in X until either end's spacing circle or its spacing-offset edge touches
            // B; the smallest of those gaps wins.
            List<double> spanLengths = new List<double>();
            var lnCapA = SegmentDistanceToCircle(lnB, lnA.A, spacing);
            var lnCapB = SegmentDistanceToCircle(lnB, lnA.B, spacing);

            AddLineLength(spanLengths, lnCapA);
            AddLineLength(spanLengths, lnCapB);

            var lnA2 = OffsetLine(lnA, spacing);
            var lnSideSpan = SegmentDistanceToLine(lnA2, lnB);

            AddLineLength(spanLengths, lnSideSpan);

            // No candidate gives MaxValue, which NestPerimeters reports as overlap.
            double min = Double.MaxValue;
            foreach (var ln in spanLengths)
            {
                var val = (double)ln;
                if (val < min)
                    min = val;
            }

            return min;
        }

        private static void AddLineLength(List<double> lengths, Line2d? ln)
        {
            if (ln == null)
                return;

            // A reversed span means the pieces already touch, counted as zero distance.
            if (ln.Value.A.X > ln.Value.B.X)
                lengths.Add(0);
            else
                lengths.Add(ln.Value.Abs());
        }

        public static Line2d OffsetLine(Line2d ln, double spacing)
        {
            // create unit vector
            var uv = ln.V.Unit();
            // rotate counter-clockwise
            var normv = new Point2d(-uv.Y, uv.X) * spacing;
            // keep the normal pointing in the positive x direction
            if (normv.X < 0)
                normv = -normv;
            // offset the line
            return ln + normv;
        }
    }
}
