/*
 * Describes a paste of nesting copies, for the undo and redo history. The details list the pasted
 * copies under a "New copies:" heading.
 */
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;
using System.Collections.Generic;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class PasteCopiesReport : OperationReport
	{
		public PasteCopiesReport(IReadOnlyCollection<Copy> copies)
		{
			SetItems(copies);

			Details = CopyReportHelpers.BuildCopyIdentificationList("New copies:", copies);
		}

		public override string Title
		{
			get
			{
				// GetTitle gets both the one-copy and the many-copy resource text.
				return GetTitle(Resources.PasteCopy, Resources.PasteCopies);
			}
		}

		public override string Description
		{
			get
			{
				return Resources.CopiesCopiedPasted;
			}
		}

		public override string ImageName
		{
			get
			{
				return "Copy";
			}
		}

		public override string Details { get; }
	}
}
