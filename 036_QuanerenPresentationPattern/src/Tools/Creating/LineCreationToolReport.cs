/*
 * Produces the undo/redo entry for a created line, describing its two endpoints A and B to three
 * decimals and storing the identification list for that single entity as Details.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public class LineCreationToolReport : OperationReport
	{
		public LineCreationToolReport(LineEntity entity)
		{
			// For instance, A at (0, 0) and B at (12.5, 3) give the entries "A: 0.000, 0.000" and
			// "B: 12.500, 3.000".
			var header = EntityReportHelpers.BuildLineSeparatedAggregate(
				string.Format("{0}: {1:F3}, {2:F3}", "A", entity.A.X, entity.A.Y),
				string.Format("{0}: {1:F3}, {2:F3}", "B", entity.B.X, entity.B.Y));
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, new[] { entity });
		}

		public override string Title => Resources.LineCreationToolUndoTitle;
		public override string Description => Resources.LineCreationToolUndoDescription;
		public override string ImageName => "Line";

		public override string Details { get; }
	}
}
