namespace Quaneren.Core.Mathematics
{
	public static class FloatExtensions
	{
		/// <summary>
		/// Returns a float precisely constrained to angle with period of TAU (or 360 degrees).
		/// </summary>
		/// <param name="angle">Angle to constrain.</param>
		/// <param name="isRadians">If <code>true</code>, <code>angle</code> is expressed in radians.
		/// Otherwise, <code>angle</code> is assumed to be expressed in degrees.</param>
		public static float ConstrainAngle(this float angle, bool isRadians)
		{
			// Result lies in [0, period). A negative multiple of the period, such as -360, gives
			// 360 rather than 0.
			float constantTau = isRadians ? MathUtils.ConstantTauF : 360;
			if (angle < 0)
			{
				return angle % constantTau + constantTau;
			}
			if (angle >= constantTau)
			{
				return angle % constantTau;
			}
			return angle;
		}
	}
}
