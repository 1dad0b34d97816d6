/*
 * Describes a rotation about a center for the undo history. Its items are the copies passed in,
 * which the caller supplies as they were before rotating. The details begin with the center to
 * three decimals and the angle to six, followed by the copy identification list, and the title
 * comes from the single-copy and multi-copy rotate resources.
 */
using System;
using System.Collections.Generic;

using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class CommitRotatedCopiesAboutCenterReport : OperationReport
	{
		public CommitRotatedCopiesAboutCenterReport(IReadOnlyCollection<Copy> copies, Point2d center, Double angle)
		{
			SetItems(copies);
			Details = CopyReportHelpers.BuildCopyIdentificationList($"Center: {center.X:F3}, {center.Y:F3}\nAngle: {angle:F6}", copies);
		}

		public override String Title
		{
			get { return GetTitle(Resources.RotateCopyCenter, Resources.RotateCopiesCenter); }
		}

		public override String Description
		{
			get { return Resources.CopiesRotatedAboutCenter; }
		}

		public override String ImageName
		{
			get { return "RotateCCW"; }
		}

		public override String Details { get; }
	}
}
