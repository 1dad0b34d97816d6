using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
	/// <summary>
	/// Enumerates the different properties of a <see cref="RectangleGeometryPointProperty" />.
	/// </summary>
	public enum RectangleGeometryPointProperty
	{
		/// <summary>
		/// The <see cref="GeometryPoint.Center" /> property.
		/// </summary>
		[Description("Center")]
		Center,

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
		/// The <see cref="C" /> property.
		/// </summary>
		[Description("C")]
		C,

		/// <summary>
		/// The <see cref="D" /> property.
		/// </summary>
		[Description("D")]
		D
	}
}
