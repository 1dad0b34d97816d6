/*
 * Describes a finished drag for the undo history. The moved copies are the items, the title is
 * built from the single-copy and multi-copy move resources, and the details have no header, only
 * an identification list of the old and new copies.
 */
using System;
using System.Collections.Generic;

using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class CommitDraggedCopiesReport : OperationReport
	{
		public CommitDraggedCopiesReport(IReadOnlyCollection<Copy> oldCopies, IReadOnlyCollection<Copy> newCopies)
		{
			SetItems(newCopies);
			Details = CopyReportHelpers.BuildCopyIdentificationList("", oldCopies, newCopies);
		}

		public override String Title
		{
			get { return GetTitle(Resources.MoveCopy, Resources.MoveCopies); }
		}

		public override String Description
		{
			get { return Resources.CopiesWereMoved; }
		}

		public override String ImageName
		{
			get { return "MoveFreely"; }
		}

		public override String Details { get; }
	}
}
