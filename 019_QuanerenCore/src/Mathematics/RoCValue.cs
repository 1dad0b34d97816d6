/*
 * Holds curvature as a fraction, so Curvature divides numerator by denominator and
 * RadiusOfCurvature the reverse; FromRadius(4) stores 1 and 4, giving curvature 0.25 and radius 4.
 */
using System;

namespace Quaneren.Core.Mathematics
{
	public struct RoCValue
	{
		private readonly double _numerator;
		private readonly double _denominatorForCurvature;

		public RoCValue(double numeratorForCurvature, double denominatorForCurvature)
		{
			_numerator = numeratorForCurvature;
			_denominatorForCurvature = denominatorForCurvature;
		}

		public static RoCValue FromRadius(double radius)
		{
			return new RoCValue(1, radius);
		}

		public double Curvature => _numerator / _denominatorForCurvature;

		public double RadiusOfCurvature => _denominatorForCurvature / _numerator;

		public override string ToString()
		{
			return String.Format("Radius: {0} (Num: {1}, Denom: {2}", RadiusOfCurvature, _numerator, _denominatorForCurvature);
		}
	}
}
