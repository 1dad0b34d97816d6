/*
 * Undo/redo report for grouping entities. Details lists the group's insertion point id and
 * insertion point on one line and its entity count on the next, so a group of 5 entities ends with
 * "Element Count: 5". Title, description and icon name are fixed.
 */
using Quaneren.Presentation.Core.UndoRedo;
using Plugin.Templates.UI.Properties;
using Templates.Engine.Groups;

namespace Plugin.Templates.UI.Presentation.Actions.Reports
{
    public class AddGroupReport : OperationReport
    {
        public AddGroupReport(Group group) : base(null, null)
        {
            Details = string.Format("Insertion Point: {0} ({1})\nElement Count: {2}",
                group.InsertionPointId, group.InsertionPoint, group.Entities.Count);
        }

        public override string Title => Resources.GroupEntities;

        public override string Description => Resources.AddGroupDescription;

        public override string ImageName => "GroupEntities";

        public override string Details { get; }
    }
}
