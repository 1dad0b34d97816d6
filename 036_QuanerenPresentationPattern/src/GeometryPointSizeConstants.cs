// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Pairs a point size with a smaller selection size for each of three scales, for example small
	/// 3.5 with 1.5.
	/// </summary>
	public static class GeometryPointSizeConstants
	{
		public const float SmallSize = 3.500f;
		public const float SmallSelectionSize = 1.500f;
		public const float MediumSize = 4.500f;
		public const float MediumSelectionSize = 2.000f;
		public const float LargeSize = 5.500f;
		public const float LargeSelectionSize = 3.000f;
	}
}
