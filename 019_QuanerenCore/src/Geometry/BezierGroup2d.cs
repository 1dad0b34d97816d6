/*
 * Holds a chain of cubic Bezier2d segments in which each segment starts where the previous one
 * ends. The chain is also seen as a flat control point list of 3n+1 points: the start, then two
 * handles and an end point for each segment. Groups are built from such point lists or from
 * segments. They can be fitted to polylines or other curve groups by halving depth-first and then
 * joining the pieces with smoothed junctions. A global parameter t in [0,1] maps to a segment
 * index plus a local t, which SplitCore uses to cut the chain. Edits through SetControlPoint
 * rebuild the affected segments in place and invalidate cached geometry, while Transform, Reverse,
 * Expand, the extension methods and Split return new groups.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;

namespace Quaneren.Core.Geometry
{
    /// <summary>
    /// SerializableControlPoints is the only member marked as a data member here, so serialized
    /// data is the flat control point list and the segments are rebuilt from it on load.
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    [DataContract(Name = "BezierGroup", Namespace = "http://quaneren.com/xml/geometry")]
    public class BezierGroup2d : CurveGroup2d
    {
        /// <summary>
        /// Chooses which junctions Join smooths. The choice changes nothing for an open chain.
        /// </summary>
        public enum TangentStyle
        {
            /// <summary>
            /// Only the junctions between consecutive segments.
            /// </summary>
            Internals,
            /// <summary>
            /// The internal junctions, plus the seam at the first point when the last point lies
            /// within the join tolerance of it.
            /// </summary>
            All
        }

        /// <summary>
        /// Starts with an empty segment list, which the point-list constructor then fills through
        /// SetFromPoints.
        /// </summary>
        protected BezierGroup2d()
            : base()
        {
            _curves = new List<Curve2d>();
        }

        /// <summary>
        /// The points must number 4, 7, 10 and so on, or SetFromPoints throws.
        /// </summary>
        public BezierGroup2d(IEnumerable<Point2d> pts) : this()
        {
            SetFromPoints(pts);
        }

        /// <summary>
        /// Wraps one segment as a group of one.
        /// </summary>
        public BezierGroup2d(Bezier2d bez)
        {
            _curves.Add(bez);
        }

        public BezierGroup2d(BezierGroup2d bez)
            : base(bez)
        { }

        /// <summary>
        /// The segments go to the base class as given; nothing here checks that each one starts at
        /// the previous one's end.
        /// </summary>
        public BezierGroup2d(IEnumerable<Bezier2d> curves)
            : base(curves)
        {}

        /// <summary>
        /// Lets callers list segments directly; forwards the array as a sequence.
        /// </summary>
        public BezierGroup2d(params Bezier2d[] curves)
            : this(curves.AsEnumerable())
        {}

        /// <summary>
        /// The line becomes one Bezier segment through the Bezier2d line constructor.
        /// </summary>
        public BezierGroup2d(Line2d line)
            : this(new Bezier2d(line))
        { }

        /// <summary>
        /// Lets Transform hand over cached bounds and centroid instead of having them recomputed.
        /// </summary>
        protected BezierGroup2d(IEnumerable<Curve2d> curves, double arcLength, RectangularBounds bounds, bool hasValidCentroid, Point2d centroid)
            : base(curves, arcLength, bounds, hasValidCentroid, centroid)
        {}

        /// <summary>
        /// Concatenates the segments of every group in order. Every segment must be a Bezier2d, or
        /// the cast throws.
        /// </summary>
        public BezierGroup2d(IEnumerable<BezierGroup2d> curves) : this(curves.SelectMany(x => x.Curves.Cast<Bezier2d>())) { }

        /// <summary>
        /// Every supplied curve must be a Bezier2d; Cast is lazy, so a wrong type throws
        /// InvalidCastException while the new group reads the sequence.
        /// </summary>
        public override CurveGroup2d WithCurves(IEnumerable<Curve2d> curves)
        {
            return new BezierGroup2d(curves.Cast<Bezier2d>());
        }

        /// <summary>
        /// Uses a depth limit of 6, so at most 2^6 = 64 pieces are fitted before they are joined.
        /// </summary>
        public static BezierGroup2d Fit(Poly2d poly, Bezier2d.BezierFitStyle fitStyle, PositiveDouble curveDeviation)
        {
            return Fit(poly, fitStyle, curveDeviation, 6);
        }

        /// <summary>
        /// Same default depth limit of 6 for fitting a curve group.
        /// </summary>
        public static BezierGroup2d Fit(CurveGroup2d curve, Bezier2d.BezierFitStyle fitStyle, PositiveDouble curveDeviation)
        {
            return Fit(curve, fitStyle, curveDeviation, 6);
        }

        /// <summary>
        /// Works depth-first with an explicit stack of (polyline, depth) pairs. A piece is accepted
        /// when its single-Bezier fit is within the deviation or its depth has reached the limit;
        /// otherwise it is halved. Example: a fit that fails at depths 0 and 1 yields four depth-2
        /// pieces, accepted in start-to-end order.
        /// </summary>
        private static BezierGroup2d Fit(Poly2d poly, Bezier2d.BezierFitStyle fitStyle, PositiveDouble curveDeviation, int maxRecursionDepth)
        {
            var resultBeziers = new List<Bezier2d>();
            var stack = new Stack<Tuple<Poly2d, int>>();
            stack.Push(new Tuple<Poly2d, int>(poly, 0));
            while (stack.Any())
            {
                var pair = stack.Pop();
                var fitResult = Bezier2d.Fit(pair.Item1, fitStyle, curveDeviation);
                if (fitResult.MaxDeviation <= (double)curveDeviation || pair.Item2 >= maxRecursionDepth)
                {
                    resultBeziers.Add(fitResult.Curve);
                }
                else
                {
                    // I think splitting should really be done in a way that returns the
                    //  same number of points with multiple points, and use Bezier2d.GroupPoints
                    //  in order to evaluate/fit, instead of these half-points that can't be 
                    //  fit-ted. If this is to be done, would need to handle ranges less than 4
                    //  during the actual poly fitting...I think.
                    var splitPolys = pair.Item1.Split(.5).ToList();
                    // Each half must keep at least four points to be fitted. If either half is
                    // smaller, the over-deviation fit of the whole piece is kept instead.
                    if (splitPolys.All(p => p.Count >= 4))
                    {
                        // Pushing the halves in reverse makes the first half pop next, so
                        // resultBeziers stays ordered from start to end.
                        foreach (var poly2d in splitPolys.AsEnumerable().Reverse())
                        {
                            stack.Push(new Tuple<Poly2d, int>(poly2d, pair.Item2 + 1));
                        }
                    }
                    else
                    {
                        resultBeziers.Add(fitResult.Curve);
                    }
                }
            }
            // Smooths each junction between fitted pieces; the deviation also serves as the join
            // tolerance.
            return Join(resultBeziers, TangentStyle.Internals, curveDeviation);
        }

        /// <summary>
        /// Same depth-first fit for curve groups. There is no minimum-size check here: a piece is
        /// split until it fits or reaches the depth limit, and each half from Split must be a
        /// CurveGroup2d.
        /// </summary>
        private static BezierGroup2d Fit(CurveGroup2d curve, Bezier2d.BezierFitStyle fitStyle, PositiveDouble tolerance, int maxRecursionDepth)
        {
            var resultBeziers = new List<Bezier2d>();
            var stack = new Stack<Tuple<CurveGroup2d, int>>();
            stack.Push(new Tuple<CurveGroup2d, int>(curve, 0));
            while (stack.Any())
            {
                var pair = stack.Pop();
                var fitResult = Bezier2d.Fit(pair.Item1, fitStyle, tolerance);
                if (fitResult.MaxDeviation <= (double)tolerance || pair.Item2 >= maxRecursionDepth)
                {
                    resultBeziers.Add(fitResult.Curve);
                }
                else
                {
                    foreach (var curve2d in pair.Item1.Split(.5).Cast<CurveGroup2d>().Reverse())
                    {
                        stack.Push(new Tuple<CurveGroup2d, int>(curve2d, pair.Item2 + 1));
                    }
                }
            }
            return Join(resultBeziers, TangentStyle.Internals, tolerance);
        }
        /// <summary>
        /// Concatenates the segments' control points, adding each later segment without its first
        /// point because that point repeats the previous end. Junctions then sit at indices 3, 6, 9
        /// and so on. Example: two segments give 7 points, and the loop smooths only index 3, since
        /// i = 6 fails i &lt; 6. The result goes through the point-list constructor, so its count
        /// must be 3n+1.
        /// </summary>
        public static BezierGroup2d Join(IEnumerable<Bezier2d> beziers, TangentStyle tangentStyle, PositiveDouble joinTolerance)
        {
            var points = new List<Point2d>();
            bool isFirst = true;
            foreach (var currentBezier in beziers)
            {
                if (isFirst)
                {
                    isFirst = false;
                    points.AddRange(currentBezier.ControlPoints);
                }
                else
                {
                    // Only add the current bezier's (odd) control points as it's first control
                    //  point should be the same as the last curve's last control point!
                    points.AddRange(currentBezier.ControlPoints.Skip(1));
                }
            }

            // Make sure there is a tangent at curve ends too
            if (tangentStyle == TangentStyle.All)
            {
                // The closing seam is smoothed around point 0, using the last handle (Count - 2)
                // and the first handle (1). The last point itself is not moved.
                if (points[0].IsWithinCircle(points.Last(), (double)joinTolerance))
                {
                    MakeTangentControlPoints(points, 0, points.Count - 2, 1);
                }
            }

            // Make points tangent at all internal junctions
            for (int i = 3; i < points.Count - 1; i += 3)
            {
                MakeTangentControlPoints(points, i, i - 1, i + 1);
            }
            // The adjusted list goes through SetFromPoints, which rebuilds the segments.
            return new BezierGroup2d(points);
        }

        /// <summary>
        /// Same as the Bezier2d overload, but it takes whole groups and links their flat control
        /// point lists in the same way.
        /// </summary>
        public static BezierGroup2d Join(IEnumerable<BezierGroup2d> beziers, TangentStyle tangentStyle, PositiveDouble joinTolerance)
        {
            var points = new List<Point2d>();
            bool isFirst = true;
            foreach (var currentBezier in beziers)
            {
                if (isFirst)
                {
                    isFirst = false;
                    points.AddRange(currentBezier.ControlPoints);
                }
                else
                {
                    // Only add the current bezier's (odd) control points as it's first control
                    //  point should be the same as the last curve's last control point!
                    points.AddRange(currentBezier.ControlPoints.Skip(1));
                }
            }

            // Make sure there is a tangent at curve ends too
            if (tangentStyle == TangentStyle.All)
            {
                // Closing seam check, as in the other overload.
                if (points[0].IsWithinCircle(points.Last(), (double)joinTolerance))
                {
                    MakeTangentControlPoints(points, 0, points.Count - 2, 1);
                }
            }

            // Make points tangent at all internal junctions
            for (int i = 3; i < points.Count - 1; i += 3)
            {
                MakeTangentControlPoints(points, i, i - 1, i + 1);
            }
            return new BezierGroup2d(points);
        }

        /// <summary>
        /// Both handles are shifted by the same offset, center minus the vector from Perpendicular.
        /// The vector from the new previous handle to the new next handle therefore equals the old
        /// one; only the position of the handle pair changes.
        /// </summary>
        private static void GetTangentControlPoints(Point2d center, Point2d previous, Point2d next,
            out Point2d newPrevious, out Point2d newNext)
        {
            var direction = center.Perpendicular(previous, next);

            newPrevious = previous - direction;
            newNext = next - direction;

            newPrevious = newPrevious + center;
            newNext = newNext + center;
        }


        /// <summary>
        /// Writes the adjusted handles back into the list in place. The first output goes to index1
        /// and the second to index2.
        /// </summary>
        private static void MakeTangentControlPoints(IList<Point2d> points, int centerIndex, int index1, int index2)
        {
            Point2d tmpPoint1, tmpPoint2;
            GetTangentControlPoints(points[centerIndex], points[index1], points[index2],
                out tmpPoint1, out tmpPoint2);
            points[index1] = tmpPoint1;
            points[index2] = tmpPoint2;
        }

        /// <summary>
        /// Gets the tangent vector at the spline curve at the given 
        /// index (first curve is known as 0th)
        /// </summary>
        public override Point2d TangentAtCurveIndex(int index)
        {
            // The valid range is 0 to Count inclusive. Count itself asks for the tangent at the
            // end of the last segment.
            if (index < 0 || index > _curves.Count)
            {
                throw new ArgumentException(string.Format("Curve index ({0}) out of bounds.", index), "index");
            }
            // Example: with 3 segments, index 3 returns the end tangent of segment 2, and index 2
            // returns the start tangent of segment 2.
            if (index == _curves.Count)
            {
                return _curves.Last().TangentAtEnd();
            }
            return _curves[index].TangentAtStart();
        }

        public override Curve2d Reverse()
        {
            // Reversed segments are built by the base helper; each must be a Bezier2d for the
            // cast.
            return new BezierGroup2d(BuildReversedCurves(_curves).Cast<Bezier2d>());
        }

        /// <summary>
        /// Determines if this bezier group can be represented as a line within
        /// a supplied tolerance, if it is within the 'maximum deviation'
        /// </summary>
        /// <param name="maxDeviation"></param>
        /// <returns></returns>
        public override bool IsLine(double maxDeviation)
        {
            // TM that puts bezier in its own coordinate system...
            var tm = new Transform2d();
            // rotate and move to be a - origin
            tm.Translate(-Start);
            // After translating Start to the origin and rotating by minus the chord angle, the
            // chord from Start to End lies along the positive X axis. Each Y value is then a
            // signed distance from the chord line.
            tm.Rotate(-(End - Start).Angle);

            // bez now in its own 'line' coordinate system
            var bez = (BezierGroup2d)Transform(tm).Result;

            // The group counts as a line when its bounds stay within ±maxDeviation in Y. Example:
            // maxDeviation 0.1 and Y bounds from -0.05 to 0.08 give true; a Max.Y of 0.12 gives
            // false.
            var bounds = bez.GetBounds();
            return (bounds.Max.Y <= maxDeviation && System.Math.Abs(bounds.Min.Y) <= maxDeviation);
        }

        /// <summary>
        /// Reports only the ends: 0 when Start is within the tolerance of the line, and 1 when End
        /// is. Both, one or neither can be returned.
        /// </summary>
        protected override double[] IntersectLineFallback(Line2d ln, Interval<double> I, double tolerance)
        {
            var ts = new List<double>();
            if (ln.DistanceTo(Start) < tolerance)
            {
                ts.Add(0);
            }

            if (ln.DistanceTo(End) < tolerance)
            {
                ts.Add(1);
            }
            return ts.ToArray();
        }

        public override TransformResult Transform(ITransform2d tm)
        {
            // Each segment is transformed by the base helper. A cached bounds value is transformed
            // when present and stays null otherwise. The arc length is passed as -1 rather than
            // carried over, and the centroid cache and its validity flag are carried through the
            // transform. The result always reports success.
            var curves = BuildTransformedCurves(_curves, tm).ToList();

            return new TransformResult(
                true,
                new BezierGroup2d(
                    curves, -1,
                    _boundsCache?.Transform(tm),
                    _hasValidCentroid,
                    tm.Transform(_centroidCache)));
        }

        /// <summary>
        /// Gets all points that define the beziers curve - 1 point for the
        /// starting point then 3 for each curve found thereafter.
        /// </summary>
        /// <returns>List of all points</returns>
        public override IEnumerable<Point2d> ControlPoints
        {
            get
            {
                // The base helper flattens the segments into the 3n+1 point list, using each
                // Bezier's own control points.
                return GetControlPoints<Bezier2d>(_curves, bez => bez.ControlPoints);
            }
        }

        /// <summary>
        /// Used for the data-contractor serialization that should not automatically 
        /// call the setter when de-serializing.
        /// </summary>
        [DataMember(Name = "ControlPoints")]
        public IEnumerable<Point2d> SerializableControlPoints
        {
            get
            {
                // Returns a read-only snapshot, so the serialized value does not track later
                // edits.
                return GetControlPoints<Bezier2d>(_curves, bez => bez.ControlPoints).ToList().AsReadOnly();
            }
            private set
            {
                // The data contract serializer creates objects without running constructors, so
                // the segment list may still be null here.
                if (_curves == null)
                {
                    _curves = new List<Curve2d>();
                }
                SetFromPoints(value);
            }
        }

        /// <summary>
        /// Set all points that will define the bezier group. The first point is the
        /// starting point and a bezier will be created for each 3 points thereafter.
        /// </summary>
        /// <param name="pts">Points that define the bezier group, in order</param>
        public void SetFromPoints(IEnumerable<Point2d> pts)
        {
            // Reuses the array when one is passed, so a lazy sequence is enumerated only once.
            var ptsArr = pts as Point2d[] ?? pts.ToArray();
            // A single cubic needs four points.
            if (ptsArr.Length < 4)
            {
                // not enough to make a bezier
                Debugger.Break();
                throw new ArgumentException("Not enough points to make a bezier!");
            }

            // The count must be 4 + 3k. Example: 7 points pass, while 6 or 8 points throw.
            if ((ptsArr.Length - 4) % 3 != 0)
            {
                // not enough to make a bezier
                Debugger.Break();
                throw new ArgumentException("Incorrect point count for bezier group: " + ptsArr.Length);
            }

            // Existing segments are replaced only after both count checks pass, so a rejected call
            // leaves the group unchanged.
            _curves.Clear();
            Point2d start = ptsArr[0];
            // i takes the values 1, 4, 7 and so on. Each segment takes the running start plus the
            // next three points, and its end becomes the next start. Example: 7 points give
            // (p0,p1,p2,p3) and (p3,p4,p5,p6).
            for (int i = 1; i + 2 < ptsArr.Length; i += 3)
            {
                _curves.Add(new Bezier2d(start, ptsArr[i], ptsArr[i + 1], ptsArr[i + 2]));
                start = ptsArr[i + 2];
            }

            // Full invalidation, since every segment may have changed.
            InvalidateControlPoints(GeometryInvalidateCause.Full);
        }

        /// <summary>
        /// Returns a list containing copies of the subdivided bezier, where
        ///  each curve's segment satisfies the given stopping condition.
        /// </summary>
        /// <param name="stoppingCondition">
        /// Condition costing a BezierGroup of which control points can be
        ///  derived.
        /// </param>
        /// <returns></returns>
        public IEnumerable<BezierGroup2d> Subdivide(Func<BezierGroup2d, bool> stoppingCondition)
        {
            // Depth-first halving with an explicit stack. The second half is pushed before the
            // first so the first pops next and results stay ordered from start to end. The
            // condition must eventually accept the pieces; there is no depth limit here. The whole
            // group counts as one piece, so Split(0.5) halves it by the global t.
            var segments = new Stack<BezierGroup2d>();
            segments.Push(this);
            var result = new List<BezierGroup2d>();
            while (segments.Any())
            {
                var segment = segments.Pop();
                if (stoppingCondition(segment))
                {
                    result.Add(segment);
                }
                else
                {
                    var splitSegments = segment.Split(0.5);
                    var split1 = (BezierGroup2d)splitSegments[0];
                    var split2 = (BezierGroup2d)splitSegments[1];
                    segments.Push(split2);
                    segments.Push(split1);
                }
            }
            return result.AsReadOnly();
        }
        public virtual BezierGroup2d Expand(
            double distance,
            bool trimSelfIntersections = true)
        {
            // Flattens the group first; the offset is computed on the polyline.
            var asPoly = GetPoly(Bezier2d.OffsetDeviation);
            // A two-point polyline means the group is straight, so the line's own offset is used.
            if (asPoly.Count == 2)
            {
                var ln = new Line2d(asPoly[0], asPoly[1]);
                return new BezierGroup2d(ln.Expand(distance, false, false));
            }

            // We're going to fit a polygon to the ends of this bezier with
            //  the same exterior normals as this curve.
            //
            var e = asPoly.Expand(distance);


            // One of our beziers' control polygons will be colinear, so we 
            //  add a manual point to each end to anchor the edge. If it is
            //  colinear, then we don't add it.
            var startPnt =
                Start +
                (TangentAtStart().Rotate(-Math.PI / 2) * distance);
            // The same quarter-turn offset at End, built from the end tangent.
            var endPnt =
                End +
                (TangentAtEnd().Rotate(-Math.PI / 2) * distance);

            // If the exact offset start lies farther from e[1] than the polyline's current first
            // point, it is prepended to extend the edge. If it lies nearer, it replaces the first
            // point, and when it is within .01 of e[1] that neighbour is removed to avoid a
            // near-duplicate. Equal distances leave the polyline unchanged.
            var d1 = startPnt.DistanceTo(e[1]);
            var d2 = e.Start.DistanceTo(e[1]);
            if (d1 > d2)
            {
                e.Insert(0, startPnt);
            }
            else if (d1 < d2)
            {
                if (d1 <= .01 && e.Count > 2)
                {
                    e.RemoveAt(1);
                }
                e[0] = startPnt;
            }


            // Mirror of the start handling, using the second-to-last point.
            var d3 = endPnt.DistanceTo(e[e.Count - 2]);
            var d4 = e.End.DistanceTo(e[e.Count - 2]);
            if (d3 > d4)
            {
                e.Add(endPnt);
            }
            else if (d3 < d4)
            {
                if (d3 <= .01 && e.Count > 2)
                {
                    e.RemoveAt(e.Count - 2);
                }
                e[e.Count - 1] = endPnt;
            }

            // Drops a first edge shorter than Bezier2d.MinimumLength, keeping at least two points.
            if (e[0].DistanceTo(e[1]) <= (double)Bezier2d.MinimumLength && e.Count > 2)
            {
                e.RemoveAt(1);
            }

            // Drops a last edge shorter than Bezier2d.MinimumLength, keeping at least two points.
            if (e[e.Count - 2].DistanceTo(e[e.Count - 1]) <= (double)Bezier2d.MinimumLength && e.Count > 2)
            {
                e.RemoveAt(e.Count - 2);
            }

            if (trimSelfIntersections)
            {
                // Fractions along the offset polyline where it crosses itself.
                var offsetIntersections = e.GetSelfIntersectionFractions();

                if (offsetIntersections.Any())
                {
                    // Results of intersection are ordered by T-value descending, we want
                    //  to keep the beginning of the curve.
                    var cuts = e.Split(offsetIntersections.ToArray()).Where(p => p.Count > 2).SkipN(1);
                    // For now, we ignore cuts that end up with polys with length <= two.
                    //  Because of the originating poly step of Exterior(...), something to keep
                    //  in mind, in terms of this failing with user input stuff. Maybe
                    //  we shouldn't just default to the ghetto line, or not pick such a 
                    //  and large tolerance. Not sure. See FB 4290 for the returning
                    //  value. We could also pick an arbitrary number of points for each
                    //  of the pieces to bump them up to that.
                    var viablePolys =
                        cuts.Select(validPoly => Bezier2d.MinimumViablePoly(validPoly))
                            .Select(minimumViablePoly => minimumViablePoly)
                            .ToList();

                    // Stitches the kept pieces: the first piece whole, then each later piece
                    // without its first point, so each cut point appears once.
                    if (viablePolys.Any())
                    {
                        //Compensate for each place where cut subsections are no longer contiguous
                        var polyBuilder = new Poly2d(viablePolys.First());
                        foreach (var viablePoly in viablePolys.Skip(1))
                        {
                            polyBuilder.Append(viablePoly.Skip(1));
                        }
                        e = polyBuilder;
                    }
                }
            }

            // Builds an open spline from the offset polyline and wraps it as a bezier group.
            var res = new BezierGroup2d(
                new Spline2d(Bezier2d.MinimumViablePoly(e), false));
            // Re-aims the end handles to match the source curve's tangents. The end angle gets π
            // added because the end handle points back from End along the curve.
            res.SetStartAngle(TangentAtStart().Angle);
            res.SetEndAngle(TangentAtEnd().Angle + Math.PI);
            return res;
        }

        /// <summary>
        /// Number of segments; the global parameter is spread evenly over them.
        /// </summary>
        protected int BezSegCount => _curves.Count;

        /// <summary>
        /// Example: with 4 segments, segment 2 at local 0.5 gives (0.5 + 2) / 4 = 0.625.
        /// </summary>
        protected override double FromLocalT(LocalT pair) => (pair.T + pair.Segment) / BezSegCount;

        /// <summary>
        /// Maps a global t to a segment and a local t, clamping outside [0,1]. Example: 4 segments
        /// and t = 0.625 give qt = 2.5, so segment 2 at local 0.5. A t of 1 or more maps to the
        /// last segment at local 1, not to a segment past the end.
        /// </summary>
        protected override LocalT LocalTval(double t)
        {
            if (t >= 1)
            {
                return new LocalT(BezSegCount - 1, 1);
            }

            if (t <= 0)
            {
                return new LocalT(0, 0);
            }

            var qt = t * BezSegCount;
            var segfl = Math.Floor(qt);
            var seg = (int)segfl;
            qt -= (seg);

            return new LocalT(seg, qt);
        }

        public override Curve2d Clone()
        {
            // Clones each segment, so the copy shares no segment objects with this group.
            return new BezierGroup2d(Curves.Select(curve => (Bezier2d)curve.Clone()));
        }

        /// <summary>
        /// With withConstraint false this is a plain point edit. With true, moving a point also
        /// moves the neighbouring handles to keep the shape around junctions.
        /// </summary>
        public void SetControlPoint(int i, Point2d pt, bool withConstraint)
        {
            if (!withConstraint)
            {
                SetControlPoint(i, pt);
                return;
            }
            else
            {
                // For i = 0, C# gives (-1) % 3 = -1, so localIndex is 0 and idx is 0; this selects
                // case 0. For i = 1, 2, 3 localIndex is 1, 2, 3 in segment 0, and i = 4 is slot 1
                // of segment 1.
                int idx = i > 0 ? (i - 1) / 3 : 0;
                int localIndex = (i - 1) % 3 + 1;

                switch (localIndex)
                {
                    // Moving the start point carries the first handle by the same delta, so the
                    // handle keeps its offset from the start.
                    case 0:
                        var f = (Bezier2d)_curves[0];
                        var startPoint = f.GetControlPoint(0);
                        var delta = pt - startPoint;
                        var newPoint = f.GetControlPoint(1) + delta;
                        _curves[0] = new Bezier2d(pt, newPoint, f.EndHandle, f.End);
                        break;
                    // Moving a junction shifts its incoming handle (slot 2) and, when a next
                    // segment exists, that segment's outgoing handle by the same delta. Both
                    // handles keep their offsets from the junction. Example: moving the junction
                    // by (1,0) moves both handles by (1,0).
                    case 3:
                        var g = (Bezier2d)_curves[idx];
                        var curPt = g.GetControlPoint(localIndex);
                        var d = pt - curPt;
                        var np = g.GetControlPoint(2) + d;
                        _curves[idx] = new Bezier2d(g.Start, g.StartHandle, np, pt);

                        if (idx + 1 < _curves.Count)
                        {
                            var next = (Bezier2d)_curves[idx + 1];
                            var np1 = next.GetControlPoint(1) + d;
                            _curves[idx + 1] = new Bezier2d(pt, np1, next.EndHandle, next.End);
                        }
                        break;
                    // Sets an outgoing handle. When a previous segment exists, its incoming handle
                    // is rebuilt from the direction b - dest and its old distance from the
                    // junction b, then offset from b. The update is skipped when the new handle is
                    // within .01 of the junction, where that direction is too short to use.
                    case 1:
                        {
                            var h = (Bezier2d)_curves[idx];
                            var dest = pt;
                            _curves[idx] = new Bezier2d(h.Start, dest, h.EndHandle, h.End);
                            if (idx - 1 >= 0)
                            {
                                var prev = (Bezier2d)_curves[idx - 1];
                                var a = prev.GetControlPoint(2);
                                var b = h.GetControlPoint(0);
                                var dist = b.DistanceTo(a);
                                var opDelta = b - dest;
                                if (opDelta.Abs() > .01)
                                {
                                    var dest2 = opDelta.PointAtDistance(dist) + b;
                                    _curves[idx - 1] = new Bezier2d(prev.Start, prev.StartHandle, dest2, prev.End);
                                }
                            }
                        }
                        break;
                    // Sets an incoming handle. The next segment's outgoing handle is rebuilt the
                    // same way, around the segment's end point.
                    case 2:
                        {
                            var k1 = (Bezier2d)_curves[idx];
                            var d1 = pt;
                            _curves[idx] = new Bezier2d(k1.Start, k1.StartHandle, d1, k1.End);
                            if (idx + 1 < _curves.Count)
                            {
                                var n = (Bezier2d)_curves[idx + 1];
                                var a = n.GetControlPoint(1);
                                var b = k1.GetControlPoint(3);
                                var dist = b.DistanceTo(a);
                                var opDelta = b - d1;
                                if (opDelta.Abs() > .01)
                                {
                                    var dest2 = opDelta.PointAtDistance(dist) + b;
                                    _curves[idx + 1] = new Bezier2d(n.Start, dest2, n.EndHandle, n.End);
                                }
                            }
                        }
                        break;
                }


            }
            // Marked as transformed rather than fully invalidated.
            InvalidateControlPoints(GeometryInvalidateCause.Transformed);
        }

        /// <summary>
        /// Plain edit of one flat control point, with no handle adjustment.
        /// </summary>
        public override void SetControlPoint(int i, Point2d pt)
        {
            if (i == 0)
            {
                var curve = (Bezier2d)_curves[0];
                _curves[0] = new Bezier2d(pt, curve.StartHandle, curve.EndHandle, curve.End);
            }
            else
            {
                int idx = (i - 1) / 3;
                int localIndex = (i - 1) % 3 + 1;

                var bez = (Bezier2d)_curves[idx];
                switch (localIndex)
                {
                    case 1:
                        _curves[idx] = new Bezier2d(bez.Start, pt, bez.EndHandle, bez.End);
                        break;
                    case 2:
                        _curves[idx] = new Bezier2d(bez.Start, bez.StartHandle, pt, bez.End);
                        break;
                    // A moved junction is also written as the next segment's start, so the chain
                    // stays connected.
                    case 3:
                        _curves[idx] = new Bezier2d(bez.Start, bez.StartHandle, bez.EndHandle, pt);
                        if (idx + 1 < _curves.Count)
                        {
                            var nextBez = (Bezier2d)_curves[idx + 1];
                            _curves[idx + 1] = new Bezier2d(pt, nextBez.StartHandle, nextBez.EndHandle, nextBez.End);
                        }
                        break;
                }

                // localIndex is never 0 when i is not 0, so this branch does not run; the
                // junction (slot 3) case above updates the next segment's start.
                if (localIndex == 0 && idx > 0)
                {
                    _curves[idx - 1] = new Bezier2d(bez.Start, bez.StartHandle, bez.EndHandle, pt);
                }
            }
            InvalidateControlPoints(GeometryInvalidateCause.Transformed);
        }

        public override Point2d GetControlPoint(int i)
        {
            if (i == 0)
                return ((Bezier2d)_curves[i]).Start;

            // Example: i = 5 gives idx 1 and localIndex 2, the second handle of segment 1.
            int idx = (i - 1) / 3;
            int localIndex = (i - 1) % 3 + 1;

            return ((Bezier2d)_curves[idx]).GetControlPoint(localIndex);
        }

        public override int GetControlPointCount()
        {
            // One shared start plus three points per segment, e.g. 2 segments give 7.
            return _curves.Count * 3 + 1;
        }

        // Only to be used in closed loop expansion, to hold tangency between
        // the front and back splines.
        internal virtual void SetStartAngle(double angle)
        {
            // Keeps the first handle's length but turns it to the given angle around Start.
            var startHandle = GetControlPoint(1);
            var handleDist = Start.DistanceTo(startHandle);
            var newStartHandle = Start.PointAtDistanceAtAngle(handleDist, angle);
            SetControlPoint(1, newStartHandle);
        }

        internal virtual void SetEndAngle(double angle)
        {
            // The last handle sits just before End. Example: 7 control points give index 5.
            var endHandleIndex = ControlPoints.Count() - 2;
            var endHandle = GetControlPoint(endHandleIndex);
            var handleDist = End.DistanceTo(endHandle);
            var newEndHandle = End.PointAtDistanceAtAngle(handleDist, angle);
            SetControlPoint(endHandleIndex, newEndHandle);
        }

        /// <summary>
        /// Works on a copy of the control points and matches points by exact equality. A match on
        /// the first or last point removes that end segment by dropping three points. A match
        /// inside removes the junction with both its handles and merges the two neighbouring
        /// segments. An empty list is returned when too few points remain for the removal.
        /// </summary>
        public IReadOnlyList<Point2d> FilterCurvePoints(IEnumerable<Point2d> points)
        {
            var returnPoints = ControlPoints.ToList();

            foreach (var point in points)
            {

                for (int i = 0; i < returnPoints.Count; i++)
                {
                    if (returnPoints[i] == point)
                    {
                        if (returnPoints.Count < 3)
                        {
                            return (new List<Point2d>()).AsReadOnly();
                        }
                        // Dropping points 0 to 2 leaves the old point 3 as the new start, which
                        // removes the first segment.
                        if (i == 0)
                        {
                            returnPoints.RemoveRange(0, 3);
                        }
                        else if (i == returnPoints.Count - 1)
                        {
                            returnPoints.RemoveRange(returnPoints.Count - 3, 3);
                        }
                        else
                        {
                            // An interior removal needs three points on each side of i.
                            if (i < 3 || i + 3 >= returnPoints.Count)
                            {
                                return (new List<Point2d>()).AsReadOnly();
                            }
                            var leftDistance = point.DistanceTo(returnPoints[i - 1]);
                            var rightDistance = point.DistanceTo(returnPoints[i + 1]);

                            // Each outer handle is stretched away from its fixed end point by (L +
                            // R) / L or (L + R) / R, where L and R are the distances from the
                            // removed point to its handles. Example: L = 1 and R = 3 scale the
                            // left handle's offset by 4 and the right one's by 4/3.
                            if (leftDistance > 0)
                            {
                                var fixed1 = returnPoints[i - 3];
                                var stretch1 = returnPoints[i - 2] - fixed1;
                                stretch1 *= (leftDistance + rightDistance) / leftDistance;
                                returnPoints[i - 2] = fixed1 + stretch1;
                            }

                            if (rightDistance > 0)
                            {
                                var fixed2 = returnPoints[i + 3];
                                var stretch2 = returnPoints[i + 2] - fixed2;
                                stretch2 *= (leftDistance + rightDistance) / rightDistance;
                                returnPoints[i + 2] = fixed2 + stretch2;
                            }

                            // Removes the incoming handle, the junction and the outgoing handle in
                            // one step.
                            returnPoints.RemoveRange(i - 1, 3);

                        }
                    }
                }
            }
            return returnPoints.AsReadOnly();
        }

        public override Poly2d GetPoly(PositiveDouble tolerance)
        {
            // Halves the group until each piece passes IsLine at the tolerance. The polyline is
            // then Start plus the end of every segment of every piece.
            var segments = Subdivide(subBezier => subBezier.IsLine((double)tolerance));
            var res = new Poly2d
                          {
                              Start
                          };
            foreach (var c1 in segments.SelectMany(x => x.Curves))
            {
                res.Add(c1.End);
            }
            // A straight result with only two points gets its midpoint inserted. Example: (0,0)
            // and (4,0) become (0,0), (2,0), (4,0).
            if (res.Points.Count() == 2)
            {
                res = new Poly2d(res.Start, (res.Start + res.End) / 2, res.End);
            }

            return res;
        }

        public Spline2d AsSpline(PositiveDouble tolerance)
        {
            // Closed only if the ends meet within .005 and the start and end tangent angles agree
            // within .001.
            var closed = Start.IsWithinCircle(End, .005);
            if (closed)
            {
                var start = TangentAtStart();
                var end = TangentAtEnd();
                closed = start.Angle.IsSameAngleAs(end.Angle, .001);
            }

            var points = new List<Point2d>
            {
                Start
            };

            var curve2ds = new Stack<Curve2d>();

            // Fewer than three segments are first cut at thirds, so the walk starts from at least
            // three pieces.
            if (_curves.Count < 3)
            {
                var subCurves = Split(0.33, 0.67);
                curve2ds.Push(subCurves[2]);
                curve2ds.Push(subCurves[1]);
                curve2ds.Push(subCurves[0]);
            }
            else
            {
                // Segments are pushed from last to first so the first pops first.
                for (var i = _curves.Count - 1; i >= 0; i--)
                {
                    curve2ds.Push(_curves[i]);
                }
            }

            while (curve2ds.Any())
            {
                var curve2d = curve2ds.Pop();
                // Flat pieces add their end point; curved ones are halved with the first half on
                // top, which keeps the points in order.
                if (curve2d.IsLine((double)tolerance))
                {
                    points.Add(curve2d.End);
                }
                else
                {
                    var subCurves = curve2d.Split(.5);

                    // Push these in the right order
                    curve2ds.Push(subCurves[1]);
                    curve2ds.Push(subCurves[0]);
                }
            }

            var result = new Spline2d(points, closed);
            // With fewer than four points, the spline is resampled at t = 0, 0.33, 0.67 and 1 to
            // get four points.
            if (points.Count < 4)
            {
                // not enough to have free handles...should just be a line - spline
                points = new List<Point2d>
                {
                    result.AtT(0),
                    result.AtT(0.33),
                    result.AtT(0.67),
                    result.AtT(1.0)
                };
                result = new Spline2d(points, closed);
            }
            return result;
        }

        public override double GetArcLength()
        {
            return _curves.Sum(bezier => bezier.GetArcLength());
        }

        /// <summary>
        /// Lazy: each segment's length is computed as the sequence is read.
        /// </summary>
        public override IEnumerable<double> GetIndividualArcLengths()
        {
            foreach (var curve in _curves)
            {
                yield return curve.GetArcLength();
            }
        }

        public override Poly2d GetExternalPoly(PositiveDouble tolerance)
        {
            // Concatenates the segments' external polylines, dropping one leading point per
            // segment on the basis that it repeats the junction already in the list.
            var offsets = new List<Point2d> { Start };
            foreach (var curve in _curves)
            {
                const int prefix = 1;
                var offset = curve.GetExternalPoly(tolerance).Skip(prefix);
                offsets.AddRange(offset);
            }
            return new Poly2d(offsets);
        }

        /// <summary>
        /// Lazy depth-first halving of one curve that yields flat pieces in start-to-end order.
        /// do/while is used because the stack starts with the curve itself.
        /// </summary>
        private static IEnumerable<Curve2d> Subdivide(Curve2d curve, Func<Curve2d, bool> stopFunction)
        {
            var subcurves = new Stack<Curve2d>(new[] { curve });

            do
            {
                var curveToSubdivide = subcurves.Pop();
                if (stopFunction(curveToSubdivide))
                {
                    yield return curveToSubdivide;
                }
                else
                {
                    var subcurvesResult = curveToSubdivide.Split(.5);

                    // Must add these in a specific order!!
                    subcurves.Push(subcurvesResult[1]);
                    subcurves.Push(subcurvesResult[0]);
                }

            } while (subcurves.Any());
        }

        /// <summary>
        /// Walks the segments, accumulating flattened points. A nearly straight segment (IsLine at
        /// .01) first flushes the points gathered so far, as a Poly2d for 3 or more or a Line2d for
        /// 2, and is then emitted as its own Line2d. Curved segments add the end points of their
        /// flat pieces at maximumDeviation.
        /// </summary>
        public IEnumerable<object> GetSimpleGeometries(double maximumDeviation)
        {
            var points = new List<Point2d>();
            foreach (var curve in Curves)
            {
                if (points.Count == 0)
                {
                    points.Add(curve.Start);
                }

                if (curve.IsLine(
                    .01))
                {
                    if (points.Count > 2)
                    {
                        yield return new Poly2d(points);
                    }
                    else if (points.Count > 1)
                    {
                        yield return new Line2d(points[0], points[1]);
                    }
                    points.Clear();
                    yield return new Line2d(curve.Start, curve.End);
                }
                else
                {
                    points.AddRange(Subdivide(curve, c => c.IsLine(maximumDeviation)).Select(c => c.End));
                }
            }

            // Flushes whatever is left after the last segment. A single leftover point yields
            // nothing.
            if (points.Count > 2)
            {
                yield return new Poly2d(points);
            }
            else if (points.Count > 1)
            {
                yield return new Line2d(points[0], points[1]);
            }
        }

        protected override List<Curve2d> SplitCore(IEnumerable<double> tvals)
        {
            var result = new List<Curve2d>();
            // Cut positions are grouped by segment index, each group sorted by local t. Values of
            // 1 or more are skipped, and a duplicate local t makes SortedList.Add throw.
            var tvalChains = new SortedList<int, SortedList<double, double>>();
            foreach (var t in tvals)
            {
                if (t >= 1)
                {
                    continue;
                }

                var pair = LocalTval(t);

                SortedList<double, double> tvalSet;
                if (tvalChains.ContainsKey(pair.Segment))
                {
                    tvalSet = tvalChains[pair.Segment];
                }
                else
                {
                    tvalSet = new SortedList<double, double>();
                    tvalChains[pair.Segment] = tvalSet;
                }

                tvalSet.Add(pair.T, pair.T);
            }

            var currentCurve = new List<Bezier2d>();
            // currentCurve collects whole segments until a cut closes it into a group. Example: 2
            // segments and t = 0.25 give segment 0 at local 0.5. The first half closes a group,
            // and the second half starts a new run that segment 1 then joins.
            for (var i = 0; i < _curves.Count; i++)
            {
                if (tvalChains.ContainsKey(i))
                {
                    var chain = new List<double>(tvalChains[i].Keys);
                    var temp = _curves[i].Split(chain.ToArray());
                    // A cut at local 0 ends the run just before this segment.
                    if (Math.Abs(chain[0]) < 1E-6)
                    {
                        result.Add(new BezierGroup2d(currentCurve));
                        if (temp.Count == 1)
                        {
                            currentCurve = new List<Bezier2d> { (Bezier2d)_curves[i] };
                        }
                        else
                        {
                            result.Add(new BezierGroup2d((Bezier2d)temp.First()));
                        }
                    }
                    else
                    {
                        currentCurve.Add((Bezier2d)temp.First());
                        result.Add(new BezierGroup2d(currentCurve));
                    }

                    // Pieces strictly between two cuts of the same segment each become a group of
                    // one.
                    for (var j = 1; j < temp.Count - 1; j++)
                    {
                        result.Add(new BezierGroup2d((Bezier2d)temp[j]));
                    }

                    // A cut at local 1 makes the last piece a group of its own and starts an empty
                    // run. Otherwise the last piece starts the next run.
                    if (chain.Last() > .999999)
                    {
                        if (temp.Count > 1)
                        {
                            result.Add(new BezierGroup2d((Bezier2d)temp.Last()));
                        }
                        currentCurve = new List<Bezier2d>();
                    }
                    else if (temp.Count > 1)
                    {
                        currentCurve = new List<Bezier2d> { (Bezier2d)temp.Last() };
                    }
                }
                else
                {
                    currentCurve.Add((Bezier2d)_curves[i]);
                }
            }
            // The trailing run becomes the last group.
            result.Add(new BezierGroup2d(currentCurve));
            return result;
        }

        public BezierGroup2d WithClosestCurvePoint(Point2d desiredPoint)
        {
            // Splits at the closest parameter and joins the pieces back together. The shape is the
            // same, but it gains a junction at the closest point.
            var tVal = GetClosestTval(desiredPoint);
            return
                new BezierGroup2d(
                    Split(tVal)
                        .Select(curve => new { curve, asBezierGroup = (BezierGroup2d)curve })
                        .SelectMany(a => a.asBezierGroup.Curves, (a, bezier) => (Bezier2d)bezier));
        }

        public BezierGroup2d WithClosestCurvePoints(IEnumerable<Point2d> desiredPoints)
        {
            // All points are mapped to parameters first, and one split cuts at all of them.
            var pointList = desiredPoints as IList<Point2d> ?? desiredPoints.ToList();
            var tVals = new double[pointList.Count()];
            for (int i = 0; i < pointList.Count(); i++)
            {
                tVals[i] = GetClosestTval(pointList.ElementAt(i));
            }
            return
                new BezierGroup2d(
                    Split(tVals)
                        .Select(curve => new { curve, asBezierGroup = (BezierGroup2d)curve })
                        .SelectMany(a => a.asBezierGroup.Curves, (a, bezier) => (Bezier2d)bezier));
        }

        /// <summary>
        /// A positive length adds a straight segment before the start. Zero or a negative length
        /// trims its absolute value from the start instead, leaving at least 0.0195 of arc length.
        /// </summary>
        public override ContinuousGeometry WithHeelExtension(double extensionLength)
        {
            Bezier2d startExt;
            if (extensionLength > 0)
            {
                 startExt = GetStartExtension(extensionLength);
                return new BezierGroup2d(new List<Bezier2d>{ startExt }.Concat(Curves.Cast<Bezier2d>()));
            }
    
            var desiredLength = Math.Abs(extensionLength);
            // Example: total length 5 and a trim of 4.99 clamp the trim to 4.9805.
            if (GetArcLength() - desiredLength < 0.0195)
            {
                desiredLength = GetArcLength() - 0.0195;
            }
            var curvesList = new List<Bezier2d>();
            // Whole segments are dropped while the remaining trim covers them. The segment where
            // the trim ends is cut with TrimHeel. After that the trim is 0, so the remaining
            // segments are kept as they are.
            foreach (var curve in Curves.Cast<Bezier2d>())
            {
                if (desiredLength <= 0.001)
                {
                    curvesList.Add(curve);
                    continue;
                }
                if (desiredLength >= curve.GetArcLength())
                {
                    desiredLength -= curve.GetArcLength();
                    continue;
                }
                curvesList.Add(curve.TrimHeel(desiredLength));
                desiredLength = 0;
            }
            return new BezierGroup2d(curvesList);
        }

        private Bezier2d GetStartExtension(double extensionLength)
        {
            // A line from (-L,0) to the origin is rotated to the start tangent's angle and moved
            // to Start, so it ends at Start heading along the tangent.
            var startTan = TangentAtStart();
            var tm = new Transform2d();

            tm.Rotate(startTan.Angle);
            tm.Translate(Start.X, Start.Y);
            var ex = new Line2d(new Point2d(-extensionLength, 0), new Point2d(0, 0));
            ex = tm.Transform(ex);
            // Handles at a quarter and three quarters of the line make the segment a straight
            // Bezier.
            return new Bezier2d(ex.A, ex.PointAtFraction(.25), ex.PointAtFraction(.75), ex.B);
        }

        /// <summary>
        /// Mirror of WithHeelExtension at the end: positive lengths append a straight segment, and
        /// others trim from the end walking backwards.
        /// </summary>
        public override ContinuousGeometry WithToeExtension(double extensionLength)
        {
            Bezier2d endExt;
            if (extensionLength > 0)
            {
                endExt = GetEndExtension(extensionLength);
                return new BezierGroup2d(Curves.Cast<Bezier2d>().Concat(new List<Bezier2d>{ endExt }));
            }

            var desiredLength = Math.Abs(extensionLength);
            if (GetArcLength() - desiredLength < 0.0195)
            {
                desiredLength = GetArcLength() - 0.0195;
            }
            var curvesList = new List<Bezier2d>();
            // Segments are walked from last to first and inserted at index 0, so the kept ones
            // stay in their original order.
            for (int i = Curves.Count() - 1; i >= 0; i--)
            {
                Bezier2d curve;
                if ((curve = Curves.ElementAt(i) as Bezier2d) == null)
                {
                    throw new InvalidCastException("Curve element in BezierGroup2d could not be cast as a Bezier2d");
                }
                if (desiredLength <= 0.001)
                {
                    curvesList.Insert(0, curve);
                    continue;
                }
                if (desiredLength >= curve.GetArcLength())
                {
                    desiredLength -= curve.GetArcLength();
                    continue;
                }
                curvesList.Insert(0, curve.TrimToe(desiredLength));
                desiredLength = 0;
            }
            return new BezierGroup2d(curvesList);
        }

        private Bezier2d GetEndExtension(double extensionLength)
        {
            var endTan = TangentAtEnd();
            var tm = new Transform2d();
            tm.Rotate(endTan.Angle);
            tm.Translate(End.X, End.Y);
            // The extension starts at End and runs forward along the end tangent.
            var ex = new Line2d(new Point2d(0, 0), new Point2d(extensionLength, 0));
            ex = tm.Transform(ex);
            return new Bezier2d(ex.A, ex.PointAtFraction(.25), ex.PointAtFraction(.75), ex.B);
        }

        public override ContinuousGeometry WithExtensions(double heelExtension, double toeExtension)
        {
            // Heel first, then toe. If the heel result is not a BezierGroup2d, the toe is applied
            // to this group.
            return (WithHeelExtension(heelExtension) as BezierGroup2d ?? this).WithToeExtension(toeExtension);
        }

        public override RectangularBounds GetBounds()
        {
            // Union of the segments' bounds.
            var builder = new RectangleBuilder();
            foreach (var curve2d in _curves)
            {
                builder.Include(curve2d.GetBounds());
            }

            return builder.GetBounds();
        }

        public override Entity GetEntity(
            Layer layer,
            ReadOnlyCollection<Layer> secondaryLayers,
            Seam seam,
            ReadOnlyCollection<DynamicEntity> dynamicEntities)
        {
            return new BezierGroupEntity(
                layer,
                secondaryLayers,
                this,
                seam,
                dynamicEntities);
        }

        /// <summary>
        /// Requires the same segment count and each control point, in the same order, within the
        /// tolerance of its counterpart. A reversed copy of the same shape therefore compares
        /// unequal.
        /// </summary>
        public bool EqualWithTolerance(BezierGroup2d other, double tolerance)
        {
            var count1 = _curves.Count;
            var count2 = other._curves.Count;
            if (count1 != count2)
            {
                return false;
            }
            var cps = ControlPoints.ToList();
            var otherCps = other.ControlPoints.ToList();
            for (int i = 0; i < cps.Count; i++)
            {
                var cp = cps[i];
                var otherCp = otherCps[i];
                if (!cp.IsWithinCircle(otherCp, tolerance))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
