/*
 * Represents a curve as an ordered chain of child curves, addressed by one group parameter t.
 * Subclasses supply the mapping between group t and a (segment, local t) pair. AtT, TangentAtT,
 * CurvaturePair, RootsY and GetClosestTval use that mapping to hand work to a single child and
 * convert the answer back. Arc length, centroid and bounds are cached lazily and kept until
 * Invalidate resets them. The event fields are not serialized, so subscribers are not stored with
 * the curve.
 */
namespace Quaneren.Core.Geometry
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;

    using Quaneren.Core.Geometry.Clipping;
    using Quaneren.Core.Geometry;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://quaneren.com/xml/geometry", Name = "CurveGroup")]
    [Obfuscation(Exclude = true)]
    [Serializable]
    public abstract class CurveGroup2d : Curve2d, IControlPointProvider
    {

        [field: NonSerialized]
        public event GeometryInvalidated ControlPointsInvalidated;
        [field: NonSerialized]
        public event GeometryInvalidated Invalidated;


        protected abstract double FromLocalT(LocalT pair);
        protected abstract LocalT LocalTval(double t);

        public abstract Point2d TangentAtCurveIndex(int index);

        /// <summary>
        /// Ordered child curves; their order defines how group t and distance run along the chain.
        /// </summary>
        protected List<Curve2d> _curves = new List<Curve2d>();
        /// <summary>
        /// -1 means not yet computed; any real arc length is zero or more.
        /// </summary>
        protected double _arcLengthCache = -1;
        protected bool _hasValidCentroid = false;
        protected Point2d _centroidCache;
        protected RectangularBounds _boundsCache = null;

        public abstract CurveGroup2d WithCurves(IEnumerable<Curve2d> curves);

        protected CurveGroup2d()
        {
        }
        /// <summary>
        /// Copies the curve references into a new list, so the child curves are shared with the
        /// source group. Caches start unset.
        /// </summary>
        protected CurveGroup2d(CurveGroup2d group)
        {
            foreach (var curve in group._curves)
            {
                _curves.Add(curve);
            }
        }

        protected CurveGroup2d(IEnumerable<Curve2d> curves)
        {
            foreach (var curve in curves)
            {
                _curves.Add(curve);
            }
        }
        /// <summary>
        /// Lets a subclass pass cached values it already knows, so they are not computed again.
        /// </summary>
        protected CurveGroup2d(IEnumerable<Curve2d> curves, double arcLength, RectangularBounds bounds, bool hasValidCentroid, Point2d centroid)
            : this(curves)
        {
            _arcLengthCache = arcLength;
            _boundsCache = bounds;
            _hasValidCentroid = hasValidCentroid;
            _centroidCache = centroid;
        }
        /// <summary>
        /// Reverses each curve and inserts it at the front, so the order is reversed too: [c1, c2,
        /// c3] gives [rev c3, rev c2, rev c1].
        /// </summary>
        protected static IEnumerable<Curve2d> BuildReversedCurves(IEnumerable<Curve2d> curves)
        {
            var revCurves = new List<Curve2d>();
            foreach (var curve in curves)
            {
                var rev = curve.Reverse();
                revCurves.Insert(0, rev);
            }
            return revCurves;
        }

        /// <summary>
        /// A struct, so each partition's copy is updated and returned by value in the loop below.
        /// </summary>
        private struct ClosestTValInfo
        {
            public double _distance;
            public double _closestLocalT;
            public int _segment;                
        }


        public override double GetClosestTval(Point2d point)
        {
            var closest = new ClosestTValInfo { _distance = double.PositiveInfinity, _closestLocalT = 0, _segment = -1 };
            var closestLock = new object();

            // Each partition keeps its own nearest match. The final step merges them under the
            // lock. On an exact tie in distance, the partition merged first wins, which depends on
            // scheduling.
            Parallel.ForEach(
                _curves,
                () => { return new ClosestTValInfo { _distance = double.PositiveInfinity, _closestLocalT = 0, _segment = -1 }; },
                (curve, loop, partitionClosest) =>
                    {
                        var localT = curve.GetClosestTval(point);
                        var peak = curve.AtT(localT);
                        var distance = point.DistanceTo(peak);
                        if (distance < partitionClosest._distance)
                        {
                            partitionClosest._distance = distance;
                            // Needs the curve's list index because FromLocalT takes a segment
                            // number, not a curve.
                            partitionClosest._segment = _curves.IndexOf(curve);
                            partitionClosest._closestLocalT = localT;
                        }
                        return partitionClosest;
                    },
                (partitionClosest) =>
                    { lock (closestLock) { if (partitionClosest._distance < closest._distance) { closest = partitionClosest; } } });

            return FromLocalT(closest._segment, closest._closestLocalT);
        }

        public IEnumerable<Curve2d> Curves { get { return _curves; } }
        public int CurveCount { get { return _curves.Count; } }

        public override ReadOnlyCollection<double> GetIntersectionTvals(Curve2d curve, double tolerance, ContinuousGeometry.IntersectionStyle intersectionStyle)
        {
            System.Diagnostics.Debugger.Break();
            throw new System.InvalidOperationException("We do not currently have a method for computing this accurately.");
        }

       

        protected double FromLocalT(int i, double d)
        {
            return FromLocalT(new LocalT(i, d));
        }

        protected double[] FromLocalT(int iSeg, double[] tvals)
        {
            var result = new double[tvals.Length];
            for (int i = 0; i < tvals.Length; i++)
            {
                result[i] = FromLocalT(new LocalT(iSeg, tvals[i]));
            }
            return result;
        }
        /// <summary>
        /// Splits a group interval into per-segment local intervals by mapping both ends to
        /// (segment, local t).
        /// </summary>
        protected virtual IEnumerable<LocalInterval> LocalTval(Interval<double> I)
        {
            LocalT LI_A = LocalTval(I.A);
            LocalT LI_B = LocalTval(I.B);
            return LocalInterval.Span(I, LI_A, LI_B);
        }
        /// <summary>
        /// Asks each segment for its roots in its local interval and converts them to group t. It
        /// keeps only roots inside I. A root at the joint of two segments can be reported by both,
        /// and the exact-equality check keeps one copy.
        /// </summary>
        public override double[] RootsY(Interval<double> I, double yValue)
        {
            List<double> roots = new List<double>();
            foreach (var segment in LocalTval(I))
            {
                double[] tVals = _curves[segment.Segment].RootsY(segment.Interval, yValue);
                foreach (var localVal in FromLocalT(segment.Segment, tVals))
                {
                    if (I.Contains(localVal))
                    {
                        if (!roots.Contains(localVal))
                        {
                            roots.Add(localVal);
                        }
                    }
                }
            }
            return roots.ToArray();
        }


        /// <summary>
        /// The cast throws if a transform returns something other than a Curve2d.
        /// </summary>
        protected static IEnumerable<Curve2d> BuildTransformedCurves(IEnumerable<Curve2d> curves, ITransform2d tm)
        {
            var nCurves = new List<Curve2d>();
            foreach (var curve in curves)
            {
                var result = curve.Transform(tm);
                nCurves.Add((Curve2d)result.Result);
            }
            return nCurves;
        }

        /// <summary>
        /// Returns the point at the specified t ranging from 0 to 1.0.
        /// </summary>
        public override Point2d AtT(double t)
        {
            var localT = LocalTval(t);
            return _curves[localT.Segment].AtT(localT.T);
        }
        /// <summary>
        /// Returns the t-value that corresponds to the distance.
        /// 
        /// Scans the Paths contour to find the curve that contains the specified
        /// distance. Then that curve is asked to find the value of t at the remaining distance
        /// and that t-value is translated to the t-value of the group.
        /// If distance is zero will return 0.
        /// If distance is over the run length, will return 1.0
        /// </summary>
        /// <returns>The t-value at the specified distance from the path start.</returns>
        public override double TAtDistance(double distance, double tolerance = 0.005)
        {
            if (distance <= 0)
                return 0;
            var restDistance = distance;

            for (int c = 0; c < _curves.Count; c++)
            {
                var sq = _curves[c].GetArcLength();
                var nDist = restDistance - sq;
                if (nDist < 0)
                    return FromLocalT(c, _curves[c].TAtDistance(restDistance, tolerance));
                restDistance = nDist;
            }
            return 1;
        }
        /// <summary>
        /// Returns the point that is the specified distance along the curve from its start.
        /// </summary>
        public override Point2d PointAtDistance(double d, double tolerance = 0.005)
        {
            var pLength = 0.0;
            foreach (var curve in this.Curves)
            {
                var nLength = pLength + curve.GetArcLength();
                // Uses >= here, unlike TAtDistance, so a distance exactly at a joint is taken at
                // the end of the earlier curve. Past the total length, End is returned.
                if (nLength >= d)
                {
                    return curve.PointAtDistance(d - pLength, tolerance);
                }
                pLength = nLength;
            }
            return End;
        }

        /// <summary>
        /// Computes the tangent vector at 
        /// the specified t ranging from 0 to 1.0.
        /// </summary>
        public override Point2d TangentAtT(double t)
        {
            var localT = LocalTval(t);
            return _curves[localT.Segment].TangentAtT(localT.T);
        }

        public override Quaneren.Core.Mathematics.RoCValue CurvaturePair(double t)
        {
            var localT = LocalTval(t);
            return _curves[localT.Segment].CurvaturePair(localT.T);
        }

        /// <summary>
        /// Joins the control points of all curves, dropping the first point of every curve after
        /// the first, since it repeats the previous curve's end. Lines (A,B),(B,C) give A,B,C. A
        /// curve that is not a T throws InvalidCastException.
        /// </summary>
        public static IEnumerable<Point2d> GetControlPoints<T>(IEnumerable<Curve2d> curves, Func<T, IEnumerable<Point2d>> controlPointProvider)
            where T : Curve2d
        {
            bool first = true;
            foreach (var icp in curves)
            {
                T line = (T)icp;
                bool firstInLine = true;

                foreach (var pt in controlPointProvider(line))
                {
                    if (first || !firstInLine)
                    {
                        yield return pt;
                    }
                    // Clears both flags after any point, so from then on only the first point of
                    // each later curve is skipped.
                    first = firstInLine = false;
                }
            }
        }

        public abstract IEnumerable<Point2d> ControlPoints { get; }
        public abstract Point2d GetControlPoint(int i);
        public abstract int GetControlPointCount();

        /// <summary>
        /// Raises Invalidated without clearing any cache.
        /// </summary>
        public virtual void ForceInvalidateMessage()
        {
            // Copies the handler to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null call.
            var notifier = Invalidated;
            notifier?.Invoke(new GeometryInvalidateEventArgs(this));
        }

        /// <summary>
        /// Resets every cache to its unset state before notifying, so listeners that read arc
        /// length, centroid or bounds get fresh values.
        /// </summary>
        public virtual void Invalidate()
        {
            _interpolatedCurve = null;
            _arcLengthCache = -1;
            _hasValidCentroid = false;
            _centroidCache = Point2d.Zero;
            _boundsCache = null;
            var notifier = Invalidated;
            notifier?.Invoke(new GeometryInvalidateEventArgs(this));
        }

        /// <summary>
        /// Clears only _interpolatedCurve. The arc length, centroid and bounds caches stay until
        /// Invalidate runs.
        /// </summary>
        public virtual void InvalidateControlPoints(GeometryInvalidateCause action, Interval<int> range)
        {
            _interpolatedCurve = null;
            var notifier = ControlPointsInvalidated;
            notifier?.Invoke(new GeometryInvalidateEventArgs(this, action, range));
        }
        public virtual void InvalidateControlPoints(GeometryInvalidateCause action)
        {
           _interpolatedCurve = null;
            ControlPointsInvalidated?.Invoke(new GeometryInvalidateEventArgs(this, action));
        }

        public abstract void SetControlPoint(int i, Point2d pt);
        /// <summary>
        /// Computed once by the base implementation and then reused until Invalidate sets the cache
        /// back to -1.
        /// </summary>
        public override double GetArcLength()
        {
            if (_arcLengthCache < 0)
            {
                _arcLengthCache = base.GetArcLength();
            }
            return _arcLengthCache;
        }

        protected bool HasValidCentroid => _hasValidCentroid;

        /// <summary>
        /// Computes the geometric centroid and caches it until the next invalidation.
        /// </summary>
        public override Point2d GetCentroid()
        {
            // Uses a separate flag rather than a sentinel value, since any point can be a real
            // centroid.
            if (!_hasValidCentroid)
            {
                _centroidCache = base.GetCentroid();
                _hasValidCentroid = true;
            }
            return _centroidCache;
        }

        /// <summary>
        /// Used to compute the bounds of a CurveGroup subclass.
        /// </summary>
        public override RectangularBounds GetBounds()
        {
            // Uses null as the unset marker, computing and storing the bounds on first use.
            return _boundsCache ?? (_boundsCache = base.GetBounds());
        }                
    }
}
