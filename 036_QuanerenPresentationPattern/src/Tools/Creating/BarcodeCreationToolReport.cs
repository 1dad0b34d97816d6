/*
 * Produces the undo/redo entry shown after a barcode is created. The constructor formats the
 * barcode's center, text, height, rotation and print-with-text flag into a header. It hands that
 * header and the single entity to BuildEntityIdentificationList, and keeps the result as the
 * read-only Details; title, description and image are fixed.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public class BarcodeCreationToolReport : OperationReport
	{
		public BarcodeCreationToolReport(BarcodeEntity entity)
		{
			var header = EntityReportHelpers.BuildLineSeparatedAggregate(
				string.Format("{0}: {1:F3}, {2:F3}", "Center", entity.Center.X, entity.Center.Y),
				"Text: " + entity.Text,
				string.Format("{0}: {1:F3}", "Height", entity.Height),
				string.Format("{0}: {1:F3}", "Rotation", entity.Rotation.ToDegrees()),
				string.Format("{0}: {1}", "PrintWithText", entity.PrintWithText));

			Details = EntityReportHelpers.BuildEntityIdentificationList(header, new[] { entity });
		}

		public override string Title => Resources.BarcodeCreationToolUndoTitle;
		public override string Description => Resources.BarcodeCreationToolUndoDescription;
		public override string ImageName => "Barcode";
		public override string Details { get; }
	}
}
