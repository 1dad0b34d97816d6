/*
 * Creates the undo-history entry for a polar array duplication, keeping the source entities as
 * items. Details records the center, the fill angle and the copy count, followed by the selected
 * and new element lists.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public class DuplicatePolarArrayToolReport : OperationReport
    {
        public DuplicatePolarArrayToolReport(IReadOnlyCollection<Entity> sourceEntities,
            IReadOnlyCollection<Entity> newEntities, double centerX, double centerY, double angleToFill, int count) : base(null, null)
        {
            SetItems(sourceEntities);

            // Center and angle use three decimals, so an angle of 360 prints as 360.000. Count
            // prints as a plain integer.
            Details = EntityReportHelpers.BuildLineSeparatedAggregate(
                $"CenterX: {centerX:F3}",
                $"CenterY: {centerY:F3}",
                $"AngleToFill: {angleToFill:F3}",
                $"Count: {count}",
                EntityReportHelpers.BuildEntityIdentificationList("Selected elements:", sourceEntities),
                EntityReportHelpers.BuildEntityIdentificationList("New elements:", newEntities));
        }

        public override string Title => GetTitle(Resources.DuplicatePolarArrayToolSingleUndoTitle,
            Resources.DuplicatePolarArrayToolUndoTitle);

        public override string Description => Resources.DuplicatePolarArrayToolUndoDescription;
        public override string ImageName => "DuplicatePolar";
        public override string Details { get; }
    }
}
