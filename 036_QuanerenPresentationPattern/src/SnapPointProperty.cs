using System.ComponentModel;

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Enumerates the different properties of a SnapPoint.
	/// </summary>
	public enum SnapPointProperty
	{
		/// <summary>
		/// The <see cref="SnapPoint.Point" /> property.
		/// </summary>
		[Description("Point")]
		Point,

		/// <summary>
		/// The midpoint <see cref="SnapPoint" /> property.
		/// </summary>
		[Description("Midpoint")]
		Midpoint,

		/// <summary>
		/// The center <see cref="SnapPoint" /> property.
		/// </summary>
		[Description("Center")]
		Center,

		/// <summary>
		/// The perpendicular <see cref="SnapPoint" /> property.
		/// </summary>
		[Description("Perpendicular")]
		Perpendicular,

		/// <summary>
		/// The tangent <see cref="SnapPoint" /> property.
		/// </summary>
		[Description("Tangent")]
		Tangent,

		/// <summary>
		/// The intersection <see cref="GeometryPoint" /> property.
		/// </summary>
		[Description("Intersection")]
		Intersection,

		/// <summary>
		/// The <see cref="SnapPoint" /> property defining a guide.
		/// </summary>
		[Description("Guide")]
		Guide
	}
}
