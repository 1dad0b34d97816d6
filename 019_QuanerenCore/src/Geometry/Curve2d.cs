/*
 * Defines the abstract base for 2D curves parameterised by t in [0,1], plus the shared algorithms
 * built on a few abstract primitives (AtT, TangentAtT, RootsY, GetClosestTval, SplitCore). Line
 * intersection moves and rotates the curve so the line lies on the x axis, then solves RootsY.
 * Curve–curve intersection halves both curves repeatedly with Split and bounding-box tests until
 * the intersectee piece is straight, then falls back to line intersection. An adaptive polyline
 * cached in _interpolatedCurve backs GetBounds, GetCentroid and DistanceTo; refining it calls
 * IsWithinDistance, which in turn calls IntersectLine.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;
using JetBrains.Annotations;

namespace Quaneren.Core.Geometry
{
    [Serializable]
    [DataContract(Namespace = "http://quaneren.com/xml/geometry", Name = "Curve")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public abstract class Curve2d : ContinuousGeometry
    {
        /// <summary>
        /// Cached polyline approximation built by GetInterpolatedCurve. It is excluded from
        /// serialization, so a deserialized curve starts with no cache and rebuilds it on first
        /// use.
        /// </summary>
        [NonSerialized] protected Poly2d _interpolatedCurve;
        /// <summary>
        /// Tolerance the cached polyline was built with. A cache is reused only when this is less
        /// than or equal to the requested tolerance, so a finer cache can serve a coarser request.
        /// </summary>
        [NonSerialized] protected double _interpolatedCurveTolerance = double.MaxValue;

        /// <summary>
        /// Shared split position for the recursive intersection search. Split sorts its argument
        /// array in place, which is harmless here because the array holds a single value.
        /// </summary>
        private static readonly double[] MidSplit = { 0.5 };

        /// <summary>
        ///     Base constructor for all curves
        /// </summary>
        protected Curve2d()
        {
        }

        /// <summary>
        ///     copy-constructor
        /// </summary>
        /// <param name="c"></param>
        protected Curve2d([NotNull] Curve2d c)
        {
            // Copies the cache only when the source has one. Otherwise the new curve keeps the
            // default tolerance and builds its own cache when first asked.
            if (c._interpolatedCurve != null)
            {
                _interpolatedCurveTolerance = c._interpolatedCurveTolerance;
                // Builds a separate Poly2d from the source's cache instead of storing the same
                // reference in both curves.
                _interpolatedCurve = new Poly2d(c._interpolatedCurve);
            }
        }

        #region Abstract methods

        [NotNull]
        public abstract Curve2d Clone();


        [NotNull]
        public abstract Curve2d Reverse();

        [NotNull]
        public abstract Poly2d GetPoly(PositiveDouble tolerance);

        [NotNull]
        public abstract Poly2d GetExternalPoly(PositiveDouble tolerance);

        public abstract double GetClosestTval(Point2d point);

        public abstract bool IsLine(double maxDeviation);

        /// <summary>
        /// Called by IntersectLine only when RootsY finds no roots on the transformed curve. Its
        /// result goes through the same NaN, extent and averaging steps as ordinary roots.
        /// </summary>
        [NotNull]
        protected abstract double[] IntersectLineFallback(Line2d ln, Interval<double> I, double tolerance);

        /// <summary>
        /// IntersectLine calls this on the transformed curve with yValue 0, and RootsX calls it on
        /// a quarter-turned copy. Results are t values within I.
        /// </summary>
        [NotNull, ItemNotNull]
        public abstract double[] RootsY(Interval<double> I, double yValue);

        /// <summary>
        /// Start and End are AtT(0) and AtT(1), so every t-based member here assumes the [0,1]
        /// domain.
        /// </summary>
        [NotNull]
        public abstract Point2d AtT(double t);

        public abstract double TAtDistance(double d, double tolerance = 0.005);

        [NotNull]
        public abstract Point2d TangentAtT(double t);

        [NotNull]
        public abstract RoCValue CurvaturePair(double t);

        /// <summary>
        /// Split is the only caller shown. It passes ascending t values, with near-duplicates and
        /// values at or above 0.999999 removed, always ending with 1.0; the resulting list holds
        /// one more piece than there are interior t values.
        /// </summary>
        [NotNull]
        protected abstract List<Curve2d> SplitCore(IEnumerable<double> tvals);

        #endregion

        #region Utility methods

        [NotNull]
        public virtual Line2d GetPerpendicularLineAtPoint(Point2d point, double length)
        {
            // The perpendicular comes from the tangent at the closest curve parameter, but the
            // line is centred on the given point itself, not on the curve point.
            double t = GetClosestTval(point);
            // A quarter turn of the tangent gives the normal direction. Each half extends
            // v*length/2, so the total line length is length times the tangent's magnitude.
            Point2d v = TangentAtT(t).Rotate(Math.PI / 2);
            Point2d a = point - (v * length / 2);
            Point2d b = point + (v * length / 2);
            return new Line2d(a, b);
        }

        public override double GetArcLength()
        {
            // Measures a fine polyline from GetPoly at tolerance 0.001 rather than computing an
            // exact length.
            return GetPoly(new PositiveDouble(0.001)).GetArcLength();
        }

        public virtual double ArcLengthAtT(double t)
        {
            // Clamps t outside (0,1). At or below 0 the length is 0, and at or above 1 it is the
            // full length, so Split never sees an out-of-range value here.
            if (t <= 0)
            {
                return 0;
            }
            if (t >= 1)
            {
                return GetArcLength();
            }
            // The first piece of the split runs from t=0 to t. If t is at or above 0.999999, Split
            // drops it and returns a whole clone, so the result is then the full length.
            return Split(new[] { t }).First().GetArcLength();
        }

        [NotNull]
        public IEnumerable<Curve2d> Subdivide(Func<Curve2d, bool> stoppingCondition)
        {
            // Depth-first subdivision using an explicit stack. Each piece that fails
            // stoppingCondition is halved at t=0.5, and pieces that pass are collected.
            Stack<Curve2d> unprocessedCurves = new Stack<Curve2d>();
            unprocessedCurves.Push(this);
            List<Curve2d> result = new List<Curve2d>();
            while (unprocessedCurves.Any())
            {
                Curve2d curve = unprocessedCurves.Pop();
                if (stoppingCondition(curve))
                {
                    result.Add(curve);
                }
                else
                {
                    var list = curve.Split(new[] { 0.5 });
                    Curve2d a = list[0];
                    Curve2d b = list[1];

                    // The second half is pushed before the first, so the first half is popped
                    // next. The result therefore lists pieces in increasing t order along this
                    // curve.
                    unprocessedCurves.Push(b);
                    unprocessedCurves.Push(a);
                }
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Same depth-first halving as the overload above, but each piece carries its t range on
        /// this curve. For example, [0,1] becomes [0,0.5] and [0.5,1], and [0.5,1] then becomes
        /// [0.5,0.75] and [0.75,1].
        /// </summary>
        public IEnumerable<Tuple<Curve2d, ClosedInterval<double>>> Subdivide(
            Func<Tuple<Curve2d, ClosedInterval<double>>, bool> stoppingCondition)
        {
            Stack<Tuple<Curve2d, ClosedInterval<double>>> unprocessedCurves =
                new Stack<Tuple<Curve2d, ClosedInterval<double>>>();
            unprocessedCurves.Push(new Tuple<Curve2d, ClosedInterval<double>>(this, new ClosedInterval<double>(0, 1)));
            List<Tuple<Curve2d, ClosedInterval<double>>> result = new List<Tuple<Curve2d, ClosedInterval<double>>>();
            while (unprocessedCurves.Any())
            {
                Tuple<Curve2d, ClosedInterval<double>> tuple = unprocessedCurves.Pop();
                Curve2d curve = tuple.Item1;
                ClosedInterval<double> interval = tuple.Item2;
                if (stoppingCondition(tuple))
                {
                    result.Add(tuple);
                }
                else
                {
                    var list = curve.Split(new[] { 0.5 });
                    Curve2d a = list[0];
                    Curve2d b = list[1];

                    // Half the width of the current range. It gives the shared boundary interval.A
                    // + diff that the two child ranges meet at.
                    double diff = (interval.B - interval.A) / 2;
                    unprocessedCurves.Push(new Tuple<Curve2d, ClosedInterval<double>>(b, new ClosedInterval<double>(interval.A + diff, interval.B)));
                    unprocessedCurves.Push(new Tuple<Curve2d, ClosedInterval<double>>(a, new ClosedInterval<double>(interval.A, interval.A + diff)));
                }
            }
            return result.AsReadOnly();
        }


        public Poly2d GetInterpolatedCurve(double tolerance)
        {
            return GetInterpolatedCurve(tolerance, false);
        }

        public virtual Poly2d GetInterpolatedCurve(double tolerance, bool forceNew)
        {
            // Reuses the cache unless forceNew is set or the cache was built with a coarser
            // tolerance than requested. For example, a cache at 0.001 serves a request for 0.01,
            // but not the reverse.
            if ((_interpolatedCurve != null) && !forceNew && !(_interpolatedCurveTolerance > tolerance))
            {
                return _interpolatedCurve;
            }

            // Initial samples at t = 0, 0.25, 0.75 and 1. The loop keeps tvals and pts
            // index-aligned by inserting into both at the same position.
            List<double> tvals = new List<double>(new[] {0, 0.25, 0.75, 1.0});

            Poly2d pts = new Poly2d();
            foreach (double t in tvals)
            {
                pts.Add(AtT(t));
            }

            // Lengths are compared squared to avoid square roots. For example, tolerance 0.1 gives
            // lengthLimit 0.01, so any segment longer than 0.1 is halved.
            double lengthLimit = tolerance * tolerance;
            // Index of the segment from pts[pass] to pts[pass+1] being checked. The loop ends once
            // pass reaches the last point, meaning every segment has been accepted.
            int pass = 0;
            do
            {
                // divide and conquer til all segments are equal to at least the tolerance
                if (pts[pass].DistanceToSquared(pts[pass + 1]) > lengthLimit) //too far - insert midpoint
                {
                    // If the two parameters are less than 1e-6 apart, halving can no longer
                    // shorten the segment, so it is accepted as is. This keeps a jump in AtT from
                    // halving forever.
                    if (Math.Abs(tvals[pass] - tvals[pass + 1]) < 0.000001)
                    {
                        ++pass;
                        continue;
                    }
                    double t = (tvals[pass] + tvals[pass + 1]) / 2; // time at mid-point
                    tvals.Insert(pass + 1, t);
                    pts.Insert(pass + 1, AtT(t));

                    // if the segment just before equal too or less than tolerance
                    // advance to the next segment
                    if (pts[pass].DistanceToSquared(pts[pass + 1]) < lengthLimit)
                    {
                        // Skips the first half when it is already short. The second half is then
                        // checked on the next iteration.
                        pass = pass + 1;
                    }
                }
                else
                {
                    // A segment that is short enough is also checked for how far the curve bulges
                    // away from its chord.
                    double errorTValue;
                    if (IsWithinDistance(tolerance, Interval<double>.Open(tvals[pass], tvals[pass + 1]), pts[pass],
                        pts[pass + 1], out errorTValue))
                    {
                        ++pass; // not too far apart, move along
                    }
                    else
                    {
                        // Inserts the point where the curve was found outside the tolerance band.
                        // The same pass index is checked again, now against the shorter segment.
                        tvals.Insert(pass + 1, errorTValue);
                        pts.Insert(pass + 1, AtT(errorTValue));
                    }
                }
            } while (pass != pts.Count - 1);
            // Stores the result and its tolerance so the next call with an equal or coarser
            // tolerance returns it directly.
            _interpolatedCurve = pts;
            _interpolatedCurveTolerance = tolerance;
            return _interpolatedCurve;
        }

        public virtual bool IsWithinDistance(double distance, [NotNull] Interval<double> interval, Point2d pointA,
            Point2d pointB, out double errorTValue)
        {
            // Create three lines, the given, with same start and end but they are offset in a
            // direction perpendicular to the main line. Then get intersections of the curve with
            // each of the two offset lines.
            // Check the length of each line and thus the max error at that point
            errorTValue = (interval.A + interval.B) / 2;
            // The default errorTValue is the middle of the interval. A chord shorter than 0.001 is
            // accepted outright because it cannot give a reliable offset direction.
            if (pointA.DistanceTo(pointB) < 0.001)
            {
                return true;
            }

            Line2d line = new Line2d(pointA, pointB);

            Point2d offsetDir = pointB - pointA;
            double len = offsetDir.Abs();
            // Rotates the chord a quarter turn and scales it to length distance. The left and
            // right lines are the chord shifted by that amount to each side, so they bound a band
            // of half-width distance around it.
            offsetDir = offsetDir.Rotate(Math.PI * 0.5);
            offsetDir *= distance / len;
            Line2d left = line + offsetDir;
            Line2d right = line - offsetDir;

            // A crossing of either offset line within the interval means the curve leaves the
            // band. IntersectLine's default Segment style limits this to crossings alongside the
            // chord.
            double[] t = IntersectLine(left, interval, 1e-12);

            if (t != null)
            {
                if (t.Length == 0)
                {
                    // nothing, thats fine
                }
                else if (t.Length == 1)
                {
                    // A single crossing is reported as the t where the curve leaves the band.
                    errorTValue = t[0];
                    return false;
                }
                else if (t.Length == 2)
                {
                    // Two crossings are reported by their mean t, which lies inside the part of
                    // the curve outside the band.
                    errorTValue = (t[1] + t[0]) / 2;
                    return false;
                }
                else
                {
                    // More than two crossings rejects the chord, leaving errorTValue at the
                    // interval midpoint.
                    return false;
                }
            }

            // Repeats the same test on the other side of the chord. The chord is accepted only if
            // neither offset line is crossed.
            t = IntersectLine(right, interval, 1e-12);
            if (t != null)
            {
                if (t.Length == 0)
                {
                }
                else if (t.Length == 1)
                {
                    errorTValue = t[0];
                    return false;
                }
                else if (t.Length == 2)
                {
                    errorTValue = (t[1] + t[0]) / 2;
                    return false;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        #region GetIntersectionTvals

        [NotNull, ItemNotNull]
        public virtual ReadOnlyCollection<double> GetIntersectionTvals(Curve2d curve, double tolerance,
            IntersectionStyle intersectionStyle = IntersectionStyle.Loose)
        {
            // Intersecting a curve with the same instance returns no values instead of reporting
            // the whole curve.
            if (this == curve)
            {
                return new ReadOnlyCollection<double>(new List<double>());
            }
            // Dispatches on the runtime type of curve. Lines and polylines use line intersection
            // directly, and intersectionStyle is not passed to those two paths.
            switch ((ContinuousGeometry)curve)
            {
                case LineCurve2d lineCurve2d:
                    return GetIntersectionTvals(lineCurve2d, tolerance);
                case Poly2d polyCurve2d:
                    return GetIntersectionTvals(polyCurve2d, tolerance);
                default:
                    {
                        // A group is split into its member curves when this curve is not itself a
                        // group. Every result is a t on this curve, so the member results are
                        // concatenated without remapping.
                        if (curve is CurveGroup2d && !(this is CurveGroup2d))
                        {
                            var composites =
                                ((CurveGroup2d)curve).Curves
                                .Select(c => GetIntersectionTvals(c, tolerance, intersectionStyle)).ToList();
                            List<double> results = new List<double>();
                            foreach (ReadOnlyCollection<double> composite in composites)
                            {
                                results.AddRange(composite);
                            }
                            return results.AsReadOnly();
                        }
                        switch (curve)
                        {
                            case Arc2d arc2d:
                                return GetIntersectionTvals(arc2d, tolerance, intersectionStyle);
                            case Circle2d circle2d:
                                return GetIntersectionTvals(circle2d, tolerance, intersectionStyle);
                            case Bezier2d bezier2d:
                                return GetIntersectionTvals(bezier2d, tolerance, intersectionStyle);
                            case Ellipse2d ellipse2d:
                                return GetIntersectionTvals(ellipse2d, tolerance, intersectionStyle);
                        }
                        // Any curve type not matched above raises InvalidOperationException.
                        throw new InvalidOperationException("Unrecognized geometry type.");
                    }
            }
        }

        #region Method overloads

        protected virtual ReadOnlyCollection<double> GetIntersectionTvals(Arc2d curve, double tolerance,
            IntersectionStyle intersectionStyle = IntersectionStyle.Loose)
        {
            return GetIntersectionTvals(this, curve, tolerance, intersectionStyle);
        }

        protected virtual ReadOnlyCollection<double> GetIntersectionTvals(Circle2d curve, double tolerance,
            IntersectionStyle intersectionStyle = IntersectionStyle.Loose)
        {
            return GetIntersectionTvals(this, curve, tolerance, intersectionStyle);
        }

        protected virtual ReadOnlyCollection<double> GetIntersectionTvals(Bezier2d curve, double tolerance,
            IntersectionStyle intersectionStyle = IntersectionStyle.Loose)
        {
            return GetIntersectionTvals(this, curve, tolerance, intersectionStyle);
        }

        protected virtual ReadOnlyCollection<double> GetIntersectionTvals(Ellipse2d curve, double tolerance,
            IntersectionStyle intersectionStyle = IntersectionStyle.Loose)
        {
            return GetIntersectionTvals(this, curve, tolerance, intersectionStyle);
        }

        /// <summary>
        /// Intersects with the LineCurve2d's underlying Line2d in Segment style, so only crossings
        /// within the line's extent are kept.
        /// </summary>
        protected virtual ReadOnlyCollection<double> GetIntersectionTvals(LineCurve2d curve, double tolerance)
        {
            var tvals = IntersectLine(curve.Line, tolerance, LineIntersectionStyle.Segment);
            return new ReadOnlyCollection<double>(tvals);
        }

        protected virtual ReadOnlyCollection<double> GetIntersectionTvals(Spline2d curve, double tolerance,
            IntersectionStyle intersectionStyle = IntersectionStyle.Loose)
        {
            return GetIntersectionTvals(this, curve, tolerance, intersectionStyle);
        }

        /// <summary>
        /// Intersects each polyline segment separately. A crossing at a vertex shared by two
        /// segments can appear once per segment, because the lists are appended without averaging.
        /// </summary>
        public virtual ReadOnlyCollection<double> GetIntersectionTvals(Poly2d curve, double tolerance)
        {
            List<double> tvals = new List<double>();
            foreach (Line2d line in curve.Segments)
            {
                tvals.AddRange(IntersectLine(line, tolerance, LineIntersectionStyle.Segment));
            }
            return tvals.AsReadOnly();
        }

        public enum LineIntersectionStyle
        {
            /// <summary>
            /// Segment keeps only crossings within the line's extent. Any other value skips that
            /// filter, so crossings anywhere on the infinite line through ln, including before A,
            /// are kept.
            /// </summary>
            Segment = 0x00,
            Ray
        }

        public double[] IntersectLine(Line2d ln, double tolerance,
            LineIntersectionStyle rayIntersection = LineIntersectionStyle.Segment)
        {
            // Searches the whole [0,1] parameter range of this curve.
            return IntersectLine(ln, Interval<double>.Closed(0, 1), tolerance, rayIntersection);
        }

        /// <summary>
        ///     Intersect the curve with a given line. Assumes that the curve is 2d
        /// </summary>
        /// <param name="ln">Line2d to intersect</param>
        /// <param name="I"></param>
        /// <param name="tolerance">Desired intersection accuracy</param>
        /// <param name="intersectionStyle"><see cref="LineIntersectionStyle" /></param>
        /// <returns>Array of double with the found tvals</returns>
        [NotNull, ItemNotNull]
        public virtual double[] IntersectLine(Line2d ln, [NotNull] Interval<double> I, double tolerance,
            LineIntersectionStyle intersectionStyle = LineIntersectionStyle.Segment)
        {
            // Transform the curve such that the line coinsides
            // with the positive x axis, find the roots of the
            // transformed curve intersected with the x axis

            Transform2d tm = new Transform2d();
            // Translating by -A and rotating by minus the line's angle puts the line on the
            // positive x axis starting at the origin. For example, a line from (2,0) to (5,0) maps
            // to (0,0)–(3,0).
            tm.Translate(-ln.A);
            tm.Rotate(-ln.V.Angle);
            Curve2d sigmac = (Curve2d)Transform(tm).Result;

            // Crossings are where the transformed curve has y = 0. Distinct removes exact
            // duplicate roots only; near-duplicates are merged later by AverageCloseIntersections.
            IEnumerable<double> tvals = sigmac.RootsY(I, 0).Distinct().ToList();
            if (!tvals.Any())
            {
                tvals = IntersectLineFallback(ln, I, tolerance);
            }

            if (intersectionStyle == LineIntersectionStyle.Segment)
            {
                // In the transformed frame, X is the distance along the line from A. Keeping X in
                // [-tolerance, Length + tolerance] restricts results to the segment plus a margin,
                // and NaN roots are dropped.
                var xInterval = new ClosedInterval<double>(-tolerance, ln.Length + tolerance);
                tvals = tvals.Where(root => !double.IsNaN(root) && xInterval.Contains(sigmac.AtT(root).X));
            }
            // Near-duplicate crossings are merged by point distance 0.001, except when the line
            // has zero length.
            return (ln.Length > 0 ? AverageCloseIntersections(this, tvals, 0.001) : tvals).ToArray();
        }

        /// <summary>
        ///     Create a reasonable set of tvals for intersections of two curves from the given set of tvals
        ///     by averaging any that fall within a distance tolerance of each other
        /// </summary>
        /// <param name="intersectee">Curve to which we average tvals</param>
        /// <param name="intersections">T's on intersectee to average</param>
        /// <param name="tolerance">Distance between to T's within which we'll average them</param>
        /// <returns></returns>
        [NotNull, ItemNotNull]
        public static IEnumerable<double> AverageCloseIntersections([NotNull] Curve2d intersectee, IEnumerable<double> intersections,
            double tolerance)
        {
            // Greedy clustering by point distance on intersectee, not by t distance. Each cluster
            // is seeded by the first remaining value and takes every other value whose point lies
            // within tolerance of the seed's point. Results are produced lazily as the sequence is
            // enumerated.
            List<double> remainingTs = intersections.ToList();
            while (remainingTs.Any())
            {
                double t = remainingTs[0];
                List<double> closeTs = new List<double> { t };
                remainingTs.Remove(t);
                List<double> newRemainingTs = new List<double>();
                foreach (double curT in remainingTs)
                {
                    if (intersectee.AtT(t).IsWithinCircle(intersectee.AtT(curT), tolerance))
                    {
                        closeTs.Add(curT);
                    }
                    else
                    {
                        newRemainingTs.Add(curT);
                    }
                }
                remainingTs = newRemainingTs;

                // For a Circle2d or Ellipse2d, a cluster whose seed lies within 0.001 of Start
                // yields exactly 0 instead of its average. If t values near 0 and near 1 fall in
                // the same cluster, their average would be about 0.5.
                if (intersectee is Circle2d)
                {
                    if (intersectee.AtT(t).IsWithinCircle(intersectee.Start, 0.001))
                    {
                        yield return 0;
                        continue;
                    }
                }
                if (intersectee is Ellipse2d)
                {
                    if (intersectee.AtT(t).IsWithinCircle(intersectee.Start, 0.001))
                    {
                        yield return 0;
                        continue;
                    }
                }
                yield return closeTs.Average();
            }
        }

        /// <summary>
        ///     Get actual curve on curve intersections between a given curve and a base curve
        /// </summary>
        /// <param name="intersectee">Curve to intersect other with</param>
        /// <param name="intersecter">Curve that will intersect intersectee</param>
        /// <param name="tolerance">The distance between calculated points to allow</param>
        /// <returns>List of intersections (T values along intersectee)</returns>
        [NotNull, ItemNotNull]
        public static ReadOnlyCollection<double> GetIntersectionTvals([NotNull] Curve2d intersectee, [NotNull] Curve2d intersecter, double tolerance,
            IntersectionStyle intersectionStyle = IntersectionStyle.Loose)
        {
            // Finds crossings by recursive halving over the full unit interval. The values are t
            // values on intersectee only.
            List<double> crossings =
                new List<double>(GetIntersectionTvals(intersectee, intersecter, (ClosedInterval<double>)Interval<double>.ClosedUnit, tolerance));

            // Touch also adds contacts at the ends. Endpoints that coincide within 0.001 add 0 or
            // 1, and each curve's endpoints are projected onto the other curve to catch an end
            // touching the middle of the other curve.
            if (intersectionStyle == IntersectionStyle.Touch)
            {
                if ((intersectee.Start.IsWithinCircle(intersecter.Start, 0.001)) ||
                    (intersectee.Start.IsWithinCircle(intersecter.End, 0.001)))
                {
                    crossings.Add(0);
                }
                if ((intersectee.End.IsWithinCircle(intersecter.Start, 0.001)) ||
                    (intersectee.End.IsWithinCircle(intersecter.End, 0.001)))
                {
                    crossings.Add(1);
                }

                // Any exception from GetClosestTval or AtT is ignored, so a failed projection just
                // adds no value.
                try
                {
                    double closestTvalToStart = intersectee.GetClosestTval(intersecter.Start);
                    if (!double.IsNaN(closestTvalToStart))
                    {
                        if (intersectee.AtT(closestTvalToStart).DistanceTo(intersecter.Start) < tolerance)
                        {
                            crossings.Add(closestTvalToStart);
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    double closestTvalToEnd = intersectee.GetClosestTval(intersecter.End);
                    if (!double.IsNaN(closestTvalToEnd))
                    {
                        if (intersectee.AtT(closestTvalToEnd).DistanceTo(intersecter.End) < tolerance)
                        {
                            crossings.Add(closestTvalToEnd);
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    // Here the intersectee's start is projected onto the intersecter. A hit is
                    // recorded as t = 0 on intersectee, not as the intersecter's parameter.
                    double closestTvalToStart = intersecter.GetClosestTval(intersectee.Start);
                    if (!double.IsNaN(closestTvalToStart))
                    {
                        if (intersecter.AtT(closestTvalToStart).DistanceTo(intersectee.Start) < tolerance)
                        {
                            crossings.Add(0);
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    double closestTvalToEnd = intersecter.GetClosestTval(intersectee.End);
                    if (!double.IsNaN(closestTvalToEnd))
                    {
                        if (intersecter.AtT(closestTvalToEnd).DistanceTo(intersectee.End) < tolerance)
                        {
                            crossings.Add(1);
                        }
                    }
                }
                catch
                {
                }
            }

            // Merges values whose points lie within tolerance of each other, including duplicates
            // added by the Touch checks, then sorts ascending.
            List<double> results = AverageCloseIntersections(intersectee, crossings, tolerance).ToList();
            results.Sort();
            return results.AsReadOnly();
        }

        protected static ReadOnlyCollection<double> GetIntersectionTvals([NotNull] Curve2d intersectee, [NotNull] Curve2d intersecter,
            ClosedInterval<double> originalTInterval, double tolerance)
        {
            List<double> crossings = new List<double>();

            // Base case: once the intersectee piece is straight to within 1e-5, its chord stands
            // in for it.
            if (intersectee.IsLine(0.00001))
            {
                Line2d intersecteeLine = new Line2d(intersectee.Start, intersectee.End);
                // Intersects the intersecter with that chord. Each hit point is then projected
                // back onto the intersectee piece to get the piece's local t.
                var tvals = intersecter.IntersectLine(intersecteeLine, 0.000000000001);
                crossings.AddRange(
                    tvals.Select(root => intersecter.AtT(root))
                    .Select(intersectionPoint => intersectee.GetClosestTval(intersectionPoint))
                    .Select(
                        localT =>
                            originalTInterval.A +
                            (localT*(originalTInterval.B - originalTInterval.A))));
                return crossings.AsReadOnly();
            }
            // Both curves are halved at t = 0.5, but only the intersectee's t range is tracked.
            // The intersecter's halves are used only for their geometry.
            double midTVal = (originalTInterval.A + originalTInterval.B) / 2;

            var aPieces = intersectee.Split(MidSplit);
            var bPieces = intersecter.Split(MidSplit);

            Curve2d aFirstPiece = aPieces[0];
            Curve2d aSecondPiece = aPieces[1];
            Curve2d bFirstPiece = bPieces[0];
            Curve2d bSecondPiece = bPieces[1];

            RectangularBounds aFirstPieceBounds = aFirstPiece.GetBounds();
            RectangularBounds aSecondPieceBounds = aSecondPiece.GetBounds();
            RectangularBounds bFirstPieceBounds = bFirstPiece.GetBounds();
            RectangularBounds bSecondPieceBounds = bSecondPiece.GetBounds();

            // Recurses into each of the four half pairs whose bounding boxes overlap. Pairs that
            // cannot touch are pruned, and a crossing near a split point may be found by more than
            // one pair.
            if (aFirstPieceBounds.Intersects(bFirstPieceBounds))
            {
                crossings.AddRange(GetIntersectionTvals(aFirstPiece, bFirstPiece,
                    new ClosedInterval<double>(originalTInterval.A, midTVal), tolerance));
            }

            if (aFirstPieceBounds.Intersects(bSecondPieceBounds))
            {
                crossings.AddRange(GetIntersectionTvals(aFirstPiece, bSecondPiece,
                    new ClosedInterval<double>(originalTInterval.A, midTVal), tolerance));
            }

            if (aSecondPieceBounds.Intersects(bFirstPieceBounds))
            {
                crossings.AddRange(GetIntersectionTvals(aSecondPiece, bFirstPiece,
                    new ClosedInterval<double>(midTVal, originalTInterval.B), tolerance));
            }


            if (aSecondPieceBounds.Intersects(bSecondPieceBounds))
            {
                crossings.AddRange(GetIntersectionTvals(aSecondPiece, bSecondPiece,
                    new ClosedInterval<double>(midTVal, originalTInterval.B), tolerance));
            }

            return crossings.AsReadOnly();
        }

        #endregion

        #endregion

        #region SplitX

        [NotNull, ItemNotNull]
        public virtual double[] RootsX(Interval<double> I, double xValue)
        {
            Transform2d tm = new Transform2d();
            // Turns the curve a quarter turn so that RootsY, which solves for a y value, can find
            // where the original curve reaches xValue.
            tm.Rotate(Math.PI / 2);
            Curve2d sigmac = (Curve2d)Transform(tm).Result;
            return sigmac.RootsY(I, xValue);
        }

        public virtual Curve2d TransformExact([NotNull] ITransform2d tm)
        {
            // Transforms a clone, leaving this instance untouched.
            return (Curve2d)Clone().Transform(tm).Result;
        }

        #endregion

        #region other helpers

        public virtual Point2d PointAtDistance(double d, double tolerance = 0.005)
        {
            return AtT(TAtDistance(d, tolerance));
        }

        public virtual Point2d GetCentroid()
        {
            // Uses the cached polyline at tolerance 0.001, so the centroid is an approximation of
            // that polyline. GetBounds and DistanceTo share the same cache.
            return GetInterpolatedCurve(0.001).GetCentroid();
        }

        #endregion

        #region ContinuousGeometry Implementation

        public override RectangularBounds GetBounds()
        {
            return GetInterpolatedCurve(0.001).GetBounds();
        }

        #endregion

        #region Property Helpers

        [NotNull]
        public virtual Point2d Start => AtT(0);

        [NotNull]
        public virtual Point2d End => AtT(1);

        [NotNull]
        public virtual Point2d TangentAtStart()
        {
            return TangentAtT(0);
        }

        [NotNull]
        public virtual Point2d TangentAtEnd()
        {
            return TangentAtT(1);
        }

        public virtual double Curvature(double t)
        {
            return CurvaturePair(t).Curvature;
        }

        public virtual double RadiusOfCurvature(double t)
        {
            return CurvaturePair(t).RadiusOfCurvature;
        }

        #endregion Helper Methods

        /// <summary>
        /// Returns true only when the curve was actually cut at x. In every other case the whole
        /// curve goes to one side as a clone and false is returned.
        /// </summary>
        public virtual bool SplitX(double x, out ICollection<Curve2d> left, out ICollection<Curve2d> right)
        {
            left = new List<Curve2d>();
            right = new List<Curve2d>();
            if (GetBounds().IsLeftOf(x))
            {
                left.Add(Clone());
                return false;
            }
            if (GetBounds().IsRightOf(x))
            {
                right.Add(Clone());
                return false;
            }
            double[] tvals = RootsX(Interval<double>.Closed(0, 1), x);
            if ((tvals == null) || (tvals.Length == 0))
            {
                // The bounds straddle x but no root was found. The curve goes to the side away
                // from the nearer bound edge. For example, min.X 9.9, max.X 12 and x 10 give
                // distances 0.1 and 2, so it goes right.
                double minToMiddle = Math.Abs(GetBounds().Min.X - x);
                double maxToMiddle = Math.Abs(GetBounds().Max.X - x);
                if (minToMiddle < maxToMiddle)
                {
                    right.Add(Clone());
                }
                else
                {
                    left.Add(Clone());
                }
                return false;
            }
            // Each piece between roots is assigned by the x of its bounding-box centre. A centre
            // exactly at x goes right.
            foreach (Curve2d subd in Split(tvals))
            {
                if (subd.GetBounds().Center.X < x)
                {
                    left.Add(subd);
                }
                else
                {
                    right.Add(subd);
                }
            }

            return true;
        }

        /// <summary>
        /// Normalises t values before SplitCore. An empty array, or one where every value is
        /// filtered out, returns a single clone.
        /// </summary>
        public List<Curve2d> Split(params double[] tValues)
        {
            List<Curve2d> results = new List<Curve2d>();
            if (tValues.Length == 0)
            {
                results.Add(Clone());
                return results;
            }

            // Sort the tvalues
            Array.Sort(tValues);

            List<double> newTvals = new List<double>();
            double prevTval = 0;
            foreach (double curTval in tValues)
            {
                // Drops values within 1e-6 of the previous kept value, starting from 0. For
                // example, (0.3, 0, 0.3000000001, 1) sorts to (0, 0.3, 0.3000000001, 1); 0 and
                // 0.3000000001 are dropped, 1 stops the loop, and SplitCore receives (0.3, 1).
                if (Math.Abs(curTval - prevTval) < 0.000001) // Don't let zero-width curves slip in
                {
                    continue;
                }
                if (curTval >= 0.999999) // >= 1 is clearly going to be a zero-width segment, and thus we can't handle (div by zero) it
                {
                    break;
                }
                newTvals.Add(curTval);
                prevTval = curTval;
            }

            if (newTvals.Count == 0)
            {
                results.Add(Clone());
                return results;
            }

            // The closing 1 marks the end of the last piece, so SplitCore always gets an ascending
            // list ending at 1.
            newTvals.Add(1);

            results.AddRange(SplitCore(newTvals));

            return results;
        }

        public virtual double DistanceTo(Point2d pt)
        {
            // Measures distance to the cached 0.001 polyline, so the result is approximate.
            return GetInterpolatedCurve(0.001).DistanceTo(pt);
        }

        public static CircularDirection GetReverseDirection(CircularDirection direction)
        {
            // Any value other than Clockwise maps to Clockwise.
            if (direction == CircularDirection.Clockwise)
            {
                return CircularDirection.Counterclockwise;
            }
            return CircularDirection.Clockwise;
        }

        public IntersectionCode GetIntersectionPoint(Line2d vector, double tolerance, out Point2d result)
        {
            // Uses Segment-style intersection, so only crossings within the line's extent count.
            List<Point2d> pt = IntersectLine(vector, tolerance).Select(tval => this.AtT(tval)).ToList();

            double minDistance = double.PositiveInfinity;
            // With no crossings, result stays at (+∞, +∞) and NotOnAorB is returned.
            result = new Point2d(double.PositiveInfinity, double.PositiveInfinity);

            if (!pt.Any())
            {
                return IntersectionCode.NotOnAorB;
            }

            foreach (Point2d itr in pt)
            {
                // Of several crossings, keeps the one whose point has the smallest distance to the
                // line.
                double dist = vector.DistanceTo(itr);
                if (dist < minDistance)
                {
                    result = itr;
                    minDistance = dist;
                }
            }

            return IntersectionCode.OnAandB;
        }

        public Point2d ClosestCurvePoint(Point2d point)
        {
            return AtT(GetClosestTval(point));
        }

        #endregion Utility methods
    }
}
