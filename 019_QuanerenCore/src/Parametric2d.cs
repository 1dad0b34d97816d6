/*
 * Evaluates the first derivative of piecewise cubic 2d curves at a global parameter t. The base
 * class maps t to a segment index and a local parameter through LocalTVal, then evaluates that
 * segment's derivative. NaturalCubic2d stores each segment as power-basis coefficients in four
 * parallel lists and gives each segment one unit of t. CallabexCubic2d keeps the same coefficients
 * but finds segments in a list of breakpoint t values.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Geometry;

// ReSharper disable once CheckNamespace
namespace Quaneren.Core
{
    public abstract class Parametric2d
    {
        public virtual Point2d dPdt(double t)
        {
            LocalT loc = LocalTVal(t);
            return dPdt(loc.T, loc.Segment);
        }

        public abstract LocalT LocalTVal(double t);

        public abstract Point2d dPdt(double t, int i);
    }

    /// <summary>2d natural cubic spline (piecewise form)</summary>
    public class NaturalCubic2d : Parametric2d
    {
        /// <summary>
        /// _a to _d hold the t³, t², t and constant coefficients of segment i; all four lists must
        /// stay the same length because Size reads only _a.
        /// </summary>
        protected List<Point2d> _a = new List<Point2d>();

        protected List<Point2d> _b = new List<Point2d>();

        protected List<Point2d> _c = new List<Point2d>();
        protected List<Point2d> _d = new List<Point2d>();

        public NaturalCubic2d()
        {
        }

        /// <summary>
        /// Points are read as cubic Bézier control points with shared ends: the first segment takes
        /// points 0–3 and each later one reuses the previous last point plus three new ones, so 7
        /// points give 2 segments, points that do not complete a group (the 5th and 6th of 6) are
        /// dropped, and fewer than 4 give none.
        /// </summary>
        public NaturalCubic2d(IEnumerable<Point2d> pts)
        {
            var arr = new Point2d[4];
            var index = 0;

            foreach (var pt in pts)
            {
                arr[index++] = pt;
                if (index != 4)
                {
                    continue;
                }

                var pt0 = arr[0];
                var pt1 = arr[1];
                var pt2 = arr[2];
                var pt3 = arr[3];

                // These are the power-basis coefficients of the Bézier polynomial, so the segment
                // runs from pt0 at t = 0 to pt3 at t = 1.
                AddSegment(
                    pt1*3d - pt2*3d + pt3 - pt0,
                    pt0*3d - pt1*6d + pt2*3d,
                    pt1*3d - pt0*3d,
                    pt0
                );
                arr[0] = arr[3];
                index = 1;
            }
        }


        /// <summary>
        ///     Clears this instance.
        /// </summary>
        public virtual void Clear()
        {
            _a.Clear();
            _b.Clear();
            _c.Clear();
            _d.Clear();
        }


        private void AddSegment(Point2d a, Point2d b, Point2d c, Point2d d)
        {
            _a.Add(a);
            _b.Add(b);
            _c.Add(c);
            _d.Add(d);
        }


        /// <summary>
        ///     Gets the number of segments
        /// </summary>
        /// <value>The size.</value>
        public int Size => _a.Count;


        /// <summary>
        ///     Get local t and segment for t value
        /// </summary>
        public override LocalT LocalTVal(double t)
        {
            var i = Math.Floor(t);
            // Keeps t exactly at the end inside the last segment: with Size 2, t = 2 becomes
            // segment 1 at local t 1; any other t must lie in 0..Size for dPdt to index inside the
            // lists.
            if (i == Size && Size > 0)
            {
                i = Size - 1;
            }
            return new LocalT((int) i, t - i);
        }

        public override Point2d dPdt(double t, int i)
        {
            // Derivative of a t³ + b t² + c t + d, so _d plays no part here.
            return _a[i]*t*t*3d + _b[i]*t*2d + _c[i];
        }
    }

    /// <summary>Natural Cubic 2d spline that has custom tracking for t</summary>
    public class CallabexCubic2d : NaturalCubic2d
    {
        /// <summary>
        /// Entry k is the global t where segment k starts and entry k+1 where it ends, so the list
        /// holds Size + 1 values beginning with 0.
        /// </summary>
        private readonly List<double> _tValues = new List<double>();

        public CallabexCubic2d()
        {
            _tValues.Add(0.0);
        }

        /// <summary>
        /// The base constructor adds segments through its own AddSegment, so _tValues is filled
        /// here with one unit of t per segment.
        /// </summary>
        public CallabexCubic2d(IEnumerable<Point2d> pts)
            : base(pts)
        {
            _tValues.Add(0.0);
            for (var s = 1; s <= Size; s++)
            {
                _tValues.Add(s);
            }
        }

        public override void Clear()
        {
            base.Clear();
            _tValues.Clear();
            _tValues.Add(0.0);
        }

        /// <summary>
        /// tValue is the global t where the new segment ends; values must increase for the binary
        /// search in LocalTVal.
        /// </summary>
        public void AddSegment(Point2d a, Point2d b, Point2d c, Point2d d, double tValue)
        {
            _a.Add(a);
            _b.Add(b);
            _c.Add(c);
            _d.Add(d);
            _tValues.Add(tValue);
        }

        #region implementation Parametric2d

        public override LocalT LocalTVal(double t)
        {
            int mid;
            int lo = 0; //known less than t
            int hi = _tValues.Count - 1; //assumed greater than t
            // Narrows to adjacent breakpoints with _tValues[lo] ≤ t < _tValues[hi]; for
            // breakpoints 0, 2, 5 and t = 3, mid 1 holds 2 ≤ 3, so lo = 1 and hi = 2.
            while (hi - lo > 1)
            {
                mid = (hi + lo) >> 1;
                if (_tValues[mid] > t)
                {
                    hi = mid;
                }
                else
                {
                    lo = mid;
                }
            }

            //final index is low since it is known low
            int index = lo;

            // Continuing the example, (3 − 2) / (5 − 2) gives local t 1/3; t at the last
            // breakpoint gives 1 on the last segment.
            double localT = (t - _tValues[lo])/(_tValues[hi] - _tValues[lo]);
            // 0/0 occurs when t equals two equal breakpoints, such as an empty spline (single
            // breakpoint 0) at t = 0, and becomes local t 0.
            if (double.IsNaN(localT))
            {
                return new LocalT(index, 0.0);
            }

            return new LocalT(index, localT);
        }

        #endregion
    }
}
