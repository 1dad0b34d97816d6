/*
 * Undo/redo report for an arc fit, with title, description and icon name taken from fixed values
 * and details built once from the replaced and new entities.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	public class ArcFitToolReport : OperationReport
	{
		public ArcFitToolReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities) : base(null, null)
		{
			// The empty first argument means no leading text, unlike the spline report, which
			// passes its tolerance.
			Details = EntityReportHelpers.BuildEntityIdentificationList(string.Empty, oldEntities, newEntities);
		}

		public override string Title => Properties.Resources.ArcFitToolUndoTitle;

		public override string Description => Properties.Resources.ArcFitToolUndoDescription;

		public override string ImageName => "ArcFit";

		public override string Details { get; }
	}
}
