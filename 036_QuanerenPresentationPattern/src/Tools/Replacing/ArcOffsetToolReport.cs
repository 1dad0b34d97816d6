/*
 * Undo/redo report for an arc offset operation, with a resource-based title and description. Its
 * details list the old and new entities under one header line, with the offset printed to three
 * decimals, so 0.25 appears as "Offset: 0.250".
 */
namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
    using Quaneren.Core.Entities;
    using Quaneren.Presentation.Core.UndoRedo;
    using System.Collections.Generic;
    using Properties = Pattern.Properties.Resources;

    public class ArcOffsetToolReport : OperationReport
    {
        public ArcOffsetToolReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities, double offset)
        {
            Details = EntityReportHelpers.BuildEntityIdentificationList($"Offset: {offset:F3}", oldEntities, newEntities);
        }

        public override string Title => Properties.ArcOffsetToolUndoTitle;

        public override string Description => Properties.ArcOffsetToolUndoDescription;

        public override string ImageName => "ArcOffset";

        public override string Details { get; }
    }
}
