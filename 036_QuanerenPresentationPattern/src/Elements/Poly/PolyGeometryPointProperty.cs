using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.Poly
{
	/// <summary>
	/// Enumerates the different properties of a <see cref="PolyGeometryPointProperty" />.
	/// </summary>
	public enum PolyGeometryPointProperty
	{
		/// <summary>
		/// The <see cref="GeometryPoint.Start" /> property.
		/// </summary>
		[Description("Start")]
		Start,

		/// <summary>
		/// The <see cref="Point" /> property.
		/// </summary>
		[Description("Point")]
		Point,

		/// <summary>
		/// The <see cref="GeometryPoint.End" /> property.
		/// </summary>
		[Description("End")]
		End
	}
}
