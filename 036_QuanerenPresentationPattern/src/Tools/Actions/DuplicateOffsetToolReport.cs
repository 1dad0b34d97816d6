/*
 * Creates the undo-history entry for an offset duplication, keeping the source entities as items.
 * Details records the picked position, the offset distance and the extend/trim flag, followed by
 * the selected and new element lists.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public class DuplicateOffsetToolReport : OperationReport
    {
        public DuplicateOffsetToolReport(IReadOnlyCollection<Entity> sourceEntities,
            IReadOnlyCollection<Entity> newEntities, Point2d position, double offset, bool isExtendingOrTrimming) : base(null, null)
        {
            SetItems(sourceEntities);

            // How F3 applies to Position depends on Point2d's own formatting. The offset, for
            // example 0.5, prints as 0.500.
            Details = EntityReportHelpers.BuildLineSeparatedAggregate(
                $"Position: {position:F3}",
                $"Offset: {offset:F3}",
                $"IsExtendingOrTrimming: {isExtendingOrTrimming}",
                EntityReportHelpers.BuildEntityIdentificationList("Selected elements:", sourceEntities),
                EntityReportHelpers.BuildEntityIdentificationList("New elements:", newEntities));
        }

        public override string Title => GetTitle(Resources.DuplicateOffsetToolSingleUndoTitle,
            Resources.DuplicateOffsetToolUndoTitle);

        public override string Description => Resources.DuplicateOffsetToolUndoDescription;
        public override string ImageName => "DuplicateOffset";
        public override string Details { get; }
    }
}
