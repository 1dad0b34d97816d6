/*
 * Undo/redo report for adding a plotting tool, with fixed title and description resources and a
 * locked flag.
 */
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project
{
	public sealed class AddPlottingToolReport : OperationReport
	{
		public AddPlottingToolReport(Tool tool) : base()
		{
			ImageName = ReportHelpers.GetToolIcon(tool);

			// The icon and details are taken from the tool once, in the constructor, giving text
			// like "Tool: Knife ID: 3".
			Details = $"Tool: {tool.Name} ID: {tool.Id}";
		}

		public override string Title => Resources.AddTool;

		public override string Description => Resources.ToolWasAdded;

		public override string ImageName { get; }

		public override string Details { get; }

		public override bool IsLocked => true;
	}
}
