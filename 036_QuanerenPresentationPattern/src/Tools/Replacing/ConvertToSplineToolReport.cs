/*
 * Undo/redo report for a spline conversion, with fixed title, description and icon name, and
 * details that start with the tolerance used, followed by the identification of old and new
 * entities.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	public class ConvertToSplineToolReport : OperationReport
	{
		public ConvertToSplineToolReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities, double tolerance) : base(null, null)
		{
			// The F3 format gives three decimals, so a tolerance of 0.25 appears as "Tolerance:
			// 0.250", using the current culture's decimal separator.
			Details = EntityReportHelpers.BuildEntityIdentificationList($"Tolerance: {tolerance:F3}", oldEntities, newEntities);
		}

		public override string Title => Properties.Resources.ConvertToSplineToolUndoTitle;

		public override string Description => Properties.Resources.ConvertToSplineToolUndoDescription;

		public override string ImageName => "SplineReplace";

		public override string Details { get; }
	}
}
