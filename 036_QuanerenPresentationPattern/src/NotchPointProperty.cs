using System.ComponentModel;

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Enumerates the different properties of a NotchPoint.
	/// </summary>
	public enum NotchPointProperty
	{
		/// <summary>
		/// The <see cref="NotchPoint.Point" /> property.
		/// </summary>
		[Description("Point")]
		Point
	}
}
