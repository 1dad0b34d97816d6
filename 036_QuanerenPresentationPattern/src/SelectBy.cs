// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Criterion used to widen a selection to similar elements.
	/// </summary>
	public enum SelectBy
	{
		/// <summary>
		/// Restricts selection to elements of the same type.
		/// </summary>
		ElementType,

		/// <summary>
		/// Restricts selection to elements of the same tool.
		/// </summary>
		PlottingTool
	}
}
