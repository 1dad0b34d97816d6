/*
 * Describes an undoable move of patterns for the undo/redo history. The constructor records the
 * moved patterns. It builds a details text that puts the displacement ahead of a list identifying
 * each pattern, and title, description and icon come from fixed resources.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;
using Properties = Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Actions
{
    public class CommitDraggedPatternsReport : OperationReport
    {
        public CommitDraggedPatternsReport(IReadOnlyCollection<Pattern> patterns,
            Point2d displacement)
        {
            SetItems(patterns);

            // Each coordinate is formatted to three decimals, so a displacement of (1.5, -2)
            // becomes the caption "Displacement: 1.500, -2.000".
            Details = ReportHelpers.BuildPatternIdentificationList(string.Format(
                "Displacement: {0:F3}, {1:F3}", displacement.X, displacement.Y), patterns);
        }

        public override string Title =>
            GetTitle(Properties.Resources.MovePattern, Properties.Resources.MovePatterns);

        public override string Description =>
            Properties.Resources.PatternsWereMoved;

        public override string ImageName => "MoveFreely";

        public override string Details { get; }
    }
}
