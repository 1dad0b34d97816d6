/*
 * Produces the undo/redo entry for a created point entity, listing its center, label, radius and
 * rotation (passed through ToDegrees) ahead of the identification list for that entity, which
 * becomes Details.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public class PointCreationToolReport : OperationReport
	{
		public PointCreationToolReport(PointEntity entity)
		{
			// The label is concatenated without formatting, while numeric values use three
			// decimals, e.g. a radius of 2 shows as "Radius: 2.000".
			var header = EntityReportHelpers.BuildLineSeparatedAggregate(
				string.Format("{0}: {1:F3}, {2:F3}", "Center", entity.Center.X, entity.Center.Y),
				"Label: " + entity.Label,
				string.Format("{0}: {1:F3}", "Radius", entity.Radius),
				string.Format("{0}: {1:F3}", "Rotation", entity.Rotation.ToDegrees()));

			Details = EntityReportHelpers.BuildEntityIdentificationList(header, new[] { entity });
		}

		public override string Title => Resources.PointCreationToolUndoTitle;
		public override string Description => Resources.PointCreationToolUndoDescription;
		public override string ImageName => "Points";
		public override string Details { get; }
	}
}
