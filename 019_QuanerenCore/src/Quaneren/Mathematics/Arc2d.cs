/*
 * Handles arc geometry for concrete arc classes, which store the actual state behind the abstract
 * properties. The parameter t maps to an angle by t * Sweep + StartAngle, so t = 0 is the start
 * and t = 1 is the end, and points, lengths, Y-roots and splits all use that mapping. The static
 * helpers find a center through three points and write the center, radius, start angle and signed
 * sweep into an arc. A polyline approximation is cached and rebuilt only when there is none yet, a
 * rebuild is forced, or a tighter tolerance is asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Mathematics
{
    /// <summary>
    /// <para> Provides geometry and properties for an arc.</para>
    /// </summary>
    [Serializable]
    public abstract class Arc2d : Curve2d 
    {
        public abstract double Radius { get; set; }
        public abstract Point2d Center { get; set; }
        public abstract double Sweep { get; set; }
        public abstract double StartAngle { get; set; }
        public abstract double EndAngle { get; set; }
        public abstract bool IsCounterClockwise { get; set; }

        public abstract void SetOnPoint(Point2d pt);

        /// <summary>
        /// Only the direction flag flips; StartAngle and Sweep are left as they are.
        /// </summary>
        internal override void Reverse()
        {
            IsCounterClockwise = !IsCounterClockwise;
        }

        /// <summary>
        /// Midpoint of arc
        /// </summary>
        public virtual Point2d Middle
        {
            get { return AtT(0.5); }
        }

        /// <summary>
        /// Length is linear in t because the radius is constant, and deltaMax is not used: radius
        /// 2, sweep −π, t 0.5 gives 2·π·0.5 = π.
        /// </summary>
        public override double ArcLengthAtT(double t, double deltaMax)
        {
            return Radius * Math.Abs(Sweep) * t;
        }

        public override double[] RootsY(Interval<double> I, double Y)
        {
            
            //return a list of solutions restricted to the interval I

            double a = Y - Center.Y;

            if (Radius - Math.Abs(a) < 0)
                return new double[0]; //no solutions

            double b = Math.Sqrt(Radius * Radius - a * a);

            List<double> vals = new List<double>();

            Interval<double> arg;
            // The range must run low to high, so for a clockwise arc it starts at StartAngle +
            // Sweep, which is the lower bound when the sweep is negative.
            if (IsCounterClockwise)
                arg = Interval<double>.Closed(StartAngle, StartAngle + Sweep);
            else
                arg = Interval<double>.Closed(StartAngle + Sweep, StartAngle);

            Point2d pt = new Point2d(b, a);
            foreach (double theta in UnModTwoPi(pt.Angle, arg))
            {
                // t is the fraction of the sweep covered: start 0, sweep π/2 and θ = π/4 give t =
                // 0.5.
                double t = (theta - StartAngle) / Sweep;
                if(I.Contains(t))
                    vals.Add( t );
            }

            pt = new Point2d(-b, a);
            foreach (double theta in UnModTwoPi(pt.Angle, arg))
            {
                double t = (theta - StartAngle) / Sweep;
                if (I.Contains(t))
                    vals.Add(t);
            }

            return vals.ToArray();
        }

        static IEnumerable<double> UnModTwoPi(double theta, Interval<double> range)
        {
            return MultiplesInRange(theta, Math.PI * 2, range);
        }

		/// <summary>
		/// Moves start by whole multiples of factor until it is the first value at or above
		/// range.A, then yields each value up to range.B. Example: start 7, factor 2π, range [0,
		/// π]: the first loop ends at about −5.566, the second brings it back to 0.717, and only
		/// 0.717 is yielded. factor must be positive for the loops to end.
		/// </summary>
		static IEnumerable<double> MultiplesInRange(double start, double factor, Interval<double> range)
		{
			while(start > range.A)
				start -= factor;

			while(start < range.A)
				start += factor;

			for(double k = start; k <= range.B; k += factor)
				yield return k;
		}

		/// <summary>
		/// The sign of Sweep sets the direction of travel, and t outside [0, 1] keeps going around
		/// the same circle.
		/// </summary>
		public override Point2d AtT(double t)
        {
            double theta = t * Sweep + StartAngle;
            return Center + new Point2d(Radius * Math.Cos(theta), Radius * Math.Sin(theta));
        }

        public override double TAtDistance(double d)
        {
            return d / ArcLength;
        }
        
        public override double ArcLength
        {
            get { return Math.Abs(Sweep) * Radius; }
        }

        private static Point2d Perp(Point2d v)
        {
            return new Point2d(-v.Y, v.X);
        }

        /// <summary>
        /// The unit radius vector is turned a quarter turn by Perp and negated for clockwise arcs.
        /// The direction comes from IsCounterClockwise, not from the sign of Sweep.
        /// </summary>
        public override Point2d TangentAtT(double t)
        {
            Point2d cartP = AtT(t);
            Point2d v = (cartP - Center).Unit();
            
            if(IsCounterClockwise)
                return Perp(v);
            else
                return -Perp(v);
        }

        public override Point2d[] PerpendicularPoints(Point2d pt)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override RoCValue CurvaturePair(double t)
        {
            return new RoCValue(Radius, 1);
        }

        public override Poly2d GetInterpolatedCurve(double dMaxError, bool bForceNew)
        {
            if (_polyInterp == null || bForceNew || _dInterpErr > dMaxError)
            {
                Point2d pt = Center;
                double r = Radius;
                double sweep = Sweep;
                double start = StartAngle;

                //star with four points.
                int N = 4;

                //Maximum error per line segment
                if (dMaxError < r)
                {
                    // Each segment may span dAngle at most. Example: r 10, dMaxError 0.1 gives
                    // dAngle = acos(0.99) ≈ 0.1415, so a sweep of π needs N = ceil(22.2) = 23.
                    // When dMaxError ≥ r, N stays 4.
                    double dAngle = Math.Acos(1 - dMaxError / r);

                    //Number of points to meet error.
                    N = (int)Math.Ceiling(Math.Abs(sweep) / dAngle);
                    if (N < 4)
                        N = 4;
                }

                //constant angle between points
                double delta = Math.Abs(sweep) / N;

                //save the maximum error
                _dInterpErr = r * Math.Cos(delta / 2);

                //create & fill polyline
                _polyInterp = new Poly2d();
                // i runs up to N inclusive, so both endpoints are included (N + 1 points). The
                // signed sweep keeps the points in the arc's direction.
                for (int i = 0; i <= N; i++)
                {
                    double fracAroundCircle = (double)i / N;
                    double angle = fracAroundCircle * sweep + start;
                    _polyInterp.Add(pt + new Point2d(Math.Cos(angle), Math.Sin(angle), r));
                }

            }
            return _polyInterp;
        }

        /// <summary>
        /// Pairs each item with the next one: [0, 0.3, 1] yields (0, 0.3) and (0.3, 1). An empty
        /// input throws, and a single item yields nothing.
        /// </summary>
        static IEnumerable<KeyValuePair<T, T>> Segments<T>(IEnumerable<T> items)
        {
            IEnumerator<T> e = items.GetEnumerator();
            if (!e.MoveNext())
                throw new InvalidOperationException();
            T left = e.Current;
            
            while (e.MoveNext())
            {
                yield return new KeyValuePair<T, T>(left, e.Current);
                left = e.Current;
            }
        }

        static IEnumerable<T> Cons<T>(T a, IEnumerable<T> vs)
        {
            yield return a;
            foreach (var v in vs) 
                yield return v;
        }
        
        /// <summary>
        /// Adds 0 in front of the t values and pairs neighbours, so each piece runs from one t to
        /// the next. Example: start 0, sweep π, tvals [0.5, 1] give pieces (start 0, sweep π/2) and
        /// (start π/2, sweep π/2). Coverage stops at the last t given.
        /// </summary>
        protected override void SplitCore( IEnumerable<double> tvals, List<Curve2d> curves )
        {
            var arcSegments =
                   from kv in Segments(Cons<double>(0, tvals) )
                   select new CenterRadiusStartSweepArc2d(Center, Radius,
                                    kv.Key * Sweep + StartAngle, (kv.Value - kv.Key) * Sweep);

            curves.AddRange(arcSegments);
        }

        //returns the angle between sides sharing A, in radians.
        private static double CosLaw(double A, double B, double C)
        {
            if (A >= 0 && B >= 0 && C >= 0)
            {
                // This is the angle opposite side A, between sides B and C: A = 5, B = 3, C = 4
                // gives (9 + 16 − 25)/24 = 0, so π/2. The clamps below keep rounding from pushing
                // Acos out of its domain.
                double dVal = (B * B + C * C - A * A) / (2 * B * C);
                dVal = Math.Max(-1.0, dVal);
                dVal = Math.Min(1.0, dVal);
                return Math.Acos(dVal);
            }
            return 0;
        }

        /// <summary>
        /// Spread between the farthest and nearest of the three points; it is 0 for an exact
        /// center.
        /// </summary>
        private static double CalcCenterError(Point2d pt, Point2d a, Point2d b, Point2d c)
        {
            double dA = pt.DistanceTo(a);
            double dB = pt.DistanceTo(b);
            double dC = pt.DistanceTo(c);
            double maxDist = Math.Max(dA, Math.Max(dB, dC));
            double minDist = Math.Min(dA, Math.Min(dB, dC));
            return maxDist - minDist;
        }

        /// <summary>
        /// Each ordering intersects a different pair of chord bisectors, so the results can differ
        /// numerically. The candidate with the smallest spread wins, and on a tie the earlier one
        /// is kept.
        /// </summary>
        public static Point2d ThreePointCenter(Point2d start, Point2d mid, Point2d end)
        {
            Point2d[] options = new Point2d[] 
            {
                ThreePointCenter2(start, mid, end),
                ThreePointCenter2(mid, start, end),
                ThreePointCenter2(end, start, mid)
            };

            double minCenterError = double.MaxValue;
            Point2d minCenter = options[0];
            foreach(Point2d center in options)
            {
                double centerError = CalcCenterError(center, start, mid, end);
                if (centerError < minCenterError)
                {
                    minCenterError = centerError;
                    minCenter = center;
                }
            }
            return minCenter;
        }

        /// <summary>
        /// Intersects the perpendicular bisectors of start–mid and mid–end, each given by its chord
        /// midpoint and a point one unit along the chord direction turned left. If two points
        /// coincide, it returns the midpoint of the distinct pair. Collinear input gives (MaxValue,
        /// MaxValue), whose huge spread loses to any finite candidate.
        /// </summary>
        public static Point2d ThreePointCenter2(Point2d start, Point2d mid, Point2d end)
        {
            if(start == end)
                return start.Center(mid);

            if(start == mid || mid == end)
                return start.Center(end);

            Point2d midStart = start.Center(mid);
            Point2d midEnd = mid.Center(end);

            Point2d StartToMid = new Point2d(mid - start).Unit();
            Point2d MidToEnd = new Point2d(end - mid).Unit();
            Point2d p1 = new Point2d(midStart.X - StartToMid.Y, midStart.Y + StartToMid.X);
            Point2d p2 = new Point2d(midEnd.X - MidToEnd.Y, midEnd.Y + MidToEnd.X);

            Point2d center;
            IntersectionCode code = (IntersectionCode)Point2d.Intersection(midStart, p1, midEnd, p2, out center);
            if(code == IntersectionCode.InputWasColinear)
                return new Point2d(double.MaxValue, double.MaxValue);

            return center;
        }

        /// <summary>
        /// The sweep magnitude is the sum of the central angles start–center–mid and
        /// mid–center–end, each from the law of cosines using the chord and two radii. Example:
        /// (1,0), (0,1), (−1,0) about the origin gives π/2 + π/2 = π. The sign of the cross product
        /// of end − start and mid − start picks the turning direction, and zero gives a negative
        /// sweep.
        /// </summary>
        public static void SetThreePoints( Arc2d arc, Point2d start, Point2d mid, Point2d end)
        {
            Point2d center = ThreePointCenter(start, mid, end);
            Point2d v = new Point2d(start - center);
            Point2d vm = new Point2d(mid - center);
            Point2d ve = new Point2d(end - center);
            double startAngle = CosLaw(start.DistanceTo(mid), v.Abs(), vm.Abs());
            double endAngle = CosLaw(end.DistanceTo(mid), ve.Abs(), vm.Abs());

            double sweep = startAngle + endAngle;
            arc.Center = center;
            arc.Radius = center.DistanceTo(mid);
            arc.StartAngle = v.Angle;

            Point2d v1 = end - start;
            Point2d v2 = mid - start;
            if (v1.Cross(v2) >= 0)
                arc.Sweep = -1 * sweep;
            else
                arc.Sweep = sweep;
            
            arc.Start = start;
            arc.End = end;

        }
        
    }
}
