/*
 * Describes a break-at-corners operation for the undo/redo history. Title, description and image
 * name are fixed resources, and Details is built once in the constructor from the entities before
 * and after the break, with empty leading text.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class BreakAtCornersReport : OperationReport
    {
        public BreakAtCornersReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities) : base(null, null)
        {
            Details = EntityReportHelpers.BuildEntityIdentificationList(string.Empty, oldEntities, newEntities);
        }

        public override string Title => Properties.Resources.BreakAtCornersUndoTitle;

        public override string Description => Properties.Resources.BreakAtCornersUndoDescription;

        public override string ImageName => "BreakAtCorners";

        public override string Details { get; }
    }
}
