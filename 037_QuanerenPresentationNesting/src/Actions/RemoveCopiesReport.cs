/*
 * Describes a removal of nesting copies, for the undo and redo history, with the removed copies
 * listed as its details.
 */
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;
using System.Collections.Generic;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class RemoveCopiesReport : OperationReport
	{
		public RemoveCopiesReport(IReadOnlyCollection<Copy> copies)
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
				return GetTitle(Resources.RemoveCopy, Resources.RemoveCopies);
			}
		}

		public override string Description
		{
			get
			{
				return Resources.CopiesWereRemoved;
			}
		}

		public override string ImageName
		{
			get
			{
				return "Delete";
			}
		}

		public override string Details { get; }
	}
}
