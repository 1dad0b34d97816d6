/*
 * Provides an immutable 2D value used both as a point and as a vector, with arithmetic, distance,
 * rotation, projection and segment-intersection helpers. Its string formatting and parsing
 * separate the two coordinates with the culture's number group separator. All the constructors and
 * operators route through the main constructor, which rejects NaN while allowing infinities;
 * InvalidPoint uses negative infinity to mark an unusable result. Point2dConverter plugs the type
 * into TypeConverter-based tools: strings go through TryParse and ToString, and designer code is
 * rebuilt from the (x, y) constructor.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using System;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.Serialization;
using static System.Math;
namespace Quaneren.Core.Geometry
{
	[Serializable]
	[DataContract(Name = "Point", Namespace = "http://quaneren.com/xml/geometry")]
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
	[Obfuscation(Exclude = true)]
	public struct Point2d : IRectangularBoundsProvider, IFormattable
	{
		[DataMember(Name = "X")]
		private readonly double _x;

		public double X
		{
			get
			{
				return _x;
			}
		}

		public Point2d WithX(double x)
		{
			return new Point2d(x, _y);
		}
		
		[DataMember(Name = "Y")]
		private readonly double _y;

		public double Y
		{
			get
			{
				return _y;
			}
		}
		
		public Point2d WithY(double y)
		{
			return new Point2d(_x, y);
		}

		public static readonly Point2d Zero = new Point2d(0d, 0d);

		public static readonly Point2d InvalidPoint = new Point2d(double.NegativeInfinity, double.NegativeInfinity);
		
		/// <summary>
		/// Rejects NaN in either coordinate; infinite values pass, which InvalidPoint relies on.
		/// </summary>
		public Point2d(double nx, double ny)
		{
			if (Double.IsNaN(nx))
				throw  new ArgumentOutOfRangeException(nameof(nx), $"Invalid X value: {nx}.");
			
			if (Double.IsNaN(ny))
				throw  new ArgumentOutOfRangeException(nameof(ny), $"Invalid Y value: {ny}.");
			
			_x = nx;
			_y = ny;
		}

		public Point2d(Point2d pt) : this(pt.X, pt.Y)
		{
		}

		/// <summary>
		/// Polar form that scales the given cosine and sine by the radius; (0, 1, 2) gives (0, 2).
		/// </summary>
		public Point2d(double dcos, double dsin, double dr) : this(dr * dcos, dr * dsin)
		{
		}
		
		#region INHERITED
		
		/// <summary>
		/// Compares the coordinates exactly, with no tolerance. Any argument that is not a Point2d,
		/// null included, throws instead of returning false.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is Point2d))
			{
				throw new ArgumentException("A Point2d can only be compared with another Point2d.");
			}
			
			var pt2d = (Point2d)obj;
			return Equals(_x, pt2d._x) && Equals(_y, pt2d._y);
		}

		/// <summary>
		/// Truncates each coordinate to int and XORs the two. Points sharing integer parts, such as
		/// (1.2, 3.7) and (1.9, 3.1), get the same hash, and exact equality keeps equal points on
		/// equal hashes.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				return (int)_x ^ (int)_y;
			}
		}

		#endregion

		#region OPERATORS

		public static bool operator ==(Point2d a, Point2d b)
		{
			return Equals(a._x, b._x) && Equals(a._y, b._y);
		}

		public static bool operator !=(Point2d a, Point2d b)
		{
			return !(a == b);
		}

		/// <summary>
		/// X and Y are separated by the current culture's number group separator, so TryParse with
		/// the same culture splits the text back into two values; "R" keeps full precision.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0:R}" + CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator + "{1:R}", _x, _y);
		}

        /// <summary>
        /// The invariant culture's group separator is a comma, so this output parses with TryParse
        /// under InvariantCulture.
        /// </summary>
        public string ToStringInvariant()
        {
			return string.Format(CultureInfo.InvariantCulture, "{0:g},{1:g}", _x, _y);
		}

		public string ToString(string format, IFormatProvider formatProvider)
		{
			NumberFormatInfo sepInfo = NumberFormatInfo.GetInstance(formatProvider);
			return String.Format(formatProvider, "{0:" + format + "}" + sepInfo.NumberGroupSeparator + "{1:" + format + "}", _x, _y);
		}

		public static Point2d operator +(Point2d a, Point2d b)
		{
			return new Point2d(a._x + b._x, a._y + b._y);
		}

		public static Point2d operator -(Point2d a)
		{
			return new Point2d(-a._x, -a._y);
		}

		public static Point2d operator -(Point2d a, Point2d b)
		{
			return new Point2d(a._x - b._x, a._y - b._y);
		}

		public static Point2d operator *(Point2d a, Double b)
		{
			return new Point2d(a._x * b, a._y * b);
		}

		public static Point2d operator *(Double b, Point2d a)
		{
			return new Point2d(a._x * b, a._y * b);
		}

		/// <summary>
		/// Component-wise product, not a dot or cross product; the Point2d division below is
		/// component-wise too.
		/// </summary>
		public static Point2d operator *(Point2d a, Point2d b)
		{
			return new Point2d(a._x * b._x, a._y * b._y);
		}

		public static Point2d operator /(Point2d a, double b)
		{
			return new Point2d(a._x / b, a._y / b);
		}

		public static Point2d operator /(Point2d a, Point2d b)
		{
			return new Point2d(a._x / b._x, a._y / b._y);
		}

		[System.Runtime.CompilerServices.IndexerName("FromIndex")]
		public double this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return _x;
					case 1: return _y;
					default:
						throw new IndexOutOfRangeException("Point2d as an array can only be indexed in the range of [0, 1].");
				}
			}
		}
		
		#endregion

		#region METHODS

		public double Abs()
		{
			return Sqrt(_x * _x + _y * _y);
		}

		public double AbsSquared()
		{
			return _x * _x + _y * _y;
		}

		public double DistanceTo(Point2d p)
		{
			var dx = _x - p._x;
			var dy = _y - p._y;
			return Sqrt(dx * dx + dy * dy);
		}

		public double DistanceToSquared(Point2d p)
		{
			var dx = _x - p._x;
			var dy = _y - p._y;
			return dx * dx + dy * dy;
		}

		/// <summary>
		/// Perpendicular distance to the infinite line through p1 and p2: the parallelogram area
		/// from the cross product divided by the base length. Coincident p1 and p2 fall back to the
		/// distance to p1.
		/// </summary>
		public double DistanceToLine(Point2d p1, Point2d p2)
		{
			if (Equals(p1.DistanceTo(p2), 0d))
				return this.DistanceTo(p1);
			
			var d = p2 - p1;
			var test = this - p1;
			return Math.Abs(d.Cross(test) / p1.DistanceTo(p2));
		}

		/// <summary>
		/// Positive when the point lies left of a→b in a y-up frame. Example: a = (0, 0), b = (1,
		/// 0) and the point (0, 2) give cross = 1·2 − 0·0 = 2, so +2.
		/// </summary>
		public double DistanceToLineSigned(Point2d a, Point2d b)
		{
			if (Equals(a.DistanceTo(b), 0d)) return this.DistanceTo(a);
			var d = b - a;
			var test = this - a;
			return d.Cross(test) / a.DistanceTo(b);
		}

		public double DistanceToLineSquared(Point2d p1, Point2d p2)
		{
			if (Equals(p1.DistanceToSquared(p2), 0d))
				return this.DistanceToSquared(p1);
			var d = p2 - p1;
			var test = this - p1;
			var res = Math.Abs(d.Cross(test) / p1.DistanceTo(p2));
			return res * res;
		}

		public Point2d Rotate(double dRads)
		{
			return Rotate(Cos(dRads), Sin(dRads));
		}

		/// <summary>
		/// Counterclockwise about the origin for positive sine in a y-up frame; (1, 0) with cosine
		/// 0 and sine 1 becomes (0, 1).
		/// </summary>
		public Point2d Rotate(double cosine, double sine)
		{
			return new Point2d(_x * cosine - _y * sine, _x * sine + _y * cosine);
		}

		/// <summary>
		///     Rotates current point about another point.
		/// </summary>
		/// <param name="about">Point to rotate about.</param>
		/// <param name="dRads">Angle to rotate.</param>
		public Point2d RotateAbout(Point2d about, double dRads)
		{
			return RotateAbout(about, Cos(dRads), Sin(dRads));
		}

		/// <summary>
		///     Rotates current point about another point.
		/// </summary>
		/// <param name="cosine">Cosine of Angle to rotate.</param>
		/// <param name="sine">Sine of Angle to rotate.</param>
		/// <param name="about">Point to rotate about.</param>
		public Point2d RotateAbout(Point2d about, double cosine, double sine)
		{
			var dxPrime = _x - about._x;
			var dyPrime = _y - about._y;

			return new Point2d(about._x + dxPrime * cosine - dyPrime * sine, about._y + dxPrime * sine + dyPrime * cosine);
		}
		
		public double Angle
		{
			get { return Atan2(Y, X); }
		}

		public Point2d Scale(double sx, double sy)
		{
			return new Point2d(_x * sx, _y * sy);
		}

		public double Dot(Point2d p)
		{
			return _x * p._x + _y * p._y;
		}

		public double Cross(Point2d b)
		{
			return _x * b._y - _y * b._x;
		}

		/// <summary>
		/// A zero vector returns Zero instead of dividing by zero.
		/// </summary>
		public Point2d Unit()
		{
			var abs = this.Abs();
			
			if(object.Equals(abs, 0.0))
			{
				return Point2d.Zero;
			}
			
			return Scale(1 / abs, 1 / abs);
		}

		public double Area()
		{
			return Math.Abs(_x * _y);
		}

		public Point2d Center(Point2d p)
		{
			return (this + p) / 2d;
		}

		/// <summary>
		/// Mirrors across the horizontal line y = flipPoint, giving 2·flipPoint − y; y = 2 with
		/// flipPoint 5 gives 8.
		/// </summary>
		public Point2d FlipY(double flipPoint)
		{
			var diff = flipPoint - _y;
			return new Point2d(_x, _y + (2 * diff));
		}

		public Point2d FlipX(double flipPoint)
		{
			var diff = flipPoint - _x;
			return new Point2d(_x + (2 * diff), _y);
		}

		public Point2d Round(int digits)
		{
			return new Point2d(Math.Round(_x, digits), Math.Round(_y, digits));
		}

		/// <summary>
		///     Computes the intersection of two bounded lines using line-line intersection. The bounded lines
		/// are assumed to be directed vectors that run from pointA1->pointA2 and from pointB1->pointB2.
		/// </summary>
		/// <param name="ptA1">Line 1 start point.</param>
		/// <param name="ptA2">Line 1 end point.</param>
		/// <param name="ptB1">Line 2 start point.</param>
		/// <param name="ptB2">Line 2 end point.</param>
		/// <param name="ptOut">Intersection point if it exists, else Zero.</param>
		public static IntersectionCode Intersection(Point2d ptA1, Point2d ptA2, Point2d ptB1, Point2d ptB2, out Point2d ptOut, double tolerence = 0.001)
		{
			ptOut = Point2d.Zero;
			var dir1 = ptA2 - ptA1;
			var dir2 = ptB2 - ptB1;
			var denom = dir1.Cross(dir2);

			// An exactly zero cross product with a zero-length direction means one input is a
			// single point, so no line can be formed.
			if (Equals(denom, 0d))
			{
				if (dir1.IsZero || dir2.IsZero)
				{
					return IntersectionCode.InputWasPoint;
				}
			}

			// The parallel threshold scales with the dot product of the directions, so it grows
			// with segment length and shrinks toward zero as the directions approach
			// perpendicular.
			var tolval = tolerence * dir1.Dot(dir2);
			
			if (Math.Abs(denom) <= Math.Abs(tolval))
			{
				// Near-parallel input counts as collinear only when B1 is near line A and an end
				// of A touches an end of B. Overlapping collinear segments without a shared end
				// still report InputWasParallel.
				if (Math.Abs(ptB1.DistanceToLine(ptA1, ptA2)) < tolerence)
				{
					if (ptA1.DistanceTo(ptB1) < tolerence || ptA1.DistanceTo(ptB2) < tolerence)
					{
						ptOut = ptA1;
						return IntersectionCode.InputWasCollinear;
					}

					if (ptA2.DistanceTo(ptB1) < tolerence || ptA2.DistanceTo(ptB2) < tolerence)
					{
						ptOut = ptA2;
						return IntersectionCode.InputWasCollinear;
					}
				}

				return IntersectionCode.InputWasParallel;
			}

			// Intersects the two infinite lines using endpoint cross products. Example: A
			// (0,0)→(2,2) and B (0,2)→(2,0) give denom = −8, crossA = 0 and crossB = −4, so the
			// point is (−8/−8, −8/−8) = (1, 1).
			var crossA = ptA1.Cross(ptA2);
			var crossB = ptB1.Cross(ptB2);
			ptOut = new Point2d((dir1._x * crossB - dir2._x * crossA) / denom, (dir1._y * crossB - dir2._y * crossA) / denom);
			// The code is 1, plus 1 when the point is on segment A and plus 2 when it is on
			// segment B, so 1 to 4 mean neither, A only, B only and both. IsBetween uses its own
			// default tolerance of 0.2 here.
			var onA = 1;

			if (ptOut.IsBetween(ptA1, ptA2) || ptOut.DistanceTo(ptA1) < tolerence || ptOut.DistanceTo(ptA2) < tolerence)
			{
				onA++;
			}

			if (ptOut.IsBetween(ptB1, ptB2) || ptOut.DistanceTo(ptB1) < tolerence || ptOut.DistanceTo(ptB2) < tolerence)
			{
				onA += 2;
			}

			return (IntersectionCode)onA;
		}

		/// <summary>
		/// Component-wise minimum; Maximize is the matching maximum, and together they give the
		/// corners of a box around the two points.
		/// </summary>
		public Point2d Minimize(Point2d testPoint)
		{
			return new Point2d(_x > testPoint._x ? testPoint._x : _x, _y > testPoint._y ? testPoint._y : _y);
		}

		public Point2d Maximize(Point2d fpTest)
		{
			return new Point2d(_x < fpTest._x ? fpTest._x : _x, _y < fpTest._y ? fpTest._y : _y);
		}

		/// <summary>
		/// Foot of the perpendicular from this point onto the line through pt1 and pt2. Example:
		/// pt1 (0, 0), pt2 (2, 0) and this point (1, 3) give denom = 4 and the result (1, 0). Equal
		/// pt1 and pt2 give 0/0, and the constructor throws on the NaN.
		/// </summary>
		public Point2d Perpendicular(Point2d pt1, Point2d pt2)
		{
			var diff = pt2 - pt1;
			var diffsqr = new Point2d(diff._x * diff._x, diff._y * diff._y);
			var denom = diffsqr._x + diffsqr._y;

			return new Point2d((pt1._x * diffsqr._y + _x * diffsqr._x + (_y - pt1._y) * diff._x * diff._y) / denom, (pt1._y * diffsqr._x + _y * diffsqr._y + (_x - pt1._x) * diff._x * diff._y) / denom);
		}

		/// <summary>
		/// Linear interpolation: 0 gives this point and 1 gives pt; values outside [0, 1]
		/// extrapolate along the line.
		/// </summary>
		public Point2d PointAtFraction(Point2d pt, double fraction)
		{
			return (pt - this) * fraction + this;
		}

		/// <summary>
		/// Moves toward p by the distance; a zero distance or coincident points return this point
		/// unchanged.
		/// </summary>
		public Point2d PointAtDistance(Point2d p, double distance)
		{
			var dDist = DistanceTo(p);
			
			if (Equals(distance, 0d) || Equals(dDist, 0d)) return this;
			
			return PointAtFraction(p, distance / dDist);
		}

		/// <summary>
		/// Rescales this vector to the given length. A zero vector has no direction, so the result
		/// is placed on the x axis at (distance, 0).
		/// </summary>
		public Point2d PointAtDistance(double distance)
		{
			double dDist = Abs();
			var res = this;

			if (Equals(distance, 0d))
				res = Zero;
			else if (Equals(dDist, 0.0))
				res = res.WithX(distance);
			else
				res *= distance / dDist;

			return res;
		}
		
		public Point2d PointAtDistanceAtAngle(double distance, double angle)
		{
			return this + distance * new Point2d(Cos(angle), Sin(angle));
		}

		public bool IsZero
		{
			get
			{
				return Equals(X, 0.0) && Equals(Y, 0.0);
			}
		}

		public bool IsInvalid => double.IsNegativeInfinity(_x) || double.IsNegativeInfinity(_y);

		/// <summary>
		/// Compares squared distances to avoid a square root; points on the boundary count as
		/// inside.
		/// </summary>
		public bool IsWithinCircle(Point2d point, double tolerance = 0.011)
		{
			var dX = this.X - point.X;
			var dY = this.Y - point.Y;
			
			return dX * dX + dY * dY <= tolerance * tolerance;
		}

		/// <summary>
		///     Checks whether the current point lies between two line endpoints and within tolerance of the line through them.
		/// </summary>
		/// <param name="p1">pt1.</param>
		/// <param name="p2">pt2.</param>
		public bool IsBetween(Point2d p1, Point2d p2, double tolerance = 0.2)
		{
			var total = p1.DistanceToSquared(p2);
			
			if (Equals(total, 0))
				return false;

			if (DistanceToSquared(p1) > total)
				return false;
			
			if (DistanceToSquared(p2) > total)
				return false;
			
			return DistanceToLineSquared(p1, p2) <= tolerance * tolerance;
		}
		
		/// <summary>
		///     Returns 1 if 'this' best matches with p1
		///     2 if 'this' best matches with p2
		///     0 if there is no match
		/// </summary>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		/// <param name="tolerance"></param>
		/// <returns></returns>
		public int BestMatch(Point2d p1, Point2d p2, double tolerance)
		{
			var first = Math.Abs(DistanceTo(p1));
			var second = Math.Abs(DistanceTo(p2));

			if (first <= second)
			{
				if (first <= tolerance)
					return 1;

				return 0;
			}

			if (second <= tolerance)
				return 2;

			return 0;
		}

		/// <summary>
		/// Treats this point as a direction through the origin and compares the signs of its cross
		/// products with p1 and p2. If either point lies on that line the product is zero, giving
		/// Colinear.
		/// </summary>
		public SameSideCode SameSide(Point2d p1, Point2d p2)
		{
			var value = Cross(p1) * Cross(p2);
			
			if (value < 0)
				return SameSideCode.OppositeSides;

			if (value > 0)
				return SameSideCode.SameSide;

			return SameSideCode.Colinear;
		}

		public bool BetweenY(double y0, double y1)
		{
			return _y >= y0 && _y <= y1;
		}

		public bool BetweenX(double x0, double x1)
		{
			return _x >= x0 && _x <= x1;
		}

		/// <summary>
		///     Determines whether the current point lies rotationally between 2 other points.
		/// </summary>
		public bool WithinAngle(Point2d p1, Point2d p2)
		{
			var pCross = p1.Cross(p2);
			var res = Sign(pCross);
			return res * Cross(p2) > 0 && res * p1.Cross(this) > 0;
		}
		
		public string ToPsxmlString(string format, IFormatProvider formatProvider)
		{
			NumberFormatInfo sepInfo = NumberFormatInfo.GetInstance(formatProvider);
			var sType = "{0:" + format + "}" + sepInfo.NumberGroupSeparator + "{1:" + format + "}";
			return String.Format(formatProvider, sType, this.X, this.Y);
		}

		/// <summary>
		///     Attempts to parse a string for two double values comma separated.
		/// </summary>
		/// <param name="str">String to parse in "X,Y" format.</param>
		/// <param name="styles">One or more enumeration values that indicate the styles that can be present in s for the parse operation to succeed.</param>
		/// <param name="format">An object that supplies culture-specific parsing information about s.</param>
		/// <param name="pt">Resulting Point2d object.</param>
		public static bool TryParse(string str, NumberStyles styles, IFormatProvider format, out Point2d pt)
		{
			double nX;
			double nY;
			pt = Zero;
			string groupSep = NumberFormatInfo.GetInstance(format).NumberGroupSeparator;
			string[] xy = str.Split(new string[] { groupSep }, StringSplitOptions.None);

			if (xy.Length == 2 && Double.TryParse(xy[0], styles, format, out nX) && Double.TryParse(xy[1], styles, format, out nY))
			{
				try
				{
					pt = new Point2d(nX, nY);
					return true;
				}
				catch (ArgumentOutOfRangeException)
				{
				}
			}

			return false;
		}

		public RectangularBounds GetBounds()
		{
			return new RectangularBounds(this);
		}

		#endregion

		#region STATIC ORIGIN METHODS
		
		/// <summary>
		/// Keeps a running mean instead of a sum. Example: (0,0), (2,0), (4,0) give (0,0), then
		/// (1,0), then (1,0)·2/3 + (4,0)/3 = (2,0). An empty sequence returns Zero.
		/// </summary>
		internal static Point2d Average(IEnumerable<Point2d> points)
		{
			double n = 0;
			var avg = Point2d.Zero;
			foreach(var pt in points)
			{
				if(Equals(n, 0d))
				{
					avg = pt;
				}
				else
				{
					avg = avg * (n / (n + 1) ) + pt / (n + 1);
				}
				n++;
			}
			
			return avg;
		}

		/// <summary>
		/// A zero vector becomes Zero under Unit, so the dot product is 0 and the result is pi/2.
		/// </summary>
		public static double AngleBetween(Point2d a, Point2d b)
		{
			// Unsigned angle in [0, pi]; the dot product is clamped to [-1, 1] because rounding
			// can push it slightly past 1.
			return Acos(Max(-1d, Min(1d, a.Unit().Dot(b.Unit()))));
		}

		/// <summary>
		/// Signed length of this vector along other; a zero other yields 0 because Unit returns
		/// Zero.
		/// </summary>
		public double ScalarProjection(Point2d other)
		{
			return Dot(other.Unit());
		}

		public Point2d VectorProjection(Point2d other)
		{
			return ScalarProjection(other) * other.Unit();
		}

		/// <summary>
		/// Uses a fixed 0.011 tolerance and tries start-start, start-end, end-start and end-end in
		/// order, the first match winning. Each case also requires the opposite pair of ends to be
		/// apart. Segments sharing both ends, or either one shorter than the tolerance, give None
		/// with commonPoint set to Zero.
		/// </summary>
		public static JoinStyle GetJoinStyle(out Point2d commonPoint, Point2d start1, Point2d end1, Point2d start2, Point2d end2)
		{
			if(start1.DistanceTo(end1) <= 0.011 || start2.DistanceTo(end2) <= 0.011)
			{
				commonPoint = Point2d.Zero;
				return JoinStyle.None;
			}
			
			if(start1.DistanceTo(start2) <= 0.011 && end1.DistanceTo(end2) > 0.011)
			{
				commonPoint = start1;
				return JoinStyle.StartToStart;
			}
			
			if(start1.DistanceTo(end2) <= 0.011 && end1.DistanceTo(start2) > 0.011)
			{
				commonPoint = start1;
				return JoinStyle.StartToEnd;
			}
			
			if(end1.DistanceTo(start2) <= 0.011 && start1.DistanceTo(end2) > 0.011)
			{
				commonPoint = end1;
				return JoinStyle.EndToStart;
			}

			if(end1.DistanceTo(end2) <= 0.011 && start1.DistanceTo(start2) > 0.011)
			{
				commonPoint = end1;
				return JoinStyle.EndToEnd;
			}
			
			commonPoint = Point2d.Zero;
			return JoinStyle.None;
		}

		#endregion
	}
	 
	/// <summary>
	/// Connects Point2d to TypeConverter-based property editing and designer code serialization.
	/// </summary>
	public class Point2dConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string s = value as string;
			if (s == null)
				return base.ConvertFrom(context, culture, value);

			Point2d result;
			if (!Point2d.TryParse(s, NumberStyles.Float, culture, out result))
				throw new ArgumentException("Point2d parse failed.");

			return result;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is Point2d)
			{
				Point2d pt = (Point2d)value;

				if (destinationType == typeof(string))
				{
					// Writes three decimals in the given culture, so a round trip through
					// ConvertFrom drops any precision beyond that.
					return pt.ToString("0.000", culture);
				}

				

				if (destinationType == typeof(InstanceDescriptor))
				{
					// Lets designer serializers emit a call to the (double, double) constructor.
					return new InstanceDescriptor(typeof(Point2d).GetConstructor(new[] { typeof(Double), typeof(Double) }), new object[] { pt.X, pt.Y });
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			var x = propertyValues["X"];
			var y = propertyValues["Y"];
			
			// Both the X and the Y entry must be boxed doubles; anything else, boxed integers
			// included, throws.
			if ((x == null || y == null) || !(x is double) || !(y is double))
				throw new ArgumentException("Invalid property value.");

			return new Point2d((double)x, (double)y);
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return TypeDescriptor.GetProperties(typeof(Point2d), attributes).Sort(new[] { "X", "Y" });
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
