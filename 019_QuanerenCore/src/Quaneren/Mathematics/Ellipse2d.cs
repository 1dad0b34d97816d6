/*
 * Represents an elliptical arc given by center, semi-axes A and B, rotation, start angle and
 * signed sweep, all angles being parametric. P_e maps a parametric angle to a point, and a curve
 * parameter t from 0 to 1 maps linearly onto the sweep. Every property setter calls Invalidate
 * when its value changes, which drops the cached unit-circle transforms. RootsY uses ToUnitCircle
 * to turn line intersection into a quadratic, and GetInterpolatedCurve caches its polygon together
 * with the tolerance it was built for.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.Mathematics
{
    public class Ellipse2d : Curve2d
    {
        public Ellipse2d(Point2d center, double a, double b, double rotation, double start, double sweep)
        {
            Center = center;
            Rotation = rotation;
            A = a;
            B = b;
            StartAngle = start;
            SweepAngle = sweep;
        }

        public Ellipse2d(Ellipse2d ellipse)
            : this(ellipse.Center, ellipse.A, ellipse.B, ellipse.Rotation, ellipse.StartAngle, ellipse.SweepAngle)
        {
        }

        public override Curve2d Clone()
        {
            return new Ellipse2d(this);
        }

        internal override void Reverse()
        {
            // Reversal goes through IsCounterClockwise, which swaps the arc's ends and negates the
            // sweep.
            IsCounterClockwise = !IsCounterClockwise;
        }

        public override double[] RootsY(Interval<double> I, double Y)
        {
            // A horizontal line through (0, Y) and (1, Y) is mapped into the space where the
            // ellipse is the unit circle. Its hits then satisfy |A + V·s|² = 1, whose quadratic
            // coefficients are passed below.
            Line2d Lhoz = new Line2d(0, Y, 1, Y);
            ITransform2d tmInv = ToUnitCircle;
            Lhoz = tmInv.Transform(Lhoz);

            double[] d1 = CallabexMath.QuadradicFormula(Lhoz.A.X * Lhoz.A.X + Lhoz.A.Y * Lhoz.A.Y - 1,
                                                   2 * (Lhoz.A.X * Lhoz.V.X + Lhoz.A.Y * Lhoz.V.Y),
                                                   Lhoz.V.X * Lhoz.V.X + Lhoz.V.Y * Lhoz.V.Y);

            List<double> list = new List<double>();

            for (int d1i = 0; d1i < d1.Length; d1i++)
            {
                // pt lies in unit-circle space, where rotation and axis scaling are removed, so
                // pt.Angle is the parametric angle of the hit.
                Point2d pt = Lhoz.A + Lhoz.V * d1[d1i];
                // Converts the hit angle to a curve parameter, 0 at the start and 1 at the end of
                // the sweep. The angle is first taken within one turn from StartAngle in the
                // sweep's direction, since pt.Angle only runs from -π to π.
                double dDelta = ((pt.Angle - StartAngle) % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);
                // For example, start 0 and sweep π/2 with a hit at π/4 give Theta 0.5. Start 0 and
                // sweep −π/2 with a hit at −π/4 give dDelta 7π/4, shifted to −π/4, so Theta is
                // again 0.5.
                double Theta = (SweepAngle < 0 && dDelta > 0 ? dDelta - 2 * Math.PI : dDelta) / SweepAngle;

                if (I.Contains(Theta)) list.Add(Theta);
            }

            return list.ToArray();
        }

        #region Interpolation

        public override Poly2d GetInterpolatedCurve(double dMaxError, bool bForceNew)
        {
            // The cached polygon is reused unless none exists, a rebuild is forced, or it was
            // built with a coarser tolerance than requested.
            if (_polyInterp == null || bForceNew || _dInterpErr > dMaxError)
            {
                // Both limits are angular steps whose chord deviates by dMaxError from a circle of
                // that radius, since π − 2·asin(1 − e/B) equals 2·acos(1 − e/B). For A = 1 and e =
                // 0.05, dOuter is about 0.635 rad, roughly ten steps per turn. dMaxError must stay
                // within 2|A| and 2|B| for the arguments to stay in the domain of asin and acos.
                double dInner = Math.PI - 2 * Math.Asin(1 - dMaxError / Math.Abs(B));
                double dOuter = 2 * Math.Acos(1 - dMaxError / Math.Abs(A));

                Poly2d poly = new Poly2d();

                double dHalfPi = Math.PI / 2;

                double dTheta = StartAngle;
                while (true)
                {
                    poly.Add(P_e(dTheta));

                    double t;

                    // t runs from 0 at the axis at angle 0 to 1 at 90 degrees within each
                    // quadrant, so the step blends linearly between the outer and inner limits.
                    // The quadrant is found from the angle taken within 0 to 2π.
                    double dQuad = (dTheta % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);
                    // Example: dQuad = 5π/4 falls in quadrant III and gives t = 2.5 − 2 = 0.5, a
                    // step halfway between both limits.
                    if (dQuad > 3 * dHalfPi) t = 4 - dQuad / dHalfPi;       //Quad-IV
                    else if (dQuad > Math.PI) t = dQuad / dHalfPi - 2;      //Quad-III
                    else if (dQuad > dHalfPi) t = 2 - dQuad / dHalfPi;      //Quad-II
                    else t = dQuad / dHalfPi;                              //Quad-I

                    double dErr = t * (dInner - dOuter) + dOuter;

                    // Steps follow the sign of the sweep, so a negative sweep walks backwards from
                    // StartAngle.
                    dTheta += SweepAngle < 0 ? -dErr : dErr;

                    if (dTheta == StartAngle + SweepAngle)
                    {
                        break; //Exactly at StopAngle
                    }

                    // On overshoot the exact end point is added instead of the overshooting one,
                    // then the loop stops.
                    if (SweepAngle < 0 ? dTheta < StartAngle + SweepAngle : dTheta > StartAngle + SweepAngle)
                    {
                        poly.Add(P_e(StartAngle + SweepAngle));
                        break;
                    }
                }

                _polyInterp = poly;
                _dInterpErr = dMaxError;
            }

            return _polyInterp;
        }

        #endregion

        public override Point2d AtT(double t)
        {
            // t is linear in parametric angle, not arc length; with start 0 and sweep π, t = 0.5
            // gives angle π/2, the BPoint direction.
            return P_e(StartAngle + SweepAngle * t);
        }

        #region Control Points

        public override void SetControlPoint(int i, Point2d pt)
        {
            // Index 0 moves the center; indices 1 and 2 set A or B to the dragged point's distance
            // from the center, while rotation stays unchanged.
            switch (i)
            {
                case 0:
                    Center = pt;
                    break;
                case 1:
                    A = (pt - Center).Abs();
                    break;
                case 2:
                    B = (pt - Center).Abs();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("i", i, "Control point.");
            }
        }

        public override Point2d GetControlPoint(int i)
        {
            switch (i)
            {
                case 0:
                    return Center;
                case 1:
                    // APoint and BPoint are the ends of the two axes at parametric angles 0 and
                    // π/2.
                    return APoint;
                case 2:
                    return BPoint;
                default:
                    throw new ArgumentOutOfRangeException("i", i, "Control point.");
            }
        }

        public override int GetControlPointCount()
        {
            return 3;
        }

        #endregion

        public override RoCValue CurvaturePair(double t)
        {
            RoCValue roc = new RoCValue();

            double dTheta = StartAngle + SweepAngle * t;
            double dPhi = dTheta;
            double dSin = Math.Sin(dPhi);
            double dCos = Math.Cos(dPhi);

            // Num simplifies to A·B and Denom to (A²·sin²θ + B²·cos²θ)^(3/2), the ellipse's
            // curvature at θ. For a circle with A = B = r this gives r²/r³ = 1/r.
            roc.Num = A * dSin * B * dSin + A * dCos * B * dCos;

            double dSum = A * dSin * A * dSin + B * dCos * B * dCos;
            roc.Denom = Math.Sqrt(dSum * dSum * dSum);

            return roc;
        }

        #region Ellipse Properties

        Point2d _center;
        public Point2d Center
        {
            get { return _center; }
            set
            {
                // Equal values are skipped so unchanged sets do not drop the cached transforms or
                // polygon.
                if (_center != value)
                {
                    _center = value;
                    Invalidate();
                }
            }
        }
        
        double _rotation;
        public double Rotation
        {
            get { return _rotation; }
            set
            {
                if (_rotation != value)
                {
                    _rotation = value;
                    Invalidate();
                }
            }
        }

        double _a;
        public double A
        {
            get { return _a; }
            set
            {
                if (_a != value)
                {
                    _a = value;
                    Invalidate();
                }
            }
        }

        double _b;
        public double B
        {
            get { return _b; }
            set
            {
                if (_b != value)
                {
                    _b = value;
                    Invalidate();
                }
            }
        }

        double _startAngle;
        public double StartAngle
        {
            get { return _startAngle; }
            set
            {
                if (_startAngle != value)
                {
                    _startAngle = value;
                    Invalidate();
                }
            }
        }

        double _sweepAngle;
        public double SweepAngle
        {
            get { return _sweepAngle; }
            set
            {
                if (_sweepAngle != value)
                {
                    _sweepAngle = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Determines arc direction
        /// </summary>
        public bool IsCounterClockwise
        {
            // Reports true only for a negative sweep.
            get { return SweepAngle < 0; }
            set
            {
                if (IsCounterClockwise != value)
                {
                    // Swaps the ends by moving the start to the old end and negating the sweep,
                    // e.g. start 0 sweep 1 becomes start 1 sweep -1.
                    StartAngle += SweepAngle;
                    SweepAngle *= -1;
                }
            }
        }

        public Point2d APoint
        {
            get { return P_e(0); }
        }
        public Point2d BPoint
        {
            get { return P_e(Math.PI / 2); }
        }
        #endregion

        #region Coordinate Space Transformations

        Transform2d _tmTo = null;
        Transform2d _tmFrom = null;

        public override void Invalidate()
        {
            // Both transforms are cleared so the next access recomputes them from the current
            // center, rotation and axes.
            _tmTo = null;
            _tmFrom = null;
            base.Invalidate();
        }
        
        public ITransform2d ToUnitCircle
        {
            get
            {
                if (_tmTo == null)
                    UpdateToUnitCircle();

                // Callers get a read-only view, so the cached transform cannot be altered through
                // it.
                return _tmTo.AsReadOnly();
            }
        }

        private void UpdateToUnitCircle()
        {
            // Built from translate by −Center, rotate by −Rotation and scale by 1/A and 1/B, which
            // turns the ellipse into the unit circle; A and B must be nonzero.
            _tmTo = new Transform2d();
            _tmTo.Translate(-Center);
            _tmTo.Rotate(-Rotation);
            _tmTo.Scale(1 / A, 1 / B);
        }

        public Transform2d FromUnitCircle
        {
            get
            {
                if (_tmFrom == null)
                {
                    // Rebuilds the forward transform first, then inverts a copy of it, so both
                    // caches describe the same current state.
                    UpdateToUnitCircle();
                    _tmFrom = new Transform2d(_tmTo);
                    _tmFrom.Inverse();
                }

                return _tmFrom;
            }
        }

        #endregion

        private Point2d P_e(double theta)
        {
            // The point is taken on the unrotated ellipse around the origin, then rotated by
            // Rotation and offset by Center.
            Point2d pt = new Point2d(A * Math.Cos(theta), B * Math.Sin(theta));
            return Center + pt.Rotate(Rotation);
        }

        public override bool Transform(ITransform2d tm)
        {
            Point2d center = tm.Transform(Center);

            // The mapped axis ends give the new semi-axis lengths and the new rotation, read from
            // the A end.
            Point2d a = tm.Transform(APoint),
                    b = tm.Transform(BPoint);

            Center = center;
            A = a.DistanceTo(center);
            B = b.DistanceTo(center);
            Rotation = (a - center).Angle;

            // A mirrored B axis reverses the parametric direction.
            Point2d va = a - center, vb = b - center;
            // Example: mirroring across the X axis with rotation 0 maps P_e(θ) to (A·cos θ, −B·sin
            // θ), which is P_e(−θ), so start 0.3 becomes −0.3.
            if (va.X * vb.Y - va.Y * vb.X < 0)
            {
                StartAngle = -StartAngle;
                SweepAngle = -SweepAngle;
            }

            return true;
        }

        protected override void SplitCore(IEnumerable<double> tvals, List<Curve2d> curves)
        {
            double t0 = StartAngle;

            foreach (var t1 in tvals)
            {
                // Despite its name, dRatio is the absolute split angle for the curve parameter t1.
                double dRatio = StartAngle + t1 * SweepAngle;

                // With a negative sweep, each piece runs from the previous angle to the split
                // angle and is appended. Otherwise each piece starts at the split angle, sweeps
                // back to the previous one and is inserted at the front. For example, start 0,
                // sweep π and t value 0.5 insert a piece starting at π/2 with sweep −π/2.
                if (IsCounterClockwise)
                {
                    Ellipse2d ellipse = new Ellipse2d(Center, A, B, Rotation, t0, dRatio - t0);
                    curves.Add(ellipse);
                }
                else
                {
                    Ellipse2d ellipse = new Ellipse2d(Center, A, B, Rotation, dRatio, t0 - dRatio);
                    curves.Insert(0, ellipse);
                }

                t0 = dRatio;
            }
        }
    }
}
