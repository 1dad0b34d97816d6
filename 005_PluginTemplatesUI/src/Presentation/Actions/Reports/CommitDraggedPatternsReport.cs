/*
 * Undo/redo report for committing a drag of patterns. The constructor registers the patterns with
 * SetItems. It builds Details from a displacement header with three decimals per axis, so a move
 * of 1.5, -2 reads "Displacement: 1.500, -2.000", followed by the pattern identification list.
 * GetTitle picks between the singular and plural move titles.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.UndoRedo;

namespace Plugin.Templates.UI.Presentation.Actions.Reports
{
    public class CommitDraggedPatternsReport : OperationReport
    {
        public CommitDraggedPatternsReport(IReadOnlyCollection<Pattern> patterns, Point2d displacement) : base(null, null)
        {
            SetItems(patterns);
            Details = OperationReportHelper.BuildPatternIdentificationList(
                string.Format("Displacement: {0:F3}, {1:F3}", displacement.X, displacement.Y), patterns);
        }

        public override string Title => GetTitle(Resources.MovePattern, Resources.MovePatterns);

        public override string Description => Resources.DragPatternsReportDescription;

        public override string ImageName => "MoveFreely";

        public override string Details { get; }
    }
}
