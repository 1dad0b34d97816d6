/*
 * Keeps hover feedback in step with the pointer. Each run hit-tests at the tracked point and moves
 * the editor between None, Hovering and SelectMultipleElements. It highlights the visuals that
 * were hit, clears stale highlights and sets the cursor. The canvas is re-rendered only when some
 * visual changed state. Nothing happens until the editor has raised Completed once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.Presentation.Imaging.Actions
{
    public class HoverOnVisual : Action
    {
        /// <summary>
        /// Set once by the Completed handler; Execute ignores all input before then.
        /// </summary>
        private bool EditorCompleted;

        public HoverOnVisual(IEditor editor) : base(editor)
        {
            // The handler is held in a local so it can unsubscribe itself, which makes it fire at
            // most once.
            EventHandler onCompleted = null;
            onCompleted = (s, args) =>
            {
                editor.Completed -= onCompleted;
                EditorCompleted = true;
            };
            editor.Completed += onCompleted;
        }

        public override string Id => "HoverOnVisual";

        public override void Execute(ProfileData data)
        {
            if (!EditorCompleted) { return; }
            // Hover is only updated from the idle, hovering or multi-select states.
            if (Editor.CurrentState is not None && Editor.CurrentState is not Hovering && Editor.CurrentState is not States.SelectMultipleElements) { return; }
            HitTestElements();
        }
        
        /// <summary>
        /// Public, and runs without the completion and state checks that Execute applies.
        /// </summary>
        public void HitTestElements()
        {
            Editor.HitTester.TestForVisuals(Editor.InputEventManager.TrackedPoint);
            var hasStateChanged = false;
            
            if (Editor.CurrentState is Hovering hoveringState)
            {
                // Old hover highlights are reset first. A visual still under the pointer goes back
                // to Active below, so hasStateChanged stays true and the canvas re-renders on each
                // call while hovering.
                hasStateChanged = DeactivateVisuals(hoveringState.Visuals);
            }
            
            if (Editor.HitTester.HitTestedElements.Any())
            {
                Editor.CurrentState = new Hovering(Editor.HitTester.HitTestedElements);
                hasStateChanged |= ActivateVisuals(Editor.HitTester.HitTestedElements);
                // A single hit shows that visual's own hover cursor; two or more hits show the
                // hand cursor.
                Editor.View.Cursor = Editor.HitTester.HitTestedElements.Count == 1 ? Editor.HitTester.HitTestedElements[0].HoverCursor : Cursors.Hand;
            }
            else
            {
                if (Editor.CurrentState is Hovering)
                {
                    // Leaving Hovering with either Shift key held goes to multi-select; otherwise
                    // it goes to None.
                    var isControlKeyPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                    Editor.CurrentState = isControlKeyPressed ? new States.SelectMultipleElements() : new None() as State;
                }

                try
                {
                    // Clears the highlight on every element visual. Any exception here is
                    // discarded, so the cursor reset and render check still run.
                    hasStateChanged |= DeactivateVisuals(Editor.Elements.Values.ToList());
                }
                catch
                {
                }

                Editor.View.Cursor = null;
            }
            if (hasStateChanged) { Editor.Canvas.Render(); }
        }

        /// <summary>
        /// Returns true if any highlighted visual was reset to Normal; visuals in other states
        /// are left alone.
        /// </summary>
        private static bool DeactivateVisuals(IEnumerable<ElementVisual> visuals)
        {
            var hasStateChanged = false;
            foreach (var visual in visuals)
            {
                if (visual.State != VisualAvailabilityState.Active) { continue; }
                hasStateChanged = true;
                visual.SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.Render);
            }
            return hasStateChanged;
        }

        /// <summary>
        /// Highlights Normal visuals, and also visuals marked Selected whose element is no
        /// longer in the selection.
        /// </summary>
        private bool ActivateVisuals(IEnumerable<ElementVisual> visuals)
        {
            var hasStateChanged = false;
            foreach (var visual in visuals)
            {
                if (visual.State != VisualAvailabilityState.Normal &&
                    !(visual.State == VisualAvailabilityState.Selected && !Editor.Elements.Selected.Contains(visual.Element))) { continue; }
                hasStateChanged = true;
                visual.SetVisualState(VisualAvailabilityState.Active, SelectionStateRenderOption.Render);
            }
            return hasStateChanged;
        }
    }
}
