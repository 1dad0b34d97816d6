/*
 * Describes an undoable rotation of patterns about a shared center for the undo/redo history. Its
 * details text gives the center and the angle on separate lines, ahead of the pattern
 * identification list.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;
using Properties = Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Actions
{
    public class CommitRotatedPatternsAboutCenterReport : OperationReport
    {
        public CommitRotatedPatternsAboutCenterReport(IReadOnlyCollection<Pattern> patterns,
            Point2d center, double angle)
        {
            SetItems(patterns);

            // Center (2, 3.5) with angle 0.7853982 gives "Center: 2.000, 3.500", a newline, then
            // "Angle: 0.785398".
            var extraCaptions = string.Format("Center: {0:F3}, {1:F3}\n", center.X, center.Y)
                + string.Format("Angle: {0:F6}", angle);
            Details = ReportHelpers.BuildPatternIdentificationList(extraCaptions, patterns);
        }

        public override string Title =>
            GetTitle(Properties.Resources.RotatePatternCenter, Properties.Resources.RotatePatternsCenter);

        public override string Description =>
            Properties.Resources.PatternsWereRotated;

        public override string ImageName => "RotateCCW";

        public override string Details { get; }
    }
}
