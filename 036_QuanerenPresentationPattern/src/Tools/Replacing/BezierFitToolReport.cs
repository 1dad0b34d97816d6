/*
 * Undo/redo report for a Bezier fit operation, listing the old and new entities under a tolerance
 * header printed to three decimals, so 0.1 gives "Tolerance: 0.100". It uses the same
 * "BezierReplace" image as the convert-to-Bezier tool.
 */
namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
    using Quaneren.Core.Entities;
    using Quaneren.Presentation.Core.UndoRedo;
    using System.Collections.Generic;
    using Properties = Pattern.Properties.Resources;

    public class BezierFitToolReport : OperationReport
    {
        public BezierFitToolReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities, double tolerance)
        {
            Details = EntityReportHelpers.BuildEntityIdentificationList($"Tolerance: {tolerance:F3}", oldEntities, newEntities);
        }

        public override string Title => Properties.BezierFitToolUndoTitle;

        public override string Description => Properties.BezierFitToolUndoDescription;

        public override string ImageName => "BezierReplace";

        public override string Details { get; }
    }
}
