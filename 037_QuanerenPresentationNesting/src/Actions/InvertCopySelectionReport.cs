/*
 * Describes an inversion of the copy selection for the undo history, with a fixed title,
 * description and image and a details list identifying the given copies. WithDetails builds a new
 * report from another copy sequence and returns the same instance when the argument is not an
 * IEnumerable<Copy>, null included.
 */
using System;
using System.Collections.Generic;

using Quaneren.Core;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class InvertCopySelectionReport : OperationReport
	{
		public InvertCopySelectionReport(IEnumerable<Copy> copies)
		{
			Details = CopyReportHelpers.BuildCopyIdentificationList(String.Empty, copies);
		}

		public override String Title
		{
			get { return Resources.InvertCopySelectionReportTitle; }
		}

		public override String Description
		{
			get { return Resources.InvertCopySelectionReportDescription; }
		}

		public override String ImageName
		{
			get { return "InvertSelection"; }
		}

		public override String Details { get; }

		public override OperationReport WithDetails(Object details)
		{
			IEnumerable<Copy> v;
			return (v = details as IEnumerable<Copy>) == null ? this : new InvertCopySelectionReport(v);
		}
	}
}
