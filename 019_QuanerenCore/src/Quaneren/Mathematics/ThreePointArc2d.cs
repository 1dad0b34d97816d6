/*
 * Defines an arc by its start, one point on it and its end, and derives the center on every read
 * through Arc2d.ThreePointCenter; the radius and angles follow from that center. Setting Radius or
 * Center moves all three stored points. The direction comes from which side of the chord the
 * on-point lies on.
 */
using System;

namespace Quaneren.Mathematics
{
	[Serializable]
	public class ThreePointArc2d : Arc2d
	{
		private Point2d _ptStart;
		private Point2d _ptOn;
		private Point2d _ptEnd;

		public ThreePointArc2d() { }

		public ThreePointArc2d(Point2d start, Point2d on, Point2d end)
		{
			_ptStart = start;
			_ptOn = on;
			_ptEnd = end;
		}

		public ThreePointArc2d(Arc2d arc)
		{
			_ptStart = arc.Start;
			_ptOn = arc.Middle;
			_ptEnd = arc.End;
		}

		public ThreePointArc2d(ThreePointArc2d arc)
		{
			_ptStart = arc._ptStart;
			_ptOn = arc._ptOn;
			_ptEnd = arc._ptEnd;
		}

        public override Point2d Start
        {
            get
            {
                return _ptStart;
            }
            set
            {
                _ptStart = value;
            }
        }
        public override Point2d End
        {
            get
            {
                return _ptEnd;
            }
            set
            {
                _ptEnd = value;
            }
        }
        public Point2d OnPoint
        {
            get
            {
                return _ptOn;
            }
            set
            {
				SetOnPoint(value);
            }
        }

		public override void SetOnPoint(Point2d pt)
		{
			_ptOn = pt;
		}

		public override double Radius
		{
			get
			{
				return Center.DistanceTo(Start);
			}
			set
			{
				double dRad = Radius;
				// Each point is pushed along its ray from the center to the new distance, so the
				// center and the angles stay the same.
				if (value != dRad)
				{
					Point2d pt = Center;
					Point2d V;
					V = _ptEnd - pt;
					_ptEnd = pt + V.Unit() * value;
					V = _ptStart - pt;					
					_ptStart = pt + V.Unit() * value;
					V = _ptOn - pt;
					_ptOn = pt + V.Unit() * value;
				}
			}
		}
		public override Point2d Center
		{
			get
			{
				return Arc2d.ThreePointCenter(_ptStart, _ptOn, _ptEnd);
			}
			set
			{
				Point2d Cent = Center;
				if (value != Cent)
				{
					// Translating all three points by the same delta moves the derived center by
					// exactly that delta.
					Point2d delta = value - Cent;
					_ptEnd += delta;
					_ptStart += delta;
					_ptOn += delta;
				}
			}
		}
		/// <summary>
		/// Wraps into [0, 2π]: -π/2 becomes 3π/2 and 5π becomes π, while exactly 2π is left
		/// unchanged.
		/// </summary>
		public double PositiveAngle(double rads)
		{
			while (rads > Math.PI * 2)
				rads -= Math.PI * 2;
			while (rads < 0)
				rads += Math.PI * 2;
			return rads;
		}
		public override double Sweep
		{
			get
			{
				if(IsCounterClockwise)
					return PositiveAngle(EndAngle - StartAngle);
				// A clockwise arc takes the complement as a negative sweep: start angle 0 with end
				// angle π/2 gives -(2π - π/2) = -3π/2.
				return -(Math.PI * 2 - PositiveAngle(EndAngle - StartAngle));
			}
			set
			{
				throw new Exception("The method or operation is not implemented.");
			}
		}
		public override double StartAngle
		{
			get{
				return (Start - Center).Angle;
			}
			set
            {
				throw new Exception("The method or operation is not implemented.");
            }
		}
		public override double EndAngle
		{
			get
			{
				return (End - Center).Angle;
			}
			set
            {
				throw new Exception("The method or operation is not implemented.");
            }
		}
		public override bool IsCounterClockwise
		{
			get {
				// The sign of the cross product tells which side of the chord from start to end
				// the on-point lies on.
				return (_ptEnd - _ptStart).Cross(_ptOn - _ptStart) < 0;
			}
			set
			{
				if (value != IsCounterClockwise)
				{
					// Swapping the endpoints puts the on-point on the other side relative to the
					// direction of travel, which flips the sign above while keeping the same
					// circle.
					Point2d tmp = _ptStart;
					_ptStart = _ptEnd;
					_ptEnd = tmp;
				}
			}
        }

        public override Curve2d Clone()
        {
            return new ThreePointArc2d(this);
        }

		public override bool Transform(ITransform2d tm)
		{
			// The arc is rebuilt from the three mapped points, so its center, radius and direction
			// all come from the transformed geometry.
			Point2d[] pts = new Point2d[] {
				tm.Transform(Start),
				tm.Transform(OnPoint),
				tm.Transform(End)
			};
			Start = pts[0];
			OnPoint = pts[1];
			End = pts[2];
			Invalidate();
			return true;
		}
        public override void SetControlPoint(int i, Point2d pt) 
        {
			switch(i)
			{
				// Index 0 is the start, 1 the on-point and 2 the end, the same order
				// GetControlPoint uses.
				case 0:_ptStart = pt;break;
				case 1:_ptOn = pt;break;
				case 2:_ptEnd = pt;break;
				default: throw new ArgumentOutOfRangeException("i", i, "i must be in [0 3].");
			}
			InvalidateControlPoints(CurveInvalidateCause.Transformed, Interval<int>.Closed(i, i));
		}
        public override Point2d GetControlPoint(int i) 
        {
			switch(i)
			{
				case 0:return _ptStart;
				case 1:return _ptOn;
				case 2:return _ptEnd;
				default:throw new ArgumentOutOfRangeException("i", i, "i must be in [0 3].");
			}
        }
        public override int GetControlPointCount() { return 3; }
	}
}
