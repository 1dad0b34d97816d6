/*
 * Creates the undo-history entry for a duplication by a fixed X/Y displacement. It keeps the
 * source entities as items and builds Details from both deltas followed by the selected and new
 * element lists.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public class DuplicateDeltaToolReport : OperationReport
    {
        public DuplicateDeltaToolReport(IReadOnlyCollection<Entity> sourceEntities,
            IReadOnlyCollection<Entity> newEntities, double deltaX, double deltaY) : base(null, null)
        {
            // Only the source entities are registered as items; the copies are identified only in
            // Details.
            SetItems(sourceEntities);

            // Deltas are fixed to three decimals, so -0.12345 shows as -0.123.
            Details = EntityReportHelpers.BuildLineSeparatedAggregate(
                $"DeltaX: {deltaX:F3}",
                $"DeltaY: {deltaY:F3}",
                EntityReportHelpers.BuildEntityIdentificationList("Selected elements:", sourceEntities),
                EntityReportHelpers.BuildEntityIdentificationList("New elements:", newEntities));
        }

        public override string Title => GetTitle(Resources.DuplicateDeltaToolSingleUndoTitle,
            Resources.DuplicateDeltaToolUndoTitle);

        public override string Description => Resources.DuplicateDeltaToolUndoDescription;
        public override string ImageName => "DuplicateDelta";
        public override string Details { get; }
    }
}
