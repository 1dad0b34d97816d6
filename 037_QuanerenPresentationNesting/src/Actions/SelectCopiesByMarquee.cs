/*
 * Finishes a marquee drag on left mouse-up by selecting copies inside the rectangle between the
 * click and release points, then moving the editor state on according to whether Shift is held. If
 * the undo/redo manager still has an execution source for this editor, the selection waits until
 * the manager's execution sources change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.States;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class SelectCopiesByMarquee : Action
    {
        public SelectCopiesByMarquee(IEditor editor) : base(editor) { }

        public override string Id => "SelectCopiesByMarquee";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
                // This is the Shift variant of the same left mouse-up, matching when either Shift
                // key is down.
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Released, MouseButton.Left, 1, new []{ Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
            }
        }

        /// <summary>
        /// The handler unsubscribes before re-running, so each deferral fires once; if the editor
        /// is still an execution source, Execute subscribes again.
        /// </summary>
        private void UndoRedoManager_ExecutionSourcesChanged(object sender, EventArgs e)
        {
            UndoRedoManager.ExecutionSourcesChanged -= UndoRedoManager_ExecutionSourcesChanged;
            Execute(null);
        }

        public override void Execute(ProfileData data)
        {
            // A mouse-up outside a marquee drag is ignored.
            if(!(CurrentState is MarqueeSelecting))
                return;

            if (UndoRedoManager.HasExecutionSource(Editor))
            {
                UndoRedoManager.ExecutionSourcesChanged += UndoRedoManager_ExecutionSourcesChanged;
                return;
            }

            Rect marquee = SelectionMarquee.SelectAndHide(InputEventManager.ClickPoint, InputEventManager.ReleasePoint);
            var report = new SelectCopiesByMarqueeReport();
            // Shift is read from the live keyboard rather than from the profile data, so the
            // deferred call with null data behaves the same way.
            var shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            SelectCopies(marquee, report, shiftPressed);

            CurrentState = !shiftPressed ? new None() : (State)new SelectingMultipleCopies();
            ReleaseMouseCapture();
        }
    }
}
