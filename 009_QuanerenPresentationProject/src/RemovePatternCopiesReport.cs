/*
 * Undo/redo report for removing pattern copies, with a delete icon, a caller-supplied description
 * and details that list the affected patterns.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;
using System.Collections.Generic;

namespace Quaneren.Presentation.Project
{
	public sealed class RemovePatternCopiesReport : OperationReport
	{
		public RemovePatternCopiesReport(IEnumerable<Pattern> patterns, int copyCount, string description) : base()
		{
			// The item array has one entry when copyCount is 1 and two entries for any other
			// count, including 0; the title is chosen from the single and plural copy resources.
			SetItems(new byte[copyCount == 1 ? 1 : 2]);

			Description = description;
			Details = ReportHelpers.BuildPatternIdentificationList("", patterns);
		}

		public override string Title => GetTitle(Resources.RemoveCopy, Resources.RemoveCopies);

		public override string Description { get; }

		public override string ImageName => "Delete";

		public override string Details { get; }
	}
}
