/*
 * Stores an arc as a center, a radius, a start angle and a signed sweep, where a non-negative
 * sweep means counterclockwise; Start, End and EndAngle are derived from these on each read.
 * Writing Start or End only re-aims the matching angle from the center and leaves the radius
 * alone, and writing EndAngle changes the sweep but keeps its direction. Transform maps the center
 * and start point, recomputes the radius and start angle, and multiplies the sweep by SweepFactor
 * so a mirroring transform reverses the arc.
 */
using System;

namespace Quaneren.Mathematics
{
    [Serializable]
    public class CenterRadiusStartSweepArc2d : Arc2d
    {
		public CenterRadiusStartSweepArc2d(Arc2d arc) : this(arc.Center, arc.Radius, arc.StartAngle, arc.Sweep) {}
		public CenterRadiusStartSweepArc2d(CenterRadiusStartSweepArc2d arc) : this(arc._pt, arc._r, arc._stt, arc._swt){}

        private Point2d _pt = Point2d.Zero;
        private double _r;
        private double _swt;
        private double _stt;

        public CenterRadiusStartSweepArc2d(Point2d center, double radius, double startAngle, double sweepAngle)
        {
            _pt = center;
            _r = radius;
            _stt = startAngle;
            // A zero sweep is taken as a full circle of 2π.
            if (sweepAngle == 0)
                _swt = Math.PI * 2;
            else
                _swt = sweepAngle;
        }
        public override double Radius
        {
            get
            {
                return _r;
            }
            set
            {
                _r = value;
            }
        }
        public override Point2d Center
        {
            get
            {
                return _pt;
            }
            set
            {
                _pt = value;
            }
        }
        public override Point2d Start
        {
            get
            {
               Point2d delta = new Point2d(Math.Cos(StartAngle), Math.Sin(StartAngle), _r);
               return _pt + delta;
            }
            set
            {
               // Only the direction of the new point from the center is kept; its distance is
               // ignored.
               Point2d dPt = value - _pt;
               if(StartAngle != dPt.Angle)
                StartAngle = dPt.Angle;
            }
        }
        public override Point2d End
        {
            get
            {
                Point2d delta = new Point2d(Math.Cos(EndAngle), Math.Sin(EndAngle), _r);
                return _pt + delta;
            }
            set
            {
               Point2d dPt = value - _pt;
               if(EndAngle != dPt.Angle)
                EndAngle = dPt.Angle;
            }
        }
        public override double Sweep
        {
            get
            {
                return _swt;
            }
            set
            {
                _swt = value;
            }
        }
        public override double StartAngle
        {
            get
            {
                return _stt;
            }
            set
            {
                _stt = value;
            }
        }
        public override double EndAngle
        {
            get
            {
                return _stt + _swt;
            }
            set
            {
                // Keeps the sweep's direction: with start 0 and sweep π/2, setting EndAngle to
                // -π/2 yields -π/2, which is wrapped by 2π to 3π/2 so the arc stays
                // counterclockwise.
                double newSwp = value - _stt;
                if(_swt != newSwp)
                {
                    if(_swt < 0 && newSwp >= 0)
                        _swt = newSwp - Math.PI * 2;
                    else if(_swt >= 0 && newSwp < 0)
                        _swt = newSwp + Math.PI * 2;
                    else
                        _swt = newSwp;
                }
            }
        }
        public override bool IsCounterClockwise
        {
            get { return _swt >= 0; }
            set
            {
                if (value == IsCounterClockwise)
                    return;
                // Reverses by starting at the old end and negating the sweep: start 0 with sweep
                // π/2 becomes start π/2 with sweep -π/2, covering the same points backwards.
                double end = EndAngle;
				_swt = -_swt;
				_stt = end;
                Invalidate();
            }
        }

        public override Curve2d Clone()
        {
            return new CenterRadiusStartSweepArc2d(this);
        }
        public override void SetControlPoint(int i, Point2d pt)
        {
			switch(i)
			{
				case 0: Center = pt;break;
				// Index 1 encodes the radius as a point, so only its distance from the center is
				// used; GetControlPoint returns the point Radius to the right of the center.
				case 1: Radius = (pt - Center).Abs();break;
				case 2: Start = pt;break;
				case 3: End = pt;break;
				default: throw new ArgumentOutOfRangeException("i", i, "Control point.");
			}
			InvalidateControlPoints(CurveInvalidateCause.Transformed, Interval<int>.Closed(i, i));
        }
        public override Point2d GetControlPoint(int i) 
        { 
			switch(i)
			{
				case 0: return Center;
				case 1: return new Point2d(Radius + Center.X, Center.Y);
				case 2: return new Point2d(Start);
				case 3: return new Point2d(End);
				default:throw new ArgumentOutOfRangeException("i", i, "Control point.");
			}
        }
        public override int GetControlPointCount() { return 4; }
		public override void SetOnPoint(Point2d pt)
		{
			Quaneren.Mathematics.Arc2d.SetThreePoints(this, Start, pt, End);
		}
		/// <summary>
		/// Maps the unit x and y axes, then takes the arcsine of the cross product of their images
		/// scaled so a quarter turn gives 1. A rotation or translation gives magnitude 1, and a
		/// mirror gives the opposite sign.
		/// </summary>
		private static double SweepFactor(ITransform2d tm)
		{
			Point2d pt = tm.Transform(new Point2d(1, 0));
			Point2d pt2 = tm.Transform(new Point2d(0, 1));
			Point2d pt3 = tm.Transform(new Point2d(0, 0));

			Point2d V = (pt - pt3).Unit();
			Point2d V2 = (pt2 - pt3).Unit();

			return Math.Asin(V.Cross(V2)) / (Math.PI / 2);
		}

		public override bool Transform(ITransform2d tm)
		{
			Point2d pt = tm.Transform(Start);
			Point2d pt2 = tm.Transform(End);

			Point2d cpt = tm.Transform(Center);
			Center = cpt;

			// Radius comes from the distance to the mapped start point, so a uniform scale changes
			// it; the end then follows from the new start angle and adjusted sweep.
			Radius = cpt.DistanceTo(pt);

			Point2d V = pt - cpt;
			Point2d V2 = pt2 - cpt;

			StartAngle = V.Angle;

			Sweep *= SweepFactor(tm);

			return true;			
		}
    }

	
}
