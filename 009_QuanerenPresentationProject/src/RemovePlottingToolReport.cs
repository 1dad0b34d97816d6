/*
 * Undo/redo report for removing a plotting tool, with a fixed delete icon, fixed title and
 * description resources, and a locked flag.
 */
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project
{
	public sealed class RemovePlottingToolReport : OperationReport
	{
		public RemovePlottingToolReport(Tool tool) : base()
		{
			// Only the details depend on the tool, for example "Tool: Knife, ID: 3".
			Details = $"Tool: {tool.Name}, ID: {tool.Id}";
		}

		public override string Title => Resources.RemoveTool;

		public override string Description => Resources.ToolWasRemoved;

		public override string ImageName => "Delete";

		public override string Details { get; }

		public override bool IsLocked => true;
	}
}
