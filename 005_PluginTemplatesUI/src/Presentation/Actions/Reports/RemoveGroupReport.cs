/*
 * Undo/redo report for removing a group. Details has the same layout as the add-group report: the
 * group's insertion point id, the insertion point and its entity count. Title, description and the
 * "Delete" icon name are fixed.
 */
using Quaneren.Presentation.Core.UndoRedo;
using Plugin.Templates.UI.Properties;
using Templates.Engine.Groups;

namespace Plugin.Templates.UI.Presentation.Actions.Reports
{
    public class RemoveGroupReport : OperationReport
    {
        public RemoveGroupReport(Group group) : base(null, null)
        {
            Details = string.Format("Insertion Point: {0} ({1})\nElement Count: {2}",
                group.InsertionPointId, group.InsertionPoint, group.Entities.Count);
        }

        public override string Title => Resources.RemoveGroup;

        public override string Description => Resources.RemoveGroupDescription;

        public override string ImageName => "Delete";

        public override string Details { get; }
    }
}
