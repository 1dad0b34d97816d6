/*
 * Describes an entity removal for the undo/redo history. The constructor stores the removed
 * entities as the report's items and computes the Details text once from them. Title chooses
 * between a singular and a plural resource, while Description and ImageName are fixed.
 */
using System.Collections.Generic;

using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class RemoveEntitiesReport : OperationReport
    {
        public RemoveEntitiesReport(IReadOnlyCollection<Entity> entities)
            : base(null, null)
        {
            SetItems(entities);
            Details = EntityReportHelpers.BuildEntityIdentificationList("", entities);
        }

        public override string Title => GetTitle(Resources.RemoveElementUndoTitle, Resources.RemoveElementsUndoTitle);

        public override string Description => Resources.RemoveElementsUndoDescription;

        public override string ImageName => "Delete";

        public override string Details { get; }
    }
}
