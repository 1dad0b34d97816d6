using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Mathematics
{
    /// <summary>
    /// A chain of cubic Beziers, each starting where the one before ends. Its control points are
    /// the start point followed by three points per segment; t runs evenly over the segments, so
    /// with n segments segment i covers [i/n, (i+1)/n].
    /// </summary>
    [Serializable]
    public class BezierGroup2d : Curve2d
    {
        protected List<Curve2d> _curves = new List<Curve2d>();

        protected BezierGroup2d()
        {
        }

        public BezierGroup2d(IEnumerable<Point2d> pts)
        {
            SetFromPoints(pts);
        }

        public BezierGroup2d(BezierGroup2d group)
            : base(group)
        {
            foreach (Curve2d c in group._curves)
                _curves.Add(c.Clone());
        }

        /// <summary>
        /// Rebuilds the segments from a start point and three points per segment; points left over
        /// at the end are ignored and a null list gives no segments.
        /// </summary>
        protected void SetFromPoints(IEnumerable<Point2d> pts)
        {
            _curves.Clear();
            if (pts != null)
            {
                Point2d[] p = pts.ToArray();
                for (int i = 0; i + 3 < p.Length; i += 3)
                    _curves.Add(new Bezier2d(p[i], p[i + 1], p[i + 2], p[i + 3]));
            }
            Invalidate();
        }

        public IEnumerable<Curve2d> Curves
        {
            get { return _curves; }
        }

        public override Curve2d Clone()
        {
            return new BezierGroup2d(this);
        }

        internal override void Reverse()
        {
            _curves.Reverse();
            foreach (Curve2d c in _curves)
                c.Reverse();
            Invalidate();
        }

        private LocalT LocalTVal(double t)
        {
            int n = _curves.Count;
            double s = Math.Max(0, Math.Min(1, t)) * n;
            int i = Math.Min(n - 1, (int)Math.Floor(s));
            return new LocalT(i, s - i);
        }

        public override Point2d AtT(double t)
        {
            LocalT lt = LocalTVal(t);
            return _curves[lt.Segment].AtT(lt.T);
        }

        public override Point2d TangentAtT(double t)
        {
            LocalT lt = LocalTVal(t);
            return _curves[lt.Segment].TangentAtT(lt.T);
        }

        public override RoCValue CurvaturePair(double t)
        {
            LocalT lt = LocalTVal(t);
            return _curves[lt.Segment].CurvaturePair(lt.T);
        }

        public override double[] RootsY(Interval<double> I, double Y)
        {
            List<double> roots = new List<double>();
            int n = _curves.Count;
            for (int i = 0; i < n; i++)
            {
                foreach (double t in _curves[i].RootsY(Interval<double>.Closed(0, 1), Y) ?? new double[0])
                {
                    double global = (i + t) / n;
                    // A root on a joint is found by both neighbours; it is kept once.
                    if (I.Contains(global) && !roots.Any(r => Math.Abs(r - global) < Vals.PerfectMatch))
                        roots.Add(global);
                }
            }
            return roots.ToArray();
        }

        public override IEnumerable<Point2d> ControlPoints
        {
            get
            {
                for (int i = 0; i < BezierPointCount; i++)
                    yield return BezierPoint(i);
            }
        }

        public override int GetControlPointCount()
        {
            return BezierPointCount;
        }

        public override Point2d GetControlPoint(int i)
        {
            return BezierPoint(i);
        }

        /// <summary>A joint is shared by two segments and moves in both.</summary>
        public override void SetControlPoint(int i, Point2d pt)
        {
            if (i < 0 || i >= BezierPointCount)
                throw new ArgumentOutOfRangeException("i", i, "Control Point out of range");
            if (i == 0)
                _curves[0].SetControlPoint(0, pt);
            else
            {
                int seg = (i - 1) / 3;
                _curves[seg].SetControlPoint((i - 1) % 3 + 1, pt);
                if (i % 3 == 0 && seg + 1 < _curves.Count)
                    _curves[seg + 1].SetControlPoint(0, pt);
            }
            Invalidate();
        }

        public override bool Transform(ITransform2d tm)
        {
            foreach (Curve2d c in _curves)
                c.Transform(tm);
            Invalidate();
            return true;
        }

        protected override void SplitCore(IEnumerable<double> tvals, List<Curve2d> curves)
        {
            double last = 0;
            foreach (double t in tvals)
            {
                curves.Add(Piece(last, t));
                last = t;
            }
        }

        /// <summary>The part of the chain between two t values, as a chain of its own.</summary>
        private BezierGroup2d Piece(double t0, double t1)
        {
            BezierGroup2d piece = new BezierGroup2d();
            LocalT a = LocalTVal(t0), b = LocalTVal(t1);
            for (int i = a.Segment; i <= b.Segment; i++)
            {
                double from = i == a.Segment ? a.T : 0;
                double to = i == b.Segment ? b.T : 1;
                if (to <= from)
                    continue;
                Curve2d c = _curves[i];
                if (from > 0)
                    c = c.Split(new[] { from })[1];
                if (to < 1)
                    c = c.Split(new[] { (to - from) / (1 - from) })[0];
                piece._curves.Add(c);
            }
            return piece;
        }

        private int BezierPointCount
        {
            get { return _curves.Count == 0 ? 0 : _curves.Count * 3 + 1; }
        }

        private Point2d BezierPoint(int i)
        {
            if (i == 0)
                return _curves[0].GetControlPoint(0);
            return _curves[(i - 1) / 3].GetControlPoint((i - 1) % 3 + 1);
        }
    }
}
