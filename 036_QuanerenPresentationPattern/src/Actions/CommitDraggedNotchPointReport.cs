/*
 * Builds the undo/redo report for moving a notch point. The constructor starts from the notch
 * point's own report details, appends the new position, and then adds identification of both the
 * old and the new entity. The title, description and image name are fixed values, so every notch
 * move reports the same way.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CommitDraggedNotchPointReport : OperationReport
    {
        public CommitDraggedNotchPointReport(Entity oldEntity, Entity newEntity, NotchPoint notchPoint, Point2d newPosition) : base(null, null)
        {
            // Each coordinate is formatted with three decimals. For example, X 12.3456 and Y 7
            // become "12.346, 7.000".
            var details = notchPoint.ReportDetails + string.Format(
                "New Position: {0:F3}, {1:F3}", newPosition.X, newPosition.Y);

            // Both the pre-move and post-move entity are identified, so the report can name the
            // entity as it was before and after the drag.
            Details = EntityReportHelpers.BuildEntityIdentificationList(details, new[] { oldEntity, newEntity });
        }

        public override string Title
        {
            get { return Resources.MoveNotchPointUndoTitle; }
        }

        public override string Description
        {
            get { return Resources.MoveNotchPointUndoDescription; }
        }

        public override string ImageName
        {
            get { return "MoveNotch"; }
        }

        public override string Details {get;}
    }
}
