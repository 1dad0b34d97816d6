/*
 * Spacing defaults: 0.125 between copies and none at the material edge.
 */
namespace Quaneren.Conversion
{
	public static class Defaults
	{
		public const double InterCopySpacing = 0.125;

		public const double MaterialEdgeSpacing = 0.0;
	}
}
