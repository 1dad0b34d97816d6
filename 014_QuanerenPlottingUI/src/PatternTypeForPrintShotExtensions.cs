/*
 * Classifies print-shot pattern types by size and by single versus multiple; any enum value not
 * named in a test answers false to it.
 */
namespace Quaneren.Plotting.UI
{
	public static class PatternTypeForPrintShotExtensions
	{
		public static bool IsLarge(this PatternTypeForPrintShot p)
		{
			return p == PatternTypeForPrintShot.LargeSingle || p == PatternTypeForPrintShot.LargeMultiple;
		}

		public static bool IsSingle(this PatternTypeForPrintShot p)
		{
			return p == PatternTypeForPrintShot.LargeSingle || p == PatternTypeForPrintShot.SmallSingle;
		}
	}
}
