using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.Font
{
	/// <summary>
	/// Enumerates the different properties of a <see cref="FontGeometryPoint" />.
	/// </summary>
	public enum FontGeometryPointProperty
	{
		/// <summary>
		/// The <see cref="GeometryPoint.Center" /> property.
		/// </summary>
		[Description("Center")]
		Center,

		/// <summary>
		/// The <see cref="UpperLeft" /> property.
		/// </summary>
		[Description("UpperLeft")]
		UpperLeft,

		/// <summary>
		/// The <see cref="UpperRight" /> property.
		/// </summary>
		[Description("UpperRight")]
		UpperRight,

		/// <summary>
		/// The <see cref="LowerRight" /> property.
		/// </summary>
		[Description("LowerRight")]
		LowerRight,

		/// <summary>
		/// The <see cref="LowerLeft" /> property.
		/// </summary>
		[Description("LowerLeft")]
		LowerLeft
	}
}
