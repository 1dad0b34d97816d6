/*
 * Immutable double-precision 3D value used both as a position and as a vector, with arithmetic
 * operators, dot and cross products, length, normalisation and axis rotations that all return new
 * instances. The three private fields carry the data-contract names X, Y and Z, so the serialised
 * form is tied to those names. Text comes in three forms: the current-culture ToString, the
 * invariant ToStringInvariant shown by the debugger, and ToPsxmlString, whose output TryParse
 * reads back when given the same format provider.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using static System.Math;

namespace Quaneren.Core.Geometry
{
	/// <summary>
	/// Immutable 3D point or vector, the three-dimensional counterpart of Point2d.
	/// </summary>
	[Serializable]
	[DataContract(Name = "Point3d", Namespace = "http://quaneren.com/xml/geometry")]
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
	[Obfuscation(Exclude = true)]
	public struct Point3d : IFormattable
	{
		[DataMember(Name = "X")]
		private readonly double _x;

		[DataMember(Name = "Y")]
		private readonly double _y;

		[DataMember(Name = "Z")]
		private readonly double _z;

		/// <summary>
		/// default(Point3d) equals Zero, and Unit returns it for a zero-length vector.
		/// </summary>
		public static readonly Point3d Zero = new Point3d(0d, 0d, 0d);

		public Point3d(double nx, double ny, double nz)
		{
			_x = nx;
			_y = ny;
			_z = nz;
		}

		public Point3d(Point3d pt) : this(pt._x, pt._y, pt._z)
		{
		}

		public double X => _x;

		public double Y => _y;

		public double Z => _z;

		private string DebuggerDisplay => ToStringInvariant();

		#region INHERITED

		/// <summary>
		/// Throws ArgumentException for any argument that is not a Point3d, null included, instead
		/// of returning false; otherwise defers to ==.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is Point3d))
			{
				throw new ArgumentException("A Point3d can only be compared with another Point3d.");
			}

			var pt3d = (Point3d)obj;
			return this == pt3d;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// XOR of the integer parts, truncated toward zero: (1.2, 2.9, 3.5) gives 1 ^ 2 ^ 3
				// = 0, so points that differ only in their fractions share a hash.
				return (int)_x ^ (int)_y ^ (int)_z;
			}
		}

		public override string ToString()
		{
			// The culture's number group separator goes between the values; with a comma separator
			// this gives text such as 1.5,2,3.
			var sep = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
			return string.Format("{0:R}" + sep + "{1:R}" + sep + "{2:R}", _x, _y, _z);
		}

		public string ToStringInvariant()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:g},{1:g},{2:g}", _x, _y, _z);
		}

		public string ToString(string format, IFormatProvider formatProvider)
		{
			return ToPsxmlString(format, formatProvider);
		}

		#endregion

		#region OPERATORS

		public static bool operator ==(Point3d a, Point3d b)
		{
			// Each pair goes through object.Equals, which boxes the doubles and uses
			// double.Equals: an exact comparison with no tolerance, where NaN equals NaN and 0.0
			// equals -0.0. IsCloseEnough gives a tolerant comparison.
			return Equals(a._x, b._x) && Equals(a._y, b._y) && Equals(a._z, b._z);
		}

		public static bool operator !=(Point3d a, Point3d b)
		{
			return !(a == b);
		}

		public static Point3d operator +(Point3d a, Point3d b)
		{
			return new Point3d(a._x + b._x, a._y + b._y, a._z + b._z);
		}

		public static Point3d operator -(Point3d a)
		{
			return new Point3d(-a._x, -a._y, -a._z);
		}

		public static Point3d operator -(Point3d a, Point3d b)
		{
			return new Point3d(a._x - b._x, a._y - b._y, a._z - b._z);
		}

		public static Point3d operator *(Point3d a, double b)
		{
			return new Point3d(a._x * b, a._y * b, a._z * b);
		}

		/// <summary>
		/// Lets the scalar be written on the left, with the same result as a * b.
		/// </summary>
		public static Point3d operator *(double b, Point3d a)
		{
			return a * b;
		}

		/// <summary>
		/// Dividing by zero gives infinities or NaN, not an exception, as for any double division.
		/// </summary>
		public static Point3d operator /(Point3d a, double b)
		{
			return new Point3d(a._x / b, a._y / b, a._z / b);
		}

		/// <summary>
		/// IndexerName only changes the name the indexer has in other .NET languages; C# callers
		/// still write p[0] to p[2].
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("FromIndex")]
		public double this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return _x;
					case 1: return _y;
					case 2: return _z;
					default:
						throw new IndexOutOfRangeException("Point3d as an array can only be indexed in the range of [0, 2].");
				}
			}
		}

		#endregion

		#region METHODS

		public double Abs()
		{
			return Sqrt(AbsSquared());
		}

		/// <summary>
		/// Avoids the square root when only lengths are compared.
		/// </summary>
		public double AbsSquared()
		{
			return _x * _x + _y * _y + _z * _z;
		}

		public double DistanceTo(Point3d p)
		{
			return (this - p).Abs();
		}

		public double Dot(Point3d p)
		{
			return _x * p._x + _y * p._y + _z * p._z;
		}

		public Point3d Cross(Point3d b)
		{
			// Right-handed: (1,0,0) crossed with (0,1,0) gives (0,0,1).
			return new Point3d(_y * b._z - _z * b._y, _z * b._x - _x * b._z, _x * b._y - _y * b._x);
		}

		public Point3d Unit()
		{
			var abs = Abs();
			// The exact zero check avoids the NaN that 0/0 would give; (3,4,0) has length 5 and
			// becomes (0.6,0.8,0).
			return abs.Equals(0.0) ? Zero : this / abs;
		}

		/// <summary>
		/// Rotates about the X axis by dRads, counter-clockwise looking down the axis toward the
		/// origin.
		/// </summary>
		public Point3d RotateX(double dRads)
		{
			double c = Cos(dRads), s = Sin(dRads);
			return new Point3d(_x, _y * c - _z * s, _y * s + _z * c);
		}

		public Point3d RotateY(double dRads)
		{
			// Turns X toward -Z: (1,0,0) rotated by π/2 gives about (0,0,-1).
			double c = Cos(dRads), s = Sin(dRads);
			return new Point3d(_z * s + _x * c, _y, _z * c - _x * s);
		}

		public Point3d RotateZ(double dRads)
		{
			// (1,0,0) rotated by π/2 gives about (0,1,0), only approximately, because Cos(π/2) is
			// not exactly zero in double arithmetic.
			double c = Cos(dRads), s = Sin(dRads);
			return new Point3d(_x * c - _y * s, _x * s + _y * c, _z);
		}

		public bool IsCloseEnough(Point3d pt, double tolerance)
		{
			// Inclusive: a distance equal to tolerance counts as close.
			return DistanceTo(pt) <= tolerance;
		}

		public string ToPsxmlString(string format, IFormatProvider formatProvider)
		{
			NumberFormatInfo sepInfo = NumberFormatInfo.GetInstance(formatProvider);
			var sep = sepInfo.NumberGroupSeparator;
			// The same format string applies to each coordinate; for example, format g with the
			// invariant culture gives 1,2,3.
			var sType = "{0:" + format + "}" + sep + "{1:" + format + "}" + sep + "{2:" + format + "}";
			return String.Format(formatProvider, sType, _x, _y, _z);
		}

		/// <summary>
		/// Parses three values separated by the culture's group separator, as written by
		/// ToPsxmlString.
		/// </summary>
		public static bool TryParse(string str, NumberStyles styles, IFormatProvider format, out Point3d pt)
		{
			// pt is Zero whenever false is returned.
			pt = Zero;
			if (str == null)
			{
				return false;
			}

			string groupSep = NumberFormatInfo.GetInstance(format).NumberGroupSeparator;
			// The split is on the group separator, so a value whose own text contains it, such as
			// 1,234 from format N, yields more than three parts and the parse fails.
			string[] xyz = str.Split(new[] { groupSep }, StringSplitOptions.None);

			if (xyz.Length == 3
				&& Double.TryParse(xyz[0], styles, format, out var nX)
				&& Double.TryParse(xyz[1], styles, format, out var nY)
				&& Double.TryParse(xyz[2], styles, format, out var nZ))
			{
				pt = new Point3d(nX, nY, nZ);
				return true;
			}

			return false;
		}

		#endregion
	}
}
