using System;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Enumerates the different display flags of <see cref="GeometryPoint" />.
	/// </summary>
	[Flags]
	public enum SelectionVisibilityFlags
	{
		/// <summary>
		/// Indicates that <see cref="GeometryPoint" /> won't be shown.
		/// </summary>
		None,

		/// <summary>
		/// Indicates that the start <see cref="GeometryPoint" /> will be shown.
		/// </summary>
		StartGeometryPoint = 0x1 << 0,

		/// <summary>
		/// Indicates that the end <see cref="GeometryPoint" /> collection will be shown.
		/// </summary>
		OtherGeometryPoints = 0x1 << 1,

		/// <summary>
		/// Indicates that the end <see cref="GeometryPoint" /> will be shown.
		/// </summary>
		EndGeometryPoint = 0x1 << 2,

		/// <summary>
		/// Indicates that the handle <see cref="GeometryPoint" /> will be shown.
		/// </summary>
		HandleGeometryPoint = 0x1 << 3,

		/// <summary>
		/// Indicates that <see cref="NotchPoint" /> will be shown.
		/// </summary>
		NotchPoints = 0x1 << 4,

		/// <summary>
		/// Indicates that <see cref="SnapPoint" /> will be shown.
		/// </summary>
		SnapPoints = 0x1 << 5,

		/// <summary>
		/// Indicates that the start, midpoints, and end <see cref="GeometryPoint" /> will be shown.
		/// </summary>
		GeometryPoints = StartGeometryPoint | OtherGeometryPoints | EndGeometryPoint | HandleGeometryPoint,

		/// <summary>
		/// Indicates that the start, midpoints, and end <see cref="GeometryPoint" /> will be shown, excluding handle
		/// <see cref="GeometryPoint" />.
		/// </summary>
		GeometryPointsExceptHandles = StartGeometryPoint | OtherGeometryPoints | EndGeometryPoint,

		/// <summary>
		/// Indicates that all <see cref="InteractivePoint" /> excluding <see cref="SnapPoint" /> will be shown.
		/// </summary>
		AllExceptSnapPoints = GeometryPoints | NotchPoints,

		/// <summary>
		/// Indicates that all <see cref="InteractivePoint" /> will be shown.
		/// </summary>
		All = GeometryPoints | NotchPoints | SnapPoints
	}
}
