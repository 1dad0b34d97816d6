/*
 * Represents a cubic Bezier curve by its four control points in _pts and evaluates it in two ways.
 * AtT, GetCoeffs and the root finders use the expanded power-basis polynomial. AccurateAtT,
 * TangentAtT and SplitCore go through Subdivide, which repeatedly interpolates between control
 * points. Point setters, Transform and Reverse call Invalidate, and SetControlPoint reports the
 * changed index through InvalidateControlPoints, so state kept by Curve2d is refreshed after
 * edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Drawing;

namespace Quaneren.Mathematics
{
	[Serializable]
	[System.Diagnostics.DebuggerVisualizer("PSMCoreVisualizer.PolyVisualizer")]
	public class Bezier2d : Curve2d
	{
		public Point2d P0
		{
			get
			{
				return _pts[0];
			}
			set
			{
				if(_pts[0] != value)
				{
					_pts[0] = value;
					Invalidate();
				}
			}
		}
		public Point2d P1
		{
			get
			{
				return _pts[1];
			}
			set
			{
				if(_pts[1] != value)
				{
					_pts[1] = value;
					Invalidate();
				}
			}
		}
		public Point2d P2
		{
			get
			{
				return _pts[2];
			}
			set
			{
				if(_pts[2] != value)
				{
					_pts[2] = value;
					Invalidate();
				}
			}
		}
		public Point2d P3
		{
			get
			{
				return _pts[3];
			}
			set
			{
				if(_pts[3] != value)
				{
					_pts[3] = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Handle vector leaving the start, P1 minus P0; setting it places P1 relative to the
		/// current P0, and V1 below is the matching vector from P3 to P2.
		/// </summary>
		public Point2d V0
		{
			get
			{
				return _pts[1] - _pts[0];
			}
			set
			{
				_pts[1] = _pts[0] + value;
			}
		}

		public Point2d V1
		{
			get
			{
				return _pts[2] - _pts[3];
			}
			set
			{
				_pts[2] = _pts[3] + value;
			}
		}        

		public override IEnumerable<Point2d> ControlPoints
		{
			get
			{
				return _pts;
			}
		}

		/// <summary>
		/// Holds P0 to P3 in order: indices 0 and 3 are the curve's endpoints, and 1 and 2 are
		/// handles that the curve does not in general pass through.
		/// </summary>
		private Point2d[] _pts = new Point2d[4];

		public Bezier2d(Point2d p0, Point2d p1, Point2d p2, Point2d p3)
		{
			P0 = p0;
			P1 = p1;
			P2 = p2;
			P3 = p3;
		}
        public Bezier2d(Bezier2d ent)
            : base(ent)
        {
            P0 = ent.P0;
            P1 = ent.P1;
            P2 = ent.P2;
            P3 = ent.P3;
        }

        public override Curve2d Clone()
        {
            return new Bezier2d(this);
        }

        internal override void Reverse()
        {
            // Reversing the array swaps P0 with P3 and P1 with P2, so the same shape is traced
            // from the old end to the old start.
            Array.Reverse(_pts);
            Invalidate();
        }
		
		/// <summary>
		/// Splits at t by repeated linear interpolation. PA and PB are the inner control points of
		/// the piece from P0 to the returned point, and PC and PD those of the piece from it to P3.
		/// At t = 0.5, PA is the midpoint of P0 and P1.
		/// </summary>
		private Point2d Subdivide(double t, out Point2d PA, out Point2d PB, out Point2d PC, out Point2d PD)
		{
			Point2d a = P1.PointAtFraction(P2, t);
			PA = P0.PointAtFraction(P1, t);
			PB = PA.PointAtFraction(a, t);
			
			PD = P2.PointAtFraction(P3, t);
			PC = a.PointAtFraction(PD, t);

			return PB.PointAtFraction(PC, t);
		}
		public Point2d AccurateAtT(double t)
		{
			Point2d PA, PB, PC, PD;
			return Subdivide(t, out PA, out PB, out PC, out PD);
		}
		private double[] Roots(Interval<double> I, double[] a)
		{
			double[] rows = CallabexMath.CubicFormula(a[0], a[1], a[2], a[3]);
			List<double> inRoots = new List<double>();
			foreach (double d in rows)
			{
				if (I.Contains(d))
					inRoots.Add(d);
			}
			return inRoots.ToArray();
		}

		public override double[] RootsY(Interval<double> I, double Y)
		{
			double P00 = P0.Y, P01 = P1.Y, P02 = P2.Y, P03 = P3.Y;
			// Power-basis form of the y polynomial with Y moved to the left side, so the roots are
			// parameters where the curve has that height. For y values 0, 0, 1, 1 this gives -2t³
			// + 3t² - Y, and Y = 0.5 has the root t = 0.5.
			double a = -P00 + 3 * (P01 - P02) + P03;
			double b = (3 * P00) - (6 * P01) + (3 * P02);
			double c = (3 * (P01 - P00));
			double d = P00 - Y;

			return Roots(I, new double[] { a, b, c, d });
		}
		public override double[] RootsX(Interval<double> I, double X)
		{
			double P00 = P0.X, P01 = P1.X, P02 = P2.X, P03 = P3.X;
			double a = -P00 + 3 * (P01 - P02) + P03;
			double b = (3 * P00) - (6 * P01) + (3 * P02);
			double c = (3 * (P01 - P00));
			double d = P00 - X;

			return Roots(I, new double[] { a, b, c, d });
		}

		public override bool Transform(ITransform2d tm)
		{
			P0 = tm.Transform(P0);
			P1 = tm.Transform(P1);
			P2 = tm.Transform(P2);
			P3 = tm.Transform(P3);

			Invalidate();
			return true;
		}

		private Point2d[] GetCoeffs()
		{
			Point2d P00 = -P0 + 3 * (P1 - P2) + P3;
			Point2d P01 = 3 * P0 - 6 * P1 + 3 * P2;
			Point2d P02 = 3 * (P1 - P0);
			Point2d P03 = P0;
			return new Point2d[] { P00, P01, P02, P03 };
		}
		/// <summary>
		/// Horner evaluation of the polynomial that GetCoeffs builds; at t = 0 it returns P0, and
		/// at t = 1 the four coefficients sum to P3.
		/// </summary>
		public override Point2d AtT(double t)
		{
			Point2d P00 = -P0 + 3 * (P1 - P2) + P3;
			Point2d P01 = 3 * P0 - 6 * P1 + 3 * P2;
			Point2d P02 = 3 * (P1 - P0);
			Point2d P03 = P0;
			return ((P00 * t + P01) * t + P02) * t + P03;
		}

		public override double TAtDistance(double d)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override Point2d TangentAtT(double t)
		{
			Point2d PA, PB, PC, PD;
			Subdivide(t, out PA, out PB, out PC, out PD);
			// PB and PC are the last interpolation pair, so their difference points along the
			// curve; at t = 0 it is the direction from P0 to P1.
			return (PC - PB).Unit();
		}

		public override Point2d[] PerpendicularPoints(Point2d pt)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override void SetControlPoint(int i, Point2d pt)
		{
			if(i < 0 || i >= 4)
				throw new IndexOutOfRangeException();
			_pts[i] = pt;
			InvalidateControlPoints(CurveInvalidateCause.Transformed, Interval<int>.Closed(i, i));
		}
		public override Point2d GetControlPoint(int i) 
		{
			if(i < 0 || i >= 4)
				throw new ArgumentOutOfRangeException("i", i, "Control Point out of range");
			return _pts[i];
		}
		public override int GetControlPointCount() { return 4; }

		public override RoCValue CurvaturePair(double t)
		{
			Point2d[] cfs = GetCoeffs();
			return CallabexMath.CubicCurvaturePair(t, cfs);
		}
		
		/// <summary>
		/// tvals must be ascending and measured on the original curve; each is mapped onto the
		/// remaining piece before it is cut. The piece after the last cut is not added.
		/// </summary>
		protected override void SplitCore(IEnumerable<double> tvals, List<Curve2d> curves)
		{
			Bezier2d prvs = new Bezier2d(this);
			Point2d last = P0;
			Point2d a = P1;
			double prevT = 0;


			foreach (double d in tvals)
			{	Point2d PA, PB, PC, PD;
				// Rescales the cut onto the remaining piece: for tvals 0.25 and 0.5, the first cut
				// falls at 0.25 of the whole curve, and the second at (0.5 - 0.25) / 0.75 = 1/3 of
				// what is left.
				Point2d b = prvs.Subdivide((d - prevT) / (1 - prevT), out PA, out PB, out PC, out PD);
				curves.Add(new Bezier2d(last, PA, PB, b));
				prvs = new Bezier2d(b, PC, PD, P3);
				last = b;
				a = PC;
				prevT = d;
			}
		}
	}
}
