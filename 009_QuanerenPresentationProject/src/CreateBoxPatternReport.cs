/*
 * Builds the report for a box pattern creation. Its details list names the single created pattern
 * under a displacement line, and resource strings supply the title and description.
 */
using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project
{
	public class CreateBoxPatternReport : OperationReport
	{
		public CreateBoxPatternReport(Quaneren.Core.Pattern pattern, Point2d displacement)
		{
			// Each coordinate is shown with three decimals. For example, (1.5, -2) becomes
			// "Displacement: 1.500, -2.000" in a culture that uses a dot as the decimal separator.
			var description = string.Format(
				"Displacement: {0:F3}, {1:F3}",
				displacement.X, displacement.Y);
			Details = ReportHelpers.BuildPatternIdentificationList(description, new List<Quaneren.Core.Pattern> { pattern });
		}

		public override string Title { get { return Resources.CreateBoxPattern; } }

		public override string Description { get { return Resources.BoxPatternCreated; } }

		public override string ImageName { get { return @"AddRectangle"; } }

		public override string Details { get; }
	}
}
