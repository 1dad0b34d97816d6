/*
 * Describes an undoable in-place rotation of patterns for the undo/redo history. No center is
 * involved, so the details text carries only the angle, ahead of the pattern identification list.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;
using Properties = Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Actions
{
    public class CommitRotatedPatternsAboutCentroidReport : OperationReport
    {
        public CommitRotatedPatternsAboutCentroidReport(IReadOnlyCollection<Pattern> patterns,
            double angle)
        {
            SetItems(patterns);

            // The angle is formatted to six decimals, so -0.5 becomes "Angle: -0.500000".
            var extraCaptions = string.Format("Angle: {0:F6}", angle);
            Details = ReportHelpers.BuildPatternIdentificationList(extraCaptions, patterns);
        }

        public override string Title =>
            GetTitle(Properties.Resources.RotatePatternCentroid, Properties.Resources.RotatePatternsCentroid);

        public override string Description =>
            Properties.Resources.PatternsWereRotatedCentroid;

        public override string ImageName => "RotateCCW";

        public override string Details { get; }
    }
}
