/*
 * Describes an undo/redo entry for giving a set of entities a different tool: the constructor
 * stores the entities as the report's items, lists them in Details and takes the tool's icon for
 * ImageName.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Reports
{
    public class ChangeEntityToolLayerReport : OperationReport
    {
        public ChangeEntityToolLayerReport(IReadOnlyCollection<Entity> entities, Tool tool)
            : base(null, null)
        {
            SetItems(entities);
            // The header line reads tool.Name before the icon lookup, so a null tool fails here
            // with a NullReferenceException.
            Details = EntityReportHelpers.BuildEntityIdentificationList($"Selected entities assigned different tool: {tool.Name}", entities);
            ImageName = ReportHelper.GetToolIcon(tool);
        }

        public override string Title => GetTitle(Resources.ChangeElementTool, Resources.ChangeElementsTool);

        public override string Description => Resources.AssignedToolOnElementsChanged;

        public override string ImageName { get; }

        public override string Details { get; }
    }
}
