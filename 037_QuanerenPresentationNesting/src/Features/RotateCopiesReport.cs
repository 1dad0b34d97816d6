/*
 * Describes a rotation of copies for the report list, choosing the title and icon from the delta.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Features
{
    public class RotateCopiesReport : OperationReport
    {
        public RotateCopiesReport(IReadOnlyCollection<Copy> copies, double delta)
        {
            SetItems(copies);
            // Only a delta of exactly zero (magnitude below double.Epsilon) counts as resetting.
            // Otherwise the sign picks the icon: -15 gives "RotateCW" and 15 gives "RotateCCW".
            var isResetting = Math.Abs(delta) < double.Epsilon;
            Title = isResetting ? GetTitle(Resources.ResetRotationCopy, Resources.ResetRotationCopies) : GetTitle(Resources.RotateCopy, Resources.RotateCopies);
            // The details list the affected copies under a "Delta: ..." header.
            Details = CopyReportHelpers.BuildCopyIdentificationList(String.Format("Delta: {0}", delta), copies);
            ImageName = isResetting ? "NoRotation" : delta < 0 ? "RotateCW" : "RotateCCW";
        }

        public override string Title { get; }
        public override string Description { get { return Resources.CopiesRotatedDelta; } }
        public override string ImageName { get; }
        public override string Details { get; }
    }
}
