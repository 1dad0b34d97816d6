using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
	/// <summary>
	/// Enumerates the different properties of a <see cref="BarcodeGeometryPoint" />.
	/// </summary>
	public enum BarcodeGeometryPointProperty
	{
		/// <summary>
		/// The <see cref="GeometryPoint.Center" /> property.
		/// </summary>
		[Description("Center")]
		Center
	}
}
