using System;

namespace Quaneren.Core.Mathematics
{
	/// <summary>
	/// Angle constants for a full turn.
	/// </summary>
	public static class MathUtils
	{
		/// <summary>
		/// A full turn in radians, 2π.
		/// </summary>
		public const double Tau = 2.0 * Math.PI;

		/// <summary>
		/// A full turn in radians as a float.
		/// </summary>
		public const float ConstantTauF = (float)Tau;
	}
}
