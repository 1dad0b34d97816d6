/*
 * Holds a piecewise cubic curve whose segments may cover parameter spans of different lengths. The
 * tvals list stores the cumulative breakpoints, starting at 0 and gaining one per AddSegment call.
 * LocalTVal binary-searches these breakpoints to turn a global t into a segment index and a
 * fraction. The inherited methods then evaluate that segment.
 */
using System.Collections.Generic;

namespace Quaneren.Mathematics
{
    class CallabexCubic2d : NaturalCubic2d
    {
        private List<double> tvals = new List<double>();

        public CallabexCubic2d()
        {
            // Seeds the start breakpoint so tvals holds one more entry than the segments added
            // through AddSegment; Clear restores the same state.
            tvals.Add(0);
        }

        public override void Clear()
        {
            base.Clear();
            tvals.Clear();
            tvals.Add(0);
        }

        public void AddSegment(Point2d a, Point2d b, Point2d c, Point2d d, double tval)
        {
            A.Add(a);
            B.Add(b);
            C.Add(c);
            D.Add(d);
            tvals.Add(tval);
        }

        public override double TValS()
        {
            return 0;
        }

        public override double TValE()
        {
            return tvals[tvals.Count - 1];
        }

        public override LocalT LocalTVal(double t)
        {
            int mid;
            int s = 0, e = tvals.Count - 1;
            // Narrows s and e until they are adjacent breakpoints with tvals[s] <= t. For example,
            // with tvals {0, 2, 5} and t = 3, mid 1 gives s = 1, so the result is segment 1 at
            // (3-2)/(5-2) = 0.333.
            while (e - s > 1)
            {
                mid = (e + s) >> 1;
                if (tvals[mid] > t)
                    e = mid;
                else
                    s = mid;
            }

            int seg = s;
            double lt = (t - tvals[s]) / (tvals[e] - tvals[s]);
            // A zero-width span, such as t = 0 with only the initial breakpoint, gives 0/0, which
            // maps to local t 0.
            if (double.IsNaN(lt))
                return new LocalT(seg, 0);
            else
                return new LocalT(seg, lt);
                
        }
    }
}
