/*
 * Undo/redo report for a Bezier fillet, which swaps exactly one entity for one other. Each entity
 * is wrapped in a one-element array so the shared helper that lists old and new entities can be
 * reused, with an empty header text.
 */
namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
    using Quaneren.Core.Entities;
    using Quaneren.Presentation.Core.UndoRedo;
    using Properties = Pattern.Properties.Resources;

    public class BezierFilletToolReport : OperationReport
    {
        public BezierFilletToolReport(Entity oldEntity, Entity newEntity)
        {
            Details = EntityReportHelpers.BuildEntityIdentificationList(
                "",
                new Entity[] { oldEntity },
                new Entity[] { newEntity });
        }

        public override string Title => Properties.BezierFilletToolUndoTitle;

        public override string Description => Properties.BezierFilletToolUndoDescription;

        public override string ImageName => "BezierFillet";

        public override string Details { get; }
    }
}
