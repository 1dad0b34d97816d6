/*
 * Creates the undo-history entry for a rectangular array duplication. Rows, columns, spacings and
 * scaling values are read from the tool instance during construction, so Details is a snapshot
 * that later changes to the tool do not alter.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public class DuplicateArrayToolReport : OperationReport
    {
        public DuplicateArrayToolReport(IReadOnlyCollection<Entity> sourceEntities,
            IReadOnlyCollection<Entity> newEntities, DuplicateArrayTool tool) : base(null, null)
        {
            SetItems(sourceEntities);

            // Seven parameter lines come first, then the selected and new entity lists. Spacing
            // and scale values use three decimals, so 10 prints as 10.000.
            Details = EntityReportHelpers.BuildLineSeparatedAggregate(
                $"Rows: {tool.Rows}",
                $"Columns: {tool.Columns}",
                $"RowSpacing: {tool.RowSpacing:F3}",
                $"ColumnSpacing: {tool.ColumnSpacing:F3}",
                $"IsScaling: {tool.IsScaling}",
                $"ScaleWidth: {tool.ScaledWidth:F3}",
                $"ScaleHeight: {tool.ScaledHeight:F3}",
                EntityReportHelpers.BuildEntityIdentificationList("Selected elements:", sourceEntities),
                EntityReportHelpers.BuildEntityIdentificationList("New elements:", newEntities));
        }

        public override string Title => GetTitle(Resources.DuplicateArrayToolSingleUndoTitle,
            Resources.DuplicateArrayToolUndoTitle);

        public override string Description => Resources.DuplicateArrayToolUndoDescription;
        public override string ImageName => "DuplicateArray";
        public override string Details { get; }
    }
}
