using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.Ellipse
{
	/// <summary>
	/// Enumerates the different properties of a <see cref="EllipseGeometryPointProperty" />.
	/// </summary>
	public enum EllipseGeometryPointProperty
	{
		/// <summary>
		/// The <see cref="A" /> property.
		/// </summary>
		[Description("A")]
		A,

		/// <summary>
		/// The <see cref="B" /> property.
		/// </summary>
		[Description("B")]
		B,

		/// <summary>
		/// The <see cref="GeometryPoint.Center" /> property.
		/// </summary>
		[Description("Center")]
		Center
	}
}
