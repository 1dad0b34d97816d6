/*
 * Models a full circle, stored as a center _pt and a vector _v from the center to the start point.
 * Radius is the length of _v, Start is _pt + _v, Sweep is fixed at 2π, and the angle setters
 * ignore input. The parameter t starts in _v's direction and goes once around, backwards when
 * clockwise; points, tangents, roots and splits all use that mapping. Setters call the invalidate
 * methods only when the value really changes. The control points are the center and the start.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.Mathematics
{
    [Serializable]
    public class Circle2d : Arc2d
    {
        public Circle2d() { }
        /// <summary>
        /// _v is still zero when Radius is set, so the setter picks direction (1,0) and the start
        /// lies at center + (radius, 0).
        /// </summary>
        public Circle2d(Point2d center, double radius) 
        { 
            _pt = center;
            Radius = radius;
        }
        public Circle2d(Point2d center, double radius, bool counterClockwise)
            : this(center, radius)
        {
            _ccw = counterClockwise;
        }
        public Circle2d(Point2d center, Point2d start)
        {
            _pt = center;
            _v = start - center;
        }
        /// <summary>
        /// Only center, radius and direction are copied, so the start point sits on the +x side of
        /// the center whatever the arc's start angle was.
        /// </summary>
        public Circle2d(Arc2d arc)
        {
            _pt = arc.Center;
            Radius = arc.Radius;
            _ccw = arc.IsCounterClockwise;
        }
        public Circle2d(Circle2d value)
        {
            _pt = value._pt;
            _v = value._v;
            _ccw = value._ccw;
        }

        #region IReversible Members

        /// <summary>
        /// Moving the start also resets the radius to the point's distance from the center.
        /// </summary>
        public override void SetOnPoint(Point2d pt)
        {
            Start = pt;
        }

        #endregion

        public override Point2d Center
        {
            get { return _pt; }
            // _v is unchanged, so the start point moves along with the center.
            set { 
                if (_pt != value)
                {
                    _pt = value;
                    InvalidateControlPoints(CurveInvalidateCause.Transformed);
                }
            }
        }
        private Point2d _pt;

        public override double Radius
        {
            get { return _v.Abs(); }
            // Keeps the start direction and only scales _v; a zero _v gets direction (1,0) first.
            set
            {
                if (!(Radius == value))
                {
                    if (_v.IsZero)
                        _v = new Point2d(1, 0);

                    _v = _v.Unit() * value;
                    InvalidateControlPoints(CurveInvalidateCause.Full);
                }
            }
        }

        public override Point2d Start
        {
            get { return _pt + _v; }
            set { 
                if (Start != value)
                {
                    _v = value - _pt;
                    Invalidate();
                }
            }
        }
        private Point2d _v;
        
        public override Point2d End
        {
            get { return Start; }
            set { Start = value; }
        }

        /// <summary>
        /// The fixed values mean inherited Arc2d code that reads StartAngle and Sweep, such as
        /// GetInterpolatedCurve, samples from angle 0 counterclockwise and ignores _v and the
        /// direction flag.
        /// </summary>
        public override double Sweep
        {
            get { return Math.PI * 2; }
            set
            { /* no-op */
            }
        }

        public override double StartAngle
        {
            get { return 0; }
            set
            { /* no-op */
            }
        }

        public override double EndAngle
        {
            get { return 0; } 
            set
            { /* no-op */
            }
        }

        public override bool IsCounterClockwise
        {
            get { return _ccw; }
            set 
            { 
                if (_ccw != value)
                {
                    _ccw = value;
                    Invalidate();
                }
            }
        }
        private bool _ccw = true;

        public override Curve2d Clone()
        {
            return new Circle2d(this);
        }

        internal override void Reverse()
        {
            IsCounterClockwise = !IsCounterClockwise;
        }

        /// <summary>
        /// Each intersection's angle relative to _v, times the radius, is an arc distance;
        /// TAtDistance then divides by the circumference. Returns null, not an empty array, when
        /// there are no roots or none in I, so callers must check for null.
        /// </summary>
        public override double[] RootsY(Interval<double> I, double Y)
        {
            //return a list of solutions restricted to the interval I

            double a = Y - Center.Y;

            double insideRadical = (Radius * Radius - a * a);
            if (insideRadical < 0)
                return null; //no solutions

            double b = Math.Sqrt(insideRadical);

            Point2d xy = new Point2d(b, a);
            double t = xy.Angle - _v.Angle;
            insideRadical = t * Radius;
            double start = TAtDistance(insideRadical);

            xy = new Point2d(-b, a);
            t = xy.Angle - _v.Angle;
            double end = TAtDistance(t * Radius);

            if (I.Contains(start))
            {
                if (I.Contains(end))
                    return new double[] { start, end };
                else
                    return new double[] { start };
            }
            else
            {
                if (I.Contains(end))
                    return new double[] { end };
                else
                    return null;
            }
        }

        /// <summary>
        /// Example: with t = 0.25, a counterclockwise circle is a quarter turn counterclockwise
        /// from the start, while a clockwise one uses _v.Angle + 1.5π, a quarter turn the other
        /// way.
        /// </summary>
        private Point2d VAtT(double t)
        {
            double theta;
            // Clockwise travel runs t backwards around the circle, starting from the start direction.
            if (IsCounterClockwise)
                theta = _v.Angle + t * Math.PI * 2;
            else
                theta = _v.Angle + (1 - t) * Math.PI * 2;

            return new Point2d(Math.Cos(theta), Math.Sin(theta), Radius);
        }
        
        public override Point2d AtT(double t)
        {
            return VAtT(t) + Center;
        }

        public override double TAtDistance(double d)
        {
            // Radius 2 and d = π give t = π/(4π) = 0.25.
            return d/(Math.PI*2*Radius);
            //perimeter = r pi 2
            //remainder = d for some v.
            //therefore, t = d/(2 pi r)
        }

        /// <summary>
        /// The radius direction is turned +90° for counterclockwise and −90° for clockwise travel.
        /// </summary>
        public override Point2d TangentAtT(double t)
        {
            Point2d r = VAtT(t).Unit();
            if(IsCounterClockwise)
                return new Point2d(-r.Y, r.X);
            else
                return new Point2d(r.Y, -r.X);
        }

        /// <summary>
        /// Finds the points where the radius is perpendicular to the line to pt, that is, the
        /// tangent points from pt. Example: center at the origin, r 1, pt (2,0) gives a = 1, b =
        /// 0.5, c = 0.75 and points (0.5, ±0.866). When pt is inside the circle, c is negative and
        /// the result is null.
        /// </summary>
        public override Point2d[] PerpendicularPoints(Point2d pt)
        {
            double a = pt.DistanceTo(Center) / 2;
            Point2d v = (pt - Center).Unit();
            double rsquared = Radius * Radius;
            double b = rsquared / 2 / a;
            double c = rsquared - b * b;

            //_all the points in the arc are too close to be actually 
            //perpendicular to pt_
            if (c < 0)
                return null;

            double root = Math.Sqrt(c);
            Point2d center = Center + v * b;
            Point2d perp = new Point2d(v.Y, -v.X);
            Point2d dif = perp * root;
            
            return new Point2d[] { center + dif, center - dif };
        }

        public override void SetControlPoint(int i, Point2d pt)
        {
            switch (i)
            {
                case 0:
                    Center = pt;
                    break;
                case 1:
                    Start = pt;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("i", i, "Control point.");
            }
        }

        /// <summary>
        /// Control points are -
        /// 0 - the center
        /// 1 - the start
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public override Point2d GetControlPoint(int i)
        {
            switch (i)
            {
                case 0:
                    return Center;
                case 1:
                    return Start;
                default:
                    throw new ArgumentOutOfRangeException("i", i, "Control point.");
            }
        }

        /// <summary>
        /// Matches the two indices, center and start, that GetControlPoint and SetControlPoint
        /// accept.
        /// </summary>
        public override int GetControlPointCount()
        {
            return 2;
        }

        public override RoCValue CurvaturePair(double t)
        {
            return new RoCValue( Radius, 1 );
        }

        /// <summary>
        /// Walks the t values from the start direction, and each piece sweeps from the previous
        /// point to the current one. Adding 2π before % keeps differences above −2π in [0, 2π).
        /// Clockwise pieces start at the later point and go in at the front of curves, ahead of
        /// anything already there.
        /// </summary>
        protected override void SplitCore(IEnumerable<double> tvals, List<Curve2d> curves)
        {
            Point2d lastAngle = _v;
            foreach (double t in tvals)
            {
                Point2d here = VAtT(t);
                Arc2d arc;
                if (IsCounterClockwise)
                {
                    arc = new CenterRadiusStartSweepArc2d(Center, Radius, lastAngle.Angle,
                                                          (here.Angle - lastAngle.Angle + Math.PI * 2) % (Math.PI * 2));
                    curves.Add(arc);
                }
                else
                {
                    arc = new CenterRadiusStartSweepArc2d(Center, Radius, here.Angle, (lastAngle.Angle - here.Angle + Math.PI * 2) % (Math.PI * 2));
                    curves.Insert(0, arc);
                }
                lastAngle = here;
            }
        }

        public override double DistanceTo(Point2d pt)
        {
            // Zero on the outline and positive both inside and outside: center at the origin, r 2
            // and pt (0, 0.5) give 1.5.
            return Math.Abs((pt - Center).Abs() - Radius);
        }

        /// <summary>
        /// Transforms the center, the start, and a point a quarter turn counterclockwise from the
        /// start. The new radius is the distance from the transformed center to the transformed
        /// start.
        /// </summary>
        public override bool Transform(ITransform2d tm)
        {
            Point2d c = tm.Transform(Center);
            Point2d s = tm.Transform(Start);
            Point2d p = tm.Transform(Center + new Point2d(-_v.Y, _v.X));
            Point2d _s = tm.Transform(Center + _v);
            _pt = c;
            double r = c.DistanceTo(s);

            _v = (_s - c).Unit() * r;
            Point2d d = (s - c);

            //clockwise/counterclockwise flip.
            Point2d _t = (p - c).Rotate(-d.Angle);
            // After rotating by −d.Angle, a negative Y means the quarter-turn point now lies
            // clockwise of the start, as with a mirroring transform, so the direction flag is
            // flipped.
            if( _t.Y < 0 )
                _ccw = !_ccw;
            Invalidate();
            return (Math.Abs(_t.Y) - 1) < 1e-6;
        }
    }
}
