/*
 * Tracks what the pointer is over and updates the hover state, control highlighting and cursor. It
 * runs only while idle, hovering or selecting, and not while control visuals are being rebuilt. It
 * hit-tests at the pointer, then switches between hovering on a control, hovering on a pattern,
 * and idle or multi-select. Hovered control visuals go to Enabled and return to Normal afterwards,
 * and the canvas re-renders only if some visual changed state.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class HoverOnVisual : Action
    {
        public HoverOnVisual(IEditor editor) : base(editor)
        {
        }

        public override string Id => "HoverOnVisual";

        public override void Execute(ProfileData data)
        {
            // Because && binds tighter than ||, this returns while rebuilding, or in any state
            // other than None, Hovering, SelectingGroup and SelectMultiplePatterns.
            if (IsRebuildingControlVisuals || !(CurrentState is None) && !(CurrentState is States.Hovering) && !(CurrentState is States.SelectingGroup) && !(CurrentState is States.SelectMultiplePatterns))
            {
                return;
            }

            CanvasStatistics?.HitTest.Start();
            HitTester.TestForVisuals(InputEventManager.TrackedPoint);
            CanvasStatistics?.HitTest.Stop();

            // During group selection the hit test still runs, but state, highlights and cursor are
            // left as they are.
            if (CurrentState is States.SelectingGroup)
            {
                return;
            }

            var requiresRefresh = false;

            if (CurrentState is States.HoveringOnControl control)
            {
                // Controls highlighted by the previous hover are reset first, so only the ones hit
                // now end up Enabled.
                requiresRefresh = DeactivateControlVisuals(control.Controls);
            }

            if (HitTester.HitTestedControls.Any())
            {
                CurrentState = new States.HoveringOnControl(HitTester.HitTestedControls);
                requiresRefresh |= ActivateControlVisuals(HitTester.HitTestedControls);
                View.Cursor = Cursors.Hand;
            }
            else
            {
                if (HitTester.HitTestedPatterns.Any())
                {
                    // An existing HoveringOnPattern state is kept rather than recreated.
                    if (!(CurrentState is States.HoveringOnPattern))
                    {
                        CurrentState = new States.HoveringOnPattern();
                    }
                }
                else if (CurrentState is States.Hovering)
                {
                    // With nothing hit, a hovering state becomes multi-select while either Shift
                    // key is down, and idle otherwise.
                    var shiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                    CurrentState = shiftDown ? new States.SelectMultiplePatterns() : (State)new None();
                }
                requiresRefresh |= DeactivateControlVisuals();
                View.Cursor = null;
            }

            if (requiresRefresh)
            {
                Canvas.Render();
            }
        }

        private bool DeactivateControlVisuals()
        {
            // Only the controls of a sole selected pattern are reset. With zero or several
            // selected, nothing changes and false is returned.
            if (!IsOnePatternSelected)
            {
                return false;
            }
            var pattern = Patterns[Patterns.Selected.First()];
            return DeactivateControlVisuals(pattern.ControlVisuals.GetAllVisuals());
        }

        private static bool DeactivateControlVisuals(System.Collections.Generic.IEnumerable<ControlVisual> controls)
        {
            var result = false;
            foreach (var c in controls)
            {
                if (c.State != Quaneren.Presentation.Core.Editors.VisualAvailabilityState.Enabled)
                {
                    continue;
                }
                result = true;
                c.SetVisualState(Quaneren.Presentation.Core.Editors.VisualAvailabilityState.Normal);
            }
            return result;
        }

        private bool ActivateControlVisuals(System.Collections.Generic.IEnumerable<ControlVisual> controls)
        {
            var result = false;
            foreach (var c in controls)
            {
                // Normal controls become Enabled. Active controls do too, unless one is the
                // selected control, which stays Active. Controls in any other state are skipped.
                if (c.State != Quaneren.Presentation.Core.Editors.VisualAvailabilityState.Normal && (c.State != Quaneren.Presentation.Core.Editors.VisualAvailabilityState.Active || SelectedControl == c))
                {
                    continue;
                }
                result = true;
                c.SetVisualState(Quaneren.Presentation.Core.Editors.VisualAvailabilityState.Enabled);
            }
            return result;
        }
    }
}
