using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
	/// <summary>
	/// Enumerates the different properties of a <see cref="ArcGeometryPointProperty" />.
	/// </summary>
	public enum ArcGeometryPointProperty
	{
		/// <summary>
		/// The <see cref="GeometryPoint.Center" /> property.
		/// </summary>
		[Description("Center")]
		Center,

		/// <summary>
		/// The <see cref="GeometryPoint.Start" /> property.
		/// </summary>
		[Description("Start")]
		Start,

		/// <summary>
		/// Provides access to the <see cref="Midpoint" /> property.
		/// </summary>
		[Description("Midpoint")]
		Midpoint,

		/// <summary>
		/// Provides access to the <see cref="GeometryPoint.End" /> property.
		/// </summary>
		[Description("End")]
		End,
	}
}
