using System;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Enumerates the different options available when building <see cref="EntityVisual" />.
	/// </summary>
	[Flags]
	public enum EntityVisualBuildOptions
	{
		/// <summary>
		/// These are bit values, so options can be combined. For example, GeometryPoints |
		/// SnapPoints = 20.
		/// </summary>
		None,
		AlternateElements = 1,
		DynamicEntities = 2,
		GeometryPoints = 4,
		NotchPoints = 8,
		SnapPoints = 16,
		/// <summary>
		/// All equals 31, the five bits set. A new option must also be added here to be included in
		/// All.
		/// </summary>
		All = AlternateElements | DynamicEntities | GeometryPoints | NotchPoints | SnapPoints
	}
}
