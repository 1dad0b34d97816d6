using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.Line
{
	/// <summary>
	/// Enumerates the different properties of a <see cref="LineGeometryPointProperty" />.
	/// </summary>
	public enum LineGeometryPointProperty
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
		B
	}
}
