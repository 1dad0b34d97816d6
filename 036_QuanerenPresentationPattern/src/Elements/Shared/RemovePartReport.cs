/*
 * Builds the undo/redo report for removing a part element, with a title and description from
 * resources, a delete icon, and details naming the entity and its part template.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    public class RemovePartReport : OperationReport
    {
        public RemovePartReport(Entity entity)
        {
            // Two lines: the entity's persistent ID, then its part template ID, fixed at
            // construction.
            Details = $"Entity (PID): {entity.PersistentId}\n" +
                      $"PartTemplateId: {entity.PartTemplateId}";
        }

        public override string Title => Resources.RemoveElementPartUndoTitle;
        public override string Description => Resources.RemoveElementPartUndoDescription;
        public override string ImageName => "Delete";
        public override string Details { get; }
    }
}
