/*
 * Undo/redo report for dragging a control to a new offset. Details puts the old and new control's
 * string forms under "Old:" and "New:" headings, separated by a blank line; title, description and
 * icon name are fixed.
 */
using Quaneren.Presentation.Core.UndoRedo;
using Plugin.Templates.UI.Properties;
using Templates.Engine.Controls;

namespace Plugin.Templates.UI.Presentation.Actions.Reports
{
    public class ChangeControlOffsetReport : OperationReport
    {
        public ChangeControlOffsetReport(Control oldControl, Control newControl) : base(null, null)
        {
            Details = string.Format("Old:\n{0}\n\nNew:\n{1}", oldControl, newControl);
        }

        public override string Title => Resources.DragControlReportTitle;

        public override string Description => Resources.DragControlDescription;

        public override string ImageName => "MoveFreely";

        public override string Details { get; }
    }
}
