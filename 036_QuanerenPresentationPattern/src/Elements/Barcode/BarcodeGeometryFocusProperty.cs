// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
	/// <summary>
	/// Enumerates the different focus properties of a <see cref="BarcodeGeometry" />.
	/// </summary>
	public enum BarcodeGeometryFocusProperty
	{
		/// <summary>
		/// The <see cref="BarcodeGeometry.Text" /> property.
		/// </summary>
		Text
	}
}
