/*
 * Describes a cut of nesting copies, for the undo and redo history, with the cut copies listed as
 * its details.
 */
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;
using System.Collections.Generic;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class CutCopiesReport : OperationReport
	{
		public CutCopiesReport(IReadOnlyCollection<Copy> copies)
		{
			SetItems(copies);
			// No heading is passed, unlike the paste report.
			Details = CopyReportHelpers.BuildCopyIdentificationList(string.Empty, copies);
		}

		public override string Title
		{
			get
			{
				// GetTitle gets both the one-copy and the many-copy resource text.
				return GetTitle(Resources.CutCopy, Resources.CutCopies);
			}
		}

		public override string Description
		{
			get
			{
				return Resources.CopiesWereCut;
			}
		}

		public override string ImageName
		{
			get
			{
				return "Cut";
			}
		}

		public override string Details { get; }
	}
}
