namespace Quaneren.Presentation.Pattern.Elements.Shared
{
	/// <summary>
	/// Enumerates the different focus properties of a NotchGeometryPoint.
	/// </summary>
	public enum NotchPropertiesFocusProperty
	{
		/// <summary>
		/// Provides access to the <see cref="NotchGeometryPoint.Style" /> property.
		/// </summary>
		Style,

		/// <summary>
		/// Provides access to the <see cref="NotchGeometryPoint.Placement" /> property.
		/// </summary>
		Placement,

		/// <summary>
		/// Provides access to the <see cref="NotchGeometryPoint.Width" /> property.
		/// </summary>
		Width,

		/// <summary>
		/// Provides access to the <see cref="NotchGeometryPoint.Depth" /> property.
		/// </summary>
		Depth,

		/// <summary>
		/// Provides access to the <see cref="NotchGeometryPoint.LocationAs" /> property.
		/// </summary>
		LocationAs,

		/// <summary>
		/// Provides access to the <see cref="NotchGeometryPoint.Tool" /> property.
		/// </summary>
		Tool
	}
}
