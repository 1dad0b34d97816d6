using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Mathematics
{
    /// <summary>
    /// Base of the old generation's mutable curves (arcs, circles, ellipses, Beziers, lines and
    /// splines): a curve runs from t = 0 to t = 1, is edited through its control points and tells
    /// its listeners through Invalidated when it changes.
    /// </summary>
    [Serializable]
    public abstract class Curve2d : IControlPoints, IMinMaxable
    {
        /// <summary>Polyline cached by GetInterpolatedCurve and the error it was made with.</summary>
        [NonSerialized] protected Poly2d _polyInterp;
        [NonSerialized] protected double _dInterpErr = double.MaxValue;
        [NonSerialized] private MinMax _mmCache;

        /// <summary>Default tolerance for the polyline behind lengths, bounds and distances.</summary>
        protected const double InterpolationTolerance = Vals.tolInterpolate;

        [field: NonSerialized]
        public event CurveInvalidated Invalidated;

        protected Curve2d()
        {
        }

        protected Curve2d(Curve2d curve)
        {
        }

        public abstract Curve2d Clone();

        internal abstract void Reverse();

        public abstract double[] RootsY(Interval<double> I, double Y);

        public abstract Point2d AtT(double t);

        public abstract void SetControlPoint(int i, Point2d pt);

        public abstract Point2d GetControlPoint(int i);

        public abstract int GetControlPointCount();

        public abstract RoCValue CurvaturePair(double t);

        /// <summary>Appends the pieces of the curve between the given ascending t values.</summary>
        protected abstract void SplitCore(IEnumerable<double> tvals, List<Curve2d> curves);

        public virtual IEnumerable<Point2d> ControlPoints
        {
            get
            {
                for (int i = 0; i < GetControlPointCount(); i++)
                    yield return GetControlPoint(i);
            }
        }

        public virtual Point2d Start
        {
            get { return AtT(0); }
            set { SetControlPoint(0, value); }
        }

        public virtual Point2d End
        {
            get { return AtT(1); }
            set { SetControlPoint(GetControlPointCount() - 1, value); }
        }

        /// <summary>Roots in x: the curve is mirrored about y = x and its roots in y are taken.</summary>
        public virtual double[] RootsX(Interval<double> I, double X)
        {
            Curve2d mirrored = Clone();
            for (int i = 0; i < mirrored.GetControlPointCount(); i++)
            {
                Point2d pt = mirrored.GetControlPoint(i);
                mirrored.SetControlPoint(i, new Point2d(pt.Y, pt.X));
            }
            return mirrored.RootsY(I, X) ?? new double[0];
        }

        /// <summary>Moves every control point through the transform.</summary>
        public virtual bool Transform(ITransform2d tm)
        {
            for (int i = 0; i < GetControlPointCount(); i++)
                SetControlPoint(i, tm.Transform(GetControlPoint(i)));
            Invalidate();
            return true;
        }

        public virtual double ArcLength
        {
            get { return GetInterpolatedCurve(InterpolationTolerance).ArcLength; }
        }

        /// <summary>Length from the start to t, summed over chords no longer than deltaMax in t.</summary>
        public virtual double ArcLengthAtT(double t, double deltaMax)
        {
            int n = Math.Max(1, (int)Math.Ceiling(Math.Abs(t) / Math.Max(deltaMax, 1e-6)));
            double length = 0;
            Point2d last = AtT(0);
            for (int i = 1; i <= n; i++)
            {
                Point2d pt = AtT(t * i / n);
                length += last.DistanceTo(pt);
                last = pt;
            }
            return length;
        }

        /// <summary>The t at which the arc length from the start reaches d.</summary>
        public virtual double TAtDistance(double d)
        {
            Poly2d poly = GetInterpolatedCurve(InterpolationTolerance);
            double total = poly.ArcLength;
            if (total == 0)
                return 0;
            return d / total;
        }

        /// <summary>Unit tangent from a central difference around t.</summary>
        public virtual Point2d TangentAtT(double t)
        {
            const double h = 1e-6;
            double t0 = Math.Max(0, t - h), t1 = Math.Min(1, t + h);
            return (AtT(t1) - AtT(t0)).Unit();
        }

        /// <summary>The feet of the perpendiculars from pt onto the curve's polyline.</summary>
        public virtual Point2d[] PerpendicularPoints(Point2d pt)
        {
            List<Point2d> feet = new List<Point2d>();
            foreach (Line2d seg in GetInterpolatedCurve(InterpolationTolerance).Segments)
            {
                Point2d v = seg.V;
                double len2 = v.Dot(v);
                if (len2 == 0)
                    continue;
                double f = (pt - seg.A).Dot(v) / len2;
                if (f >= 0 && f <= 1)
                    feet.Add(seg.A + v * f);
            }
            return feet.ToArray();
        }

        public virtual double DistanceTo(Point2d pt)
        {
            return GetInterpolatedCurve(InterpolationTolerance).DistanceTo(pt);
        }

        public Poly2d GetInterpolatedCurve(double dMaxError)
        {
            return GetInterpolatedCurve(dMaxError, false);
        }

        /// <summary>
        /// A polyline within dMaxError of the curve: the parameter range is halved until the chord
        /// of every piece stays within the error at its middle. The result is cached.
        /// </summary>
        public virtual Poly2d GetInterpolatedCurve(double dMaxError, bool bForceNew)
        {
            if (_polyInterp == null || bForceNew || _dInterpErr > dMaxError)
            {
                Poly2d poly = new Poly2d();
                poly.Add(AtT(0));
                Subdivide(0, 1, AtT(0), AtT(1), dMaxError, 0, poly);
                _polyInterp = poly;
                _dInterpErr = dMaxError;
            }
            return _polyInterp;
        }

        private void Subdivide(double t0, double t1, Point2d p0, Point2d p1, double dMaxError, int depth, Poly2d poly)
        {
            double tm = (t0 + t1) / 2;
            Point2d pm = AtT(tm);
            // At least a few levels are always made, so a curve whose middle lies on its chord
            // (an S shape) is still followed.
            if (depth < 12 && (depth < 3 || pm.DistanceToLine(p0, p1) > dMaxError))
            {
                Subdivide(t0, tm, p0, pm, dMaxError, depth + 1, poly);
                Subdivide(tm, t1, pm, p1, dMaxError, depth + 1, poly);
            }
            else
                poly.Add(p1);
        }

        /// <summary>Cuts the curve at the given t values (ascending, between 0 and 1).</summary>
        public List<Curve2d> Split(IEnumerable<double> tvals)
        {
            List<double> ts = tvals.Where(t => t > 0 && t < 1).OrderBy(t => t).ToList();
            ts.Add(1);
            List<Curve2d> curves = new List<Curve2d>();
            SplitCore(ts, curves);
            return curves;
        }

        /// <summary>Splits the curve at the vertical line x into the pieces left and right of it.</summary>
        public void SplitX(double x, ICollection<Curve2d> left, ICollection<Curve2d> right)
        {
            double[] roots = RootsX(Interval<double>.Open(0, 1), x) ?? new double[0];
            foreach (Curve2d piece in Split(roots))
            {
                if (piece.AtT(0.5).X < x)
                    left.Add(piece);
                else
                    right.Add(piece);
            }
        }

        public MinMax MinMax
        {
            get
            {
                if (_mmCache == null)
                    _mmCache = new MinMax(GetInterpolatedCurve(InterpolationTolerance));
                return _mmCache;
            }
        }

        /// <summary>Drops the cached polyline and bounds and tells the listeners.</summary>
        public virtual void Invalidate()
        {
            InvalidateControlPoints(CurveInvalidateCause.Full);
        }

        protected void InvalidateControlPoints(CurveInvalidateCause cause)
        {
            InvalidateControlPoints(cause, Interval<int>.Closed(0, Math.Max(0, GetControlPointCount() - 1)));
        }

        protected void InvalidateControlPoints(CurveInvalidateCause cause, Interval<int> points)
        {
            _polyInterp = null;
            _dInterpErr = double.MaxValue;
            _mmCache = null;
            CurveInvalidated handler = Invalidated;
            if (handler != null)
                handler(new CurveInvalidateEventArgs(this, cause, points));
        }
    }
}
