using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Enumerates the different types a <see cref="GeometryPoint" /> can be categorized into.
	/// </summary>
	public enum GeometryPointType
	{
		/// <summary>
		/// The Description text gives each value its display name.
		/// </summary>
		[Description("Start")]
		Start,

		[Description("Midpoint")]
		Midpoint,

		[Description("End")]
		End,

		[Description("Center")]
		Center,

		[Description("Point")]
		Point,

		[Description("Handle")]
		Handle
	}
}
