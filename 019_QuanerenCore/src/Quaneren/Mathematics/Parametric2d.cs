/*
 * An abstract 2D curve made of segments, where LocalTVal maps a global parameter t to a segment
 * index and a local t. Each single-argument evaluator forwards to the abstract per-segment
 * version. Subclasses supply the t range, the segment range and the per-segment point, derivative
 * and curvature formulas. On top of these, the base class adds a sampled search for the smallest
 * radius of curvature.
 */
using System;
using Quaneren.Core;

namespace Quaneren.Mathematics
{
    abstract class Parametric2d
    {
        #region constructor
        protected Parametric2d() { }
        #endregion

        #region abstract methods

        public abstract double TValS(); // start t
        public abstract double TValE(); // end t

        public abstract LocalT LocalTVal(double t);
        public abstract int SegS(); // start segment
        public abstract int SegE(); // end segment

        public abstract Point2d PtAtTVal(double t, int i);
        public abstract Point2d dPdt(double t, int i);
        public abstract Point2d dPd2t(double t, int i);

        public abstract double Curvature(double t, int i);
        public abstract double RadiusOfCurvature(double t, int i);
        public abstract double dRoCdt(double t, int i);
        #endregion

        #region virtual methods
        public virtual Point2d PtAtTVal(double t)
        {
            LocalT lt = LocalTVal(t);
            return PtAtTVal(lt.T, lt.Segment);
        }

        public virtual Point2d dPdt(double t)
        {
            LocalT lt = LocalTVal(t);
            return dPdt(lt.T, lt.Segment);
        }

        public virtual Point2d dPd2t(double t)
        {
            LocalT lt = LocalTVal(t);
            return dPd2t(lt.T, lt.Segment);
        }

        public virtual double Curvature(double t)
        {
            LocalT lt = LocalTVal(t);
            return Curvature(lt.T, lt.Segment);
        }

        public virtual double RadiusOfCurvature(double t)
        {
            LocalT lt = LocalTVal(t);
            return RadiusOfCurvature(lt.T, lt.Segment);
        }

        public virtual double dRoCdt(double t)
        {
            LocalT lt = LocalTVal(t);
            return dRoCdt(lt.T, lt.Segment);
        }

        /// <summary>
        /// Runs MinRadius(i) for each segment from SegS through SegE inclusive and keeps the result
        /// with the smallest absolute value, sign kept. If SegS exceeds SegE, it returns
        /// double.MaxValue.
        /// </summary>
        public virtual double MinRadius()
        {
            double minRadius = double.MaxValue;
            for (int i = SegS(); i <= SegE(); i++)
            {
                double rad = MinRadius(i);
                if (Math.Abs(rad) < Math.Abs(minRadius))
                    minRadius = rad;
            }
            return minRadius;
        }

        /// <summary>
        /// Samples local t from 0 in steps of 0.01 while t &lt; 1, which gives about 100 samples,
        /// and t = 1 itself is never evaluated. A minimum lying between samples is approximated by
        /// the nearest sample. Comparing by absolute value lets a negative radius win while keeping
        /// its sign.
        /// </summary>
        public virtual double MinRadius(int i)
        {
            double minRadius = double.MaxValue;
            double step = .01;
            for (double t = 0; t < 1; t += step)
            {
                double rad = RadiusOfCurvature(t, i);
                if (Math.Abs(rad) < Math.Abs(minRadius))
                    minRadius = rad;
            }
            return minRadius;
        }

        #endregion
    }
}
