using System;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Pattern.Parameters
{
	/// <summary>
	/// Used to rebuild the complete presentation of color brushes.
	/// </summary>
	internal class RebuildBrushesParameter
	{
		/// <summary>
		/// Internal, so only this assembly can build it. A null tool collection throws.
		/// </summary>
		public RebuildBrushesParameter(ToolCollection toolCollection)
		{
			ToolCollection = toolCollection ?? throw new ArgumentNullException(nameof(toolCollection));
		}

		public ToolCollection ToolCollection { get; }
	}
}
