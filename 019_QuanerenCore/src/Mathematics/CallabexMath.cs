using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Mathematics
{
	/// <summary>
	/// Angle conversions and the measured radius of a rounded corner.
	/// </summary>
	public static class CallabexMath
	{
		public const double TwoPi = MathUtils.Tau;

		public const double HalfPI = Math.PI / 2.0;

		public static double ToDegrees(double radians) => radians * 180.0 / Math.PI;

		public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;

		/// <summary>
		/// Radius of the circular fillet that leaves the same area between itself and the two legs
		/// of a corner as the given curve. The area is that of the polygon made of the curve's
		/// points and the corner; angle is the angle between the legs at the corner. A fillet of
		/// radius r in a corner of angle θ leaves r²(cot(θ/2) - (π - θ)/2).
		/// </summary>
		public static double CalcRadiusFromArea(List<Point2d> points, Point2d corner, double angle)
		{
			var polygon = new List<Point2d>(points) { corner };
			var area = 0.0;
			for (var i = 0; i < polygon.Count; i++)
			{
				var a = polygon[i];
				var b = polygon[(i + 1) % polygon.Count];
				area += a.X * b.Y - b.X * a.Y;
			}
			area = Math.Abs(area) / 2.0;

			var factor = 1.0 / Math.Tan(angle / 2.0) - (Math.PI - angle) / 2.0;
			if (factor <= 0 || double.IsNaN(factor) || double.IsInfinity(factor))
			{
				return 0.0;
			}
			return Math.Sqrt(area / factor);
		}
	}
}
