/*
 * Immutable set of the plotting tool being removed, the tool that replaces it and the tool
 * collection source involved.
 */
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Project
{
	internal class RemovePlottingToolData
	{
		public RemovePlottingToolData(Tool tool, Tool replacementTool, IToolCollectionSource toolCollectionSource)
		{
			Tool = tool;

			ReplacementTool = replacementTool;

			ToolCollectionSource = toolCollectionSource;
		}

		public Tool Tool { get; }

		public Tool ReplacementTool { get; }

		public IToolCollectionSource ToolCollectionSource { get; }
	}
}
