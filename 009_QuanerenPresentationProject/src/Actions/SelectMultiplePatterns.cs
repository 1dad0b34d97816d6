/*
 * Toggles the selection of the single pattern under a Shift-click while the editor is in
 * multi-selection mode, and passes the toggle to the undo/redo manager as a transition with a
 * report. If that manager is still executing on behalf of this editor, the click is deferred. A
 * one-shot handler on ExecutionSourcesChanged then calls Execute again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using JetBrains.Annotations;
using Quaneren.Presentation.Project.States;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class SelectMultiplePatterns : Action
    {
        public SelectMultiplePatterns(IEditor editor)
            : base(editor)
        {
        }

        // INTERFACE: Action
        public override string Id { get; } = nameof(SelectMultiplePatterns);

        // INTERFACE: Action
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return
                    new ModifierMouseProfile(
                        Id,
                        MouseEvent.MouseDown,
                        MouseButtonState.Pressed,
                        MouseButtonState.Released,
                        new[] { Key.LeftShift, Key.RightShift },
                        ModifierKeyState.One);
            }
        }

        private void UndoRedoManager_ExecutionSourcesChanged([CanBeNull] object sender, EventArgs e)
        {
            // The handler detaches before re-running, and the rerun passes no profile data; if the
            // manager is still busy, Execute simply subscribes again.
            UndoRedoManager.ExecutionSourcesChanged -= UndoRedoManager_ExecutionSourcesChanged;
            Execute();
        }

        // INTERFACE: Action
        public override void Execute(ProfileData data = null)
        {
            if (!(CurrentState is SelectingMultiplePatterns))
            {
                return;
            }

            // While this editor is an execution source, changing the selection now would
            // interleave with that work, so the click waits.
            if (UndoRedoManager.HasExecutionSource(Editor))
            {
                UndoRedoManager.ExecutionSourcesChanged += UndoRedoManager_ExecutionSourcesChanged;
                return;
            }

            CanvasStatistics?.HitTest.Start();
            // Only the first hit is used; a click on empty space ends here without any transition.
            SelectedPattern = HitTester.Test(InputEventManager.ClickPoint).FirstOrDefault();
            CanvasStatistics?.HitTest.Stop();

            if (SelectedPattern == null)
            {
                return;
            }

            // The toggle runs inside the transition together with the report, and
            // OnSelectedChanged follows each toggle so listeners see the new selection.
            UndoRedoManager.Transition(
                SelectedPattern,
                p =>
                {
                    Patterns[p].ToggleSelectionState();
                    OnSelectedChanged();
                },
                new SelectPatternsReport(new[] { SelectedPattern }));
        }
    }
}
