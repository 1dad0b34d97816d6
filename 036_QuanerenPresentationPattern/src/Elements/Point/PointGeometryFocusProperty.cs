// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.Point
{
	/// <summary>
	/// Enumerates the different focus properties of a <see cref="PointGeometry" />.
	/// </summary>
	public enum PointGeometryFocusProperty
	{
		/// <summary>
		/// The <see cref="PointGeometry.Label" /> property.
		/// </summary>
		Label
	}
}
