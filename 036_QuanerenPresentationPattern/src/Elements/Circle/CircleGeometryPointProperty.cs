using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.Circle
{
	/// <summary>
	/// Enumerates the different properties of a <see cref="CircleGeometryPoint" />.
	/// </summary>
	public enum CircleGeometryPointProperty
	{
		/// <summary>
		/// The <see cref="GeometryPoint.Center" /> property.
		/// </summary>
		[Description("Center")]
		Center,

		/// <summary>
		/// The <see cref="Radius" /> property.
		/// </summary>
		[Description("Radius")]
		Radius,

		/// <summary>
		/// The <see cref="Diameter" /> property.
		/// </summary>
		[Description("Diameter")]
		Diameter
	}
}
