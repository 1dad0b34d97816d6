/*
 * Immutable pair of the plotting tool to add and the tool collection source it belongs to.
 */
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Project
{
	internal class AddPlottingToolData
	{
		public AddPlottingToolData(Tool tool, IToolCollectionSource toolCollectionSource)
		{
			Tool = tool;

			ToolCollectionSource = toolCollectionSource;
		}

		public Tool Tool { get; }

		public IToolCollectionSource ToolCollectionSource { get; }
	}
}
