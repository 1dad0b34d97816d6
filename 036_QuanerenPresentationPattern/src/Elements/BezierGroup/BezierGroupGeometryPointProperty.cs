using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.BezierGroup
{
	/// <summary>
	/// Enumerates the different properties of a <see cref="BezierGroupGeometryPointProperty" />.
	/// </summary>
	public enum BezierGroupGeometryPointProperty
	{
		/// <summary>
		/// The <see cref="GeometryPoint.Start" /> property.
		/// </summary>
		[Description("Start")]
		Start,

		/// <summary>
		/// The <see cref="StartHandle" /> property.
		/// </summary>
		[Description("Handle")]
		StartHandle,

		/// <summary>
		/// The <see cref="CurveHandle" /> property.
		/// </summary>
		[Description("Handle")]
		CurveHandle,

		/// <summary>
		/// The <see cref="CurvePoint" /> property.
		/// </summary>
		[Description("Point")]
		CurvePoint,

		/// <summary>
		/// The <see cref="EndHandle" /> property.
		/// </summary>
		[Description("Handle")]
		EndHandle,

		/// <summary>
		/// The <see cref="GeometryPoint.End" /> property.
		/// </summary>
		[Description("End")]
		End
	}
}
