/*
 * Handles Shift plus a left mouse down while the editor is in SelectingMultipleCopies, toggling
 * the selection of the clicked copy through the undo/redo manager. If the manager still has an
 * execution source for this editor, the action subscribes to ExecutionSourcesChanged and returns.
 * The handler then unsubscribes and runs Execute again, which repeats the checks and defers again
 * if needed. When it finally runs, it hit-tests the current click point and records the toggle as
 * an undoable transition with a selection report.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Nesting.States;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using AUMX = Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class SelectMultipleCopies : Action
    {
        public SelectMultipleCopies(IEditor editor) : base(editor)
        {
        }

        public override String Id => "SelectMultipleCopies";

        public override IEnumerable<AUMX.Inputs.Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(
                    id: Id,
                    mouseEvent: MouseEvent.MouseDown,
                    leftButton: MouseButtonState.Pressed,
                    rightButton: MouseButtonState.Released,
                    modifiers: new[] { Key.LeftShift, Key.RightShift },
                    modifierState: ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Unsubscribing before re-running Execute means a run that must defer again registers
        /// exactly one new handler.
        /// </summary>
        private void UndoRedoManager_ExecutionSourcesChanged(Object sender, EventArgs e)
        {
            UndoRedoManager.ExecutionSourcesChanged -= UndoRedoManager_ExecutionSourcesChanged;

            // Passing null is fine because Execute never reads its data argument.
            Execute(null);
        }

        public override void Execute(AUMX.Inputs.ProfileData data)
        {
            if (CurrentState is SelectingMultipleCopies == false)
            {
                return;
            }
            if (UndoRedoManager.HasExecutionSource(Editor))
            {
                UndoRedoManager.ExecutionSourcesChanged += UndoRedoManager_ExecutionSourcesChanged;
                return;
            }

            CanvasStatistics?.HitTest.Start();
            // The click point is read when this code runs, which after a deferral is the value the
            // input manager holds at that later moment.
            SelectedCopy = HitTester.Test(InputEventManager.ClickPoint).FirstOrDefault();
            CanvasStatistics?.HitTest.Stop();

            if (SelectedCopy is null == true || CurrentCopies.ContainsKey(SelectedCopy) == false)
            {
                return;
            }

            // The hit copy is passed as the transition's argument; the callback toggles its
            // selection with rendering and then raises the selection-changed notification.
            UndoRedoManager.Transition(
                SelectedCopy,
                (c) =>
                {
                    CurrentCopies[c].ToggleSelectionState(SelectionStateRenderOption.Render);
                    OnSelectedChanged();
                },
                SelectCopiesReport.SelectCopies(new[] { SelectedCopy }),
                null);
        }
    }
}
