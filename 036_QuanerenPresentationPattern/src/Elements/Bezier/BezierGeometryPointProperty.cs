using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
	/// <summary>
	/// Enumerates the different properties of a <see cref="BezierGeometryPointProperty" />.
	/// </summary>
	public enum BezierGeometryPointProperty
	{
		/// <summary>
		/// The <see cref="GeometryPoint.Start" /> property.
		/// </summary>
		[Description("Start")]
		Start,

		/// <summary>
		/// The <see cref="StartHandle" /> property.
		/// </summary>
		[Description("StartHandle")]
		StartHandle,

		/// <summary>
		/// The <see cref="EndHandle" /> property.
		/// </summary>
		[Description("EndHandle")]
		EndHandle,

		/// <summary>
		/// The <see cref="GeometryPoint.End" /> property.
		/// </summary>
		[Description("End")]
		End
	}
}
