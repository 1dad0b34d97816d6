namespace Quaneren.Presentation.Pattern.Elements.Arc
{
	/// <summary>
	/// Provides the z-ordering of the geometry points rendered to the editor. The lower the
	/// <see cref="int">integer</see> values of the constants defined in this class, the higher
	/// the z-order of the rendered geometry point as it relates to other geometry points.
	/// </summary>
	public static class ArcGeometryPointPriority
	{
		/// <summary>
		/// Center draws on top, then the midpoint, then the start, then the end, since lower values
		/// are drawn higher.
		/// </summary>
		public static readonly int Center = 0;
		public static readonly int Start = 2;
		public static readonly int Middle = 1;
		public static readonly int End = 3;
	}
}
