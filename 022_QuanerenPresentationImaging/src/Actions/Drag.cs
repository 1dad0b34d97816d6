/*
 * Base for drag actions that hand the current selection to system drag and drop. CanBeginDragging
 * allows a drag only in a StickyDrag state whose interval has elapsed, with at least one selected
 * element, and after the pointer has moved far enough from the click point. DoDragDrop then ends
 * the in-canvas drag and passes the selection on with a Copy effect.
 */
using System.Windows;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.DragDropFramework;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Imaging.States;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Imaging.Actions
{
    /// <summary>
    /// An action that performs a dragging operation.
    /// </summary>
    public abstract class Drag : Action
    {
        /// <summary>
        /// Smallest pointer travel, in InputEventManager point units, that counts as a drag rather
        /// than a click.
        /// </summary>
        private const double DisplacementThreshold = 1;

        protected Drag(IEditor editor) : base(editor)
        {
        }

        /// <summary>
        /// Commences a drag and drop operation.
        /// </summary>
        [UsedImplicitly]
        protected void DoDragDrop()
        {
            // Bitmap rendering, mouse capture, cursor and state are all reset before the drag-drop
            // call, so the editor is idle while it runs.
            Editor.Canvas.EndBitmapRendering();
            Editor.View.ReleaseMouseCapture();
            Editor.View.Cursor = null;
            Editor.CurrentState = new None();
            var result = DragDropWrapper.SafeDoDragDrop(Editor.View, Editor.Elements.Selected, DragDropEffects.Copy);
            // Only a Copy result deselects the dragged elements; any other result leaves the
            // selection as it was.
            if (result != DragDropEffects.Copy)
            {
                return;
            }
            Editor.ToggleElementSelectionState(Editor.Elements.Selected, Editor.GetOperationReport(Quaneren.Presentation.Imaging.Actions.Reports.OperationReportType.DeselectAll, Quaneren.Presentation.Imaging.ElementChanges.ChangeSelection, Editor.Elements.Selected));
        }

        /// <summary>
        /// Returns whether dragging can commence.
        /// </summary>
        protected bool CanBeginDragging()
        {
            if (!(Editor.CurrentState is StickyDrag state) || !state.HasIntervalElapsed || Editor.Elements.Selected.Count == 0)
            {
                return false;
            }
            // Example: click at (10,10) and tracked at (10.6,10.8) gives length 1.0, which is not
            // below the threshold, so dragging may begin.
            if ((Editor.InputEventManager.TrackedPoint - Editor.InputEventManager.ClickPoint).Length < DisplacementThreshold)
            {
                return false;
            }
            return true;
        }
    }
}
