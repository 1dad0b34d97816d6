/*
 * Undo/redo report for a Bezier conversion, with fixed title, description and icon name, and
 * details listing old and new entities computed once in the constructor.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	public class ConvertToBezierToolReport : OperationReport
	{
		public ConvertToBezierToolReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities) : base(null, null)
		{
			// No leading text is passed, so the details hold only the entity identification
			// produced by the helper.
			Details = EntityReportHelpers.BuildEntityIdentificationList(string.Empty, oldEntities, newEntities);
		}

		public override string Title => Properties.Resources.ConvertToBezierToolUndoTitle;

		public override string Description => Properties.Resources.ConvertToBezierToolUndoDescription;

		public override string ImageName => "BezierReplace";

		public override string Details { get; }
	}
}
