// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.Font
{
	/// <summary>
	/// Enumerates the different focus properties of a <see cref="FontGeometry" />.
	/// </summary>
	public enum FontGeometryFocusProperty
	{
		/// <summary>
		/// The <see cref="FontGeometry.Text" /> property.
		/// </summary>
		Text,

		/// <summary>
		/// The <see cref="FontGeometry.Width" /> property.
		/// </summary>
		Width
	}
}
