/*
 * Builds the undo/redo report for a new circle, using fixed resource title and description and a
 * details block headed by the center and radius.
 */
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public class CircleCreationToolReport : Core.UndoRedo.OperationReport
	{
		public CircleCreationToolReport(CircleEntity entity)
		{
			// The interpolated literals just insert the words Center and Radius; a center of (1.5,
			// 2) prints as 1.500, 2.000.
			var entityIdentify = EntityReportHelpers.BuildLineSeparatedAggregate(
				$"{"Center"}: {entity.Center.X:F3}, {entity.Center.Y:F3}",
				$"{"Radius"}: {entity.Radius:F3}");

			Details = EntityReportHelpers.BuildEntityIdentificationList(entityIdentify, new[] { entity });
		}
		public override string Title => Properties.Resources.CircleCreationToolUndoTitle;

		public override string Description => Properties.Resources.CircleCreationToolUndoDescription;

		public override string ImageName => "Circle";

		public override string Details { get; }
	}
}
