/*
 * Immutable set of the tool being replaced, its replacement and the tool collection source that
 * holds them.
 */
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Project
{
	internal class ReplacePlottingToolData
	{
		public ReplacePlottingToolData(Tool oldTool, Tool newTool, IToolCollectionSource toolCollectionSource)
		{
			OldTool = oldTool;

			NewTool = newTool;

			ToolCollectionSource = toolCollectionSource;
		}

		public Tool OldTool { get; }

		public Tool NewTool { get; }

		public IToolCollectionSource ToolCollectionSource { get; }
	}
}
