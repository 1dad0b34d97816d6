using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.Point
{
	/// <summary>
	/// Enumerates the different properties of a <see cref="PointGeometryPoint" />.
	/// </summary>
	public enum PointGeometryPointProperty
	{
		/// <summary>
		/// The <see cref="GeometryPoint.Center" /> property.
		/// </summary>
		[Description("Center")]
		Center,

		/// <summary>
		/// The <see cref="Point" /> property.
		/// </summary>
		[Description("Point")]
		Point
	}
}
