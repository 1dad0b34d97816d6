/*
 * Builds an interpolating cubic spline through a list of points and stores it as a chain of cubic
 * Beziers in the BezierGroup2d base. CalcCallabexSpline parameterizes the points by cumulative
 * chord length in tvals and fills Ppp with second derivatives through GenCoeffs. CalcCallabexCubic
 * turns these into per-segment polynomials, and CalcBeziers fits one Bezier to each segment of
 * non-zero length. The spline's own control points are the points it passes through, held as every
 * third Bezier point, so editing one refits the whole chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Mathematics
{
	public class Spline2d : BezierGroup2d
	{
		

		/// <summary>
		/// Cumulative chord length at each input point, used as the spline parameter; points (0,0),
		/// (3,4), (3,10) give 0, 5, 11.
		/// </summary>
		private List<double> tvals = new List<double>();
		private Poly2d Ppp = new Poly2d(); //second derivitive y values

		private bool _bClosed = false;
		
		public Spline2d(IEnumerable<Point2d> pts, bool isClosed) : base()
		{
			Poly2d P = new Poly2d(pts);
			// Fewer than three points cannot make a spline.
			if (P.Count < 3)
				throw new ArgumentException("Not enough points to make a spline!");
			_bClosed = isClosed;
			LoadSplineBeziers(P);
		}
		public Spline2d(Point2d[] pts, bool isClosed) : this((IEnumerable<Point2d>)pts, isClosed) {}

		public Spline2d(Spline2d spline) : base(spline)
		{
			_bClosed = spline._bClosed;
		}

		public override Curve2d Clone()
		{
			return new Spline2d(this);
		}

		private void LoadSplineBeziers(IEnumerable<Point2d> pts)
		{
			Poly2d B = CalcBeziers(pts);
			SetFromPoints(B);
		}

		public override int GetControlPointCount()
		{
			return _curves.Count + 1;
		}

		public override Point2d GetControlPoint(int i)
		{
			// Each Bezier after the first adds two handles and an end point, so through point i
			// sits at Bezier index 3i; i = 2 reads index 6.
			return base.GetControlPoint(i * 3);
		}

		public override void SetControlPoint(int i, Point2d pt)
		{
			base.SetControlPoint(i * 3, pt);
			// Refits from all through points, so moving one point also reshapes the neighbouring
			// segments.
			LoadSplineBeziers(ControlPoints);
		}

		public override IEnumerable<Point2d> ControlPoints
		{
			get
			{
				for (int i = 0; i < GetControlPointCount(); i++)
					yield return GetControlPoint(i);
			}
		}

		public IEnumerable<Point2d> BezierControlPoints
		{
			get { return base.ControlPoints; }
		}

		private CallabexCubic2d CalcCallabexCubic(Poly2d P)
		{
			CallabexCubic2d result = new CallabexCubic2d();
			for (int i = 0, LP = P.Count - 1; i < LP; i++)
			{
				double CDiff = tvals[i + 1] - tvals[i];

				Point2d P20 = Ppp[i], P21 = Ppp[i + 1];

				// Coefficients in the segment fraction u from 0 to 1: at u = 0 the value is P[i],
				// and at u = 1 the second-derivative terms cancel and it reaches P[i + 1].
				result.AddSegment((P21 - P20) * CDiff * CDiff / 6.0,
					P20 * CDiff * CDiff / 2.0,
					P[i + 1] - P[i] - (P21 + P20 * 2) * CDiff * CDiff / 6.0,
					P[i], tvals[i + 1]);
			}
			return result;
		}

		public bool Closed
		{
			get { return _bClosed; }
			set { _bClosed = value; }
		}

		/// <summary>
		/// Solves the tridiagonal system for the second derivatives on each axis: the forward loop
		/// stores multipliers in Ppp and right-hand sides in C, and the final loop back-substitutes
		/// Ppp[i] = Ppp[i] * Ppp[i + 1] + C[i].
		/// </summary>
		private void GenCoeffs(Poly2d Vals, bool bClosedPass, Point2d fp)
		{
            Ppp.Clear();
			Point2d[] C = new Point2d[Vals.Count];
			if(bClosedPass)
			{
                // Clamped start with slope fp: with M0 and M1 the first two second derivatives and
                // h the first segment length, 2M0 + M1 = 6/h (Δ/h - fp) halves to multiplier -0.5
                // and constant C[0]; the open branch keeps M0 at zero.
                Ppp.Add(new Point2d(-0.5, -0.5));
				Point2d dVal = Vals[1] - Vals[0];
				C[0] = 3.0 / (tvals[1] - tvals[0]) * (dVal / (tvals[1] - tvals[0]) - fp);
			}
			else
			{
                Ppp.Add(Point2d.Zero);
				C[0] = Point2d.Zero;
			}

			int LP = Vals.Count - 2;
			int V1 = Vals.Count - 1;

			Point2d deltaVal = Vals[1] - Vals[0];
			double deltaTPrevious, deltaTCurrent, deltaTB;

			for (int i = 1; i <= LP; i++)
			{
				deltaTPrevious = tvals[i] - tvals[i - 1];
				deltaTCurrent = tvals[i + 1] - tvals[i - 1];
				deltaTB = tvals[i + 1] - tvals[i];

				double CV = deltaTPrevious / deltaTCurrent;
				
				Point2d CoVal = CV * Ppp[i - 1] + new Point2d(2, 2);
				Point2d CInv = new Point2d(1.0 / CoVal.X, 1.0 / CoVal.Y);

				Ppp.Add((CV - 1) * CInv);

				Point2d preDeltaVal = deltaVal;

				deltaVal = Vals[i + 1] - Vals[i];

				// Coincident points give a zero length, so the slope difference is taken as zero
				// instead of dividing by it.
				if (deltaTB == 0 || deltaTPrevious == 0)
					C[i] = Point2d.Zero;
				else
					C[i] = deltaVal / deltaTB - preDeltaVal / deltaTPrevious;

				C[i] = (6.0 * C[i] / deltaTCurrent - CV * C[i - 1]) / CoVal;
			}

			if(bClosedPass)
			{
				Point2d p0 = 3.0 / (tvals[V1] - tvals[LP]) * (fp - deltaVal / (tvals[V1] - tvals[LP]));
				Ppp.Add((p0 - C[LP] / 2.0) / (Ppp[LP] / 2.0 + new Point2d(1, 1)));
			}
			else
                Ppp.Add(Point2d.Zero);

			for (int i = LP; i >= 0; i--)
				Ppp[i] = Ppp[i] * Ppp[i + 1] + C[i];
		}

		private void CalcCallabexSpline(Poly2d Vals)
		{
			int LP = Vals.Count - 1;
			tvals.Clear(); //x-axis represented by vectorized "t" = untrue x - axis
            tvals.Add(0); //first is 0
			double cdist = 0;
			Point2d last = Vals[0];
			for (int i = 1; i < Vals.Count; i++)
			{
				cdist += last.DistanceTo(Vals[i]);
				last = Vals[i];
				tvals.Add(cdist);
			}

			GenCoeffs(Vals, false, Point2d.Zero);

			// The closed pass divides by the first and last segment lengths, so a zero-length end
			// segment keeps the open result.
			if (tvals[1] - tvals[0] == 0)
				return;
			if (tvals[LP] - tvals[LP - 1] == 0)
				return;

			if (Closed)
			{
				Point2d deltaVal = Vals[1] - Vals[0], deltaVal2 = Vals[LP] - Vals[LP - 1];
				double deltaT = tvals[1] - tvals[0], deltaT2 = tvals[LP] - tvals[LP - 1];
				// End slopes from the open solution are combined with Center, and the result is
				// used as the clamped slope at both ends.
				Point2d fp = deltaVal / deltaT - deltaT * Ppp[0] / 2.0, fp2 = deltaVal2 / deltaT2 - deltaT2 * Ppp[LP] / 2.0;
				GenCoeffs(Vals, true, fp.Center(fp2));
			}
		}

		private Poly2d CalcBeziers(IEnumerable<Point2d> pts)
		{
			Poly2d P = new Poly2d(pts);
			Poly2d result = new Poly2d();
			// Fewer than three points give null, which SetFromPoints then receives.
			if (P.Count < 3) 
				return null;
			
				CalcCallabexSpline(P);
				CallabexCubic2d Mix = CalcCallabexCubic(P);

				result.Add(P[0]);

				for (int i = 0; i < P.Count - 1; i++)
				{
					double DeltaT = tvals[i + 1] - tvals[i];
					// Zero-length segments get no Bezier, so coincident input points do not appear
					// as separate pieces.
					if (DeltaT == 0)
						continue;
					Point2d Ppp1 = Ppp[i], Ppp2 = Ppp[i + 1];
					Point2d d1 = Mix.dPdt(tvals[i]), d2 = Mix.dPdt(tvals[i + 1]);
					Point2d a1 = P[i], a2 = P[i + 1];
					// B is the offset of the spline's segment midpoint from the chord midpoint. A
					// Bezier with handles a1 + d1·x and a2 + d2·x2 has its midpoint at the chord
					// midpoint plus 3/8 of the handle offsets, so crossing with d2 and d1 solves
					// for x and x2 that reproduce B.
					Point2d B = (Ppp2 - Ppp1) * DeltaT * DeltaT / 48 + Ppp1 * DeltaT * DeltaT / 8 -
					(Ppp2 + Ppp1 * 2) * DeltaT * DeltaT / 12;
					Point2d cp, cp2;

					bool d1good = d1.Abs() > 0.0000000001, d2Good = d2.Abs() > 0.0000000001;

					// A near-zero derivative at either end puts the handles on the endpoints, so
					// the piece is straight.
					if (!d1good || !d2Good)
					{
						cp = a1;
						cp2 = a2;
					}
					else
					{
						d1 = d1.Unit();
						d2 = d2.Unit();

						double x, x2;

						x = 8 * (B.Cross(d2)) / (3 * d1.Cross(d2));
						x2 = 8 * (B.Cross(d1)) / (3 * d2.Cross(d1));

						// Parallel tangents make the cross product zero, and both handles then go
						// to the chord midpoint.
						if (Double.IsNaN(x) || Double.IsNaN(x2) || Double.IsInfinity(x) || Double.IsInfinity(x2))
						{
							d1 = (a2 - a1) / 2;
							cp = a1 + d1;
							cp2 = a1 + d1;
						}
						else
						{
							cp = a1 + d1 * x;
							cp2 = a2 + d2 * x2;
						}
					}

					result.Add(cp);
					result.Add(cp2);
					result.Add(a2);
				}

				return result;
		}
	}
}
