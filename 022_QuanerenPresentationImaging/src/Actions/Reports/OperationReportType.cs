/*
 * Kinds of operation passed to GetOperationReport to build undo/redo reports.
 */
namespace Quaneren.Presentation.Imaging.Actions.Reports
{
    public enum OperationReportType
    {
        Add,
        CommitDraggedElements,
        DeselectAll,
        MoveIncrement,
        Remove,
        Select,
        SelectAll,
        SelectByMarquee
    }
}
