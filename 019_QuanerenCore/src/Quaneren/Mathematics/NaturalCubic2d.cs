/*
 * Stores a piecewise cubic 2D curve as four parallel coefficient lists, one entry per segment.
 * Segment i is A[i]t³ + B[i]t² + C[i]t + D[i] for local t from 0 to 1. LocalTVal turns a global t
 * into a segment and a local t. The point, derivative and curvature methods then take that pair
 * and index the lists. LoadFromBez fills the lists from a chain of cubic Bezier control points.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.Mathematics
{
    class NaturalCubic2d : Parametric2d
    {
        /// <summary>
        /// Index i across A, B, C and D gives the coefficients of one segment, so all four lists
        /// must always be added to and cleared together.
        /// </summary>
        protected Poly2d A = new Poly2d();
        protected Poly2d B = new Poly2d();
        protected Poly2d C = new Poly2d();
        protected Poly2d D = new Poly2d();

        public NaturalCubic2d()
        {

        }

        private void LoadFromBez(IEnumerable<Point2d> pts)
        {
            Clear();
            Point2d[] vals = new Point2d[4];
            Point2d a, b, c, d;

            // Consumes control points four at a time. The last point of each segment is reused as
            // the first of the next, so 4 + 3k points give k + 1 segments. Trailing points that do
            // not complete a segment are dropped.
            int n = 0;
            foreach (Point2d p in pts)
            {
                vals[n++] = p;
                if (n == 4)
                {
                    a = vals[0];
                    b = vals[1];
                    c = vals[2];
                    d = vals[3];

                    // This is the Bernstein form a(1-t)³ + 3b t(1-t)² + 3c t²(1-t) + d t³ expanded
                    // into powers of t. At t = 0 it gives a, and at t = 1 the sum A+B+C+D reduces
                    // to d.
                    AddSegment(b * 3 - c * 3 + d - a, // A
                                a * 3 - b * 6 + c * 3, // B
                                b * 3 - a * 3, // C
                                a); // D

                    vals[0] = vals[3];
                    n = 1;
                }
            }
        }

        public virtual void Clear()
        {
            A.Clear();
            B.Clear();
            C.Clear();
            D.Clear();
        }

        private void AddSegment(Point2d a, Point2d b, Point2d c, Point2d d)
        {
            A.Add(a);
            B.Add(b);
            C.Add(c);
            D.Add(d);
        }

        public int Size { get { return A.Count; } }

        public override double TValS()
        {
            return 0;
        }

        public override double TValE()
        {
            // Parameter t runs from 0 to Size, one unit per segment; an empty curve gives 0.
            return Size;
        }

        /// <summary>
        /// The integer part selects the segment and the fraction is the local t, e.g. 2.25 gives
        /// segment 2 at 0.25; t = Size gives the last segment at 1.
        /// </summary>
        public override LocalT LocalTVal(double t)
        {
            double f = Math.Floor(t);
            if (f == Size && Size > 0)
                f = Size - 1;
            return new LocalT((int)f, t - f);
        }

        public override int SegS()
        {
            return 0;
        }

        public override int SegE()
        {
            // An empty curve gives -1, so a loop from SegS to SegE runs no times.
            return Size - 1;
        }

        public override Point2d PtAtTVal(double t, int i)
        {
            return (A[i] * (t * t * t)) + (B[i] * (t * t)) + (C[i] * t) + D[i];
        }

        public override Point2d dPdt(double t, int i)
        {
            return (A[i] * (t * t * 3)) + (B[i] * (t * 2)) + C[i]; ;
        }

        public override Point2d dPd2t(double t, int i)
        {
            return (A[i] * (t * 6)) + (B[i] * 2);
        }

        /// <summary>
        /// Signed curvature (x'y'' − y'x'') / |P'|³ with P' = 3At² + 2Bt + C and P'' = 6At + 2B.
        /// Where P' is zero, the division gives infinity or NaN.
        /// </summary>
        public override double Curvature(double t, int i)
        {
            double tt = t * t;
            // = dP/dt = 3at2 + 2bt + c
            double x = (3 * A[i].X * tt) + 2 * (B[i].X * t) + C[i].X;
            double y = (3 * A[i].Y * tt) + 2 * (B[i].Y * t) + C[i].Y;
            double cross = x * ((6 * A[i].Y * t) + 2 * (B[i].Y)) - y * ((6 * A[i].X * t) + 2 * (B[i].X));
            double divisor = Math.Pow(x * x + y * y, 1.5);
            return cross / divisor;
        }
        /// <summary>
        /// The reciprocal of Curvature with the same sign. A segment with no turning has cross 0,
        /// so the radius is infinite.
        /// </summary>
        public override double RadiusOfCurvature(double t, int i)
        {
            double tt = t * t;
            // = dP/dt = 3at2 + 2bt + c
            double _x = (3 * A[i].X * tt) + 2 * (B[i].X * t) + C[i].X;
            double _y = (3 * A[i].Y * tt) + 2 * (B[i].Y * t) + C[i].Y;
            double cross = _x * ((6 * A[i].Y * t) + 2 * (B[i].Y)) - _y * ((6 * A[i].X * t) + 2 * (B[i].X));
            double divisor = Math.Pow(_x * _x + _y * _y, 1.5);
            return divisor / cross;
        }
        public override double dRoCdt(double t, int i)
        {
            double tt = t * t;
            // Differentiates R = |P'|³ / (P'×P'') by the quotient rule. These cross products let
            // P'×P'' be written as a quadratic in t.
            double BcrossA = B[i].Cross(A[i]);
            double CcrossA = C[i].Cross(A[i]);
            double CcrossB = C[i].Cross(B[i]);

            // x1x1 and x1x2 are the x and y parts of P', and x1x3 is |P'|³, the numerator of R.
            double x1x1 = (3 * A[i].X) * tt + (2 * B[i].X) * t + C[i].X;
            double x1x2 = (3 * A[i].Y) * tt + (2 * B[i].Y) * t + C[i].Y;
            double x1x3 = Math.Pow(x1x1 * x1x1 + x1x2 * x1x2, 1.5);

            // x2x1 is P'×P'' expanded: 6(B×A)t² + 6(C×A)t + 2(C×B). The terms in A×A and B×B
            // vanish.
            double x2x1 = (6 * BcrossA) * tt + (6 * CcrossA) * t + 2 * CcrossB;
            // This is −N·D′/D², using D′ = 12(B×A)t + 6(C×A).
            double num2 = -((12 * BcrossA) * t + (6 * CcrossA)) * x1x3 / (x2x1 * x2x1);

            // This is N′/D, where d|P'|³/dt = 3|P'|(P'·P'').
            double num3 = (3 * Math.Sqrt(x1x1 * x1x1 + x1x2 * x1x2) * (x1x1 * ((6 * A[i].X) * t + 2 * B[i].X) + x1x2 * ((6 * (A[i].Y)) * t + 2 * (B[i].Y)))) / x2x1;

            return num2 + num3;
        }
    }
}
