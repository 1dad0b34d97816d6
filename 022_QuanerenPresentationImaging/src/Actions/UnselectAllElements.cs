/*
 * Clears the selection when the editor is idle and the pointer is over no element. It sets the
 * status to the Ready text and toggles every selected element with a DeselectAll report.
 */
using System;
using System.Linq;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.Actions.Reports;

namespace Quaneren.Presentation.Imaging.Actions
{
    public class UnselectAllElements : Action
    {
        public UnselectAllElements(IEditor editor) : base(editor){ }

        public override string Id => "UnselectAll";

        /// <summary>
        /// One-shot retry once the undo/redo execution sources change; Execute ignores its data
        /// argument.
        /// </summary>
        private void UndoRedoManager_ExecutionSourcesChanged(object sender, EventArgs e)
        {
            Editor.UndoRedoManager.ExecutionSourcesChanged -= UndoRedoManager_ExecutionSourcesChanged;
            Execute(null);
        }

        public override void Execute(ProfileData data)
        {
            if (Editor.Canvas == null || Editor.CurrentState is not None) { return; }
            // Deferred while this editor is an undo/redo execution source, in the same way as
            // marquee selection.
            if (Editor.UndoRedoManager.HasExecutionSource(Editor) == true)
            {
                Editor.UndoRedoManager.ExecutionSourcesChanged += UndoRedoManager_ExecutionSourcesChanged;
                return;
            }
            
            // A hit under the pointer, or an empty selection, means there is nothing to clear.
            if (Editor.HitTester.HitTestedElements.Any() || Editor.Elements.Selected.Count == 0) { return; }
            Editor.Status = Core.Properties.Resources.Ready;
            
            Editor.ToggleElementSelectionState(Editor.Elements.Selected, Editor.GetOperationReport(OperationReportType.DeselectAll, ElementChanges.ChangeSelection, Editor.Elements.Selected));
        }
    }
}
