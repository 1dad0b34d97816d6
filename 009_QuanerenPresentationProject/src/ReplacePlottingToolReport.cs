/*
 * Undo/redo report for modifying a plotting tool, with fixed title and description resources, a
 * locked flag, and details naming both tools.
 */
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project
{
	public sealed class ReplacePlottingToolReport : OperationReport
	{
		public ReplacePlottingToolReport(Tool oldTool, Tool newTool) : base()
		{
			// The icon comes from the new tool, not the old one.
			ImageName = ReportHelpers.GetToolIcon(newTool);

			// Details span two lines, old tool first and new tool second, each showing its name
			// and ID.
			Details = $"Old Tool: {oldTool.Name}, ID: {oldTool.Id}\n" + $"New Tool: {newTool.Name}, ID: {newTool.Id}";
		}

		public override string Title => Resources.ModifyTool;

		public override string Description => Resources.ToolWasModified;

		public override string ImageName { get; }

		public override string Details { get; }

		public override bool IsLocked => true;
	}
}
