using System.Globalization;

namespace Quaneren.Core.Mathematics
{
	/// <summary>
	/// Extension methods for the double structure.
	/// </summary>
	public static class DoubleExtensions
	{
		/// <summary>
		/// Tries the parse.
		/// </summary>
		/// <param name="s">The string.</param>
		/// <param name="culture">The culture.</param>
		/// <param name="result">The result.</param>
		public static bool TryParse(this string s, NumberFormatInfo culture, out double result)
		{
			return double.TryParse(s, NumberStyles.AllowDecimalPoint | NumberStyles.Float | NumberStyles.AllowThousands, culture, out result);
		}

		public static double ToDegrees(this double radians) => CallabexMath.ToDegrees(radians);

		public static double ToRadians(this double degrees) => CallabexMath.ToRadians(degrees);

		public static double ConstrainAngle(this double angle, bool isRadians = true)
		{
			// Result lies in [0, tau); a negative exact multiple gives tau instead of 0.
			double tau = isRadians ? MathUtils.Tau : 360;
			if (angle < 0)
				return    angle % tau         + tau;
			if (angle >= tau)
				return angle % tau;
			return angle;
		}

		/// <summary>
		/// Clamps the magnitude to at most tau keeping the sign; with useZeroForTau a full turn or
		/// more becomes 0.
		/// </summary>
		public static double RestrainRadians(this double radians, bool useZeroForTau = false)
		{
			int sign = System.Math.Sign(radians);
			double r = System.Math.Abs(radians);

			if (r >= MathUtils.Tau)
			{
				r = useZeroForTau ? 0 : MathUtils.Tau;
			}

			if (useZeroForTau && r == 0)
				return 0;

			return  r * sign;
		}

		/// <summary>
		/// Returns the degrees constrained to within the range of ±360°
		/// </summary>
		/// <param name="degrees"> Degrees. </param>
		/// <returns> double </returns>
		public static double RestrainDegrees(this double degrees)
		{
			int sign = System.Math.Sign(degrees);
			double d = System.Math.Abs(degrees);

			// Clamps to ±360 without wrapping, e.g. 725 gives 360 and -30 stays -30.
			return (d > 360 ? 360 : d) * sign;
		}

		/// <summary>
		/// Checks if the angle is approximately the same angle as angle2.
		/// </summary>
		/// <param name="angle1">The angle.</param>
		/// <param name="angle2">The angle2.</param>
		/// <param name="tolerance">The tolerance.</param>
		/// <returns>
		///   <c>true</c> if [is same as] [the specified angle2]; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsSameAngleAs(this double angle1, double angle2, double tolerance = 0.001)
		{
			// The difference is wrapped into [0, tau), so angles just either side of a full turn
			// also count as equal.
			double diff = System.Math.Abs(angle1 - angle2).ConstrainAngle(true);
			return diff <= tolerance || diff >= MathUtils.Tau - tolerance;
		}

		/// <summary>
		/// Stores a in b and returns b's old value; the caller must assign the result to complete
		/// the swap.
		/// </summary>
		public static double Swap(this double a, ref double b)
		{
			double tmp = b;
			b = a;
			return tmp;
		}
	}
}
