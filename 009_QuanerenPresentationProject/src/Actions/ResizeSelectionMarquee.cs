/*
 * Mouse-move action that starts and grows a rubber-band selection marquee, with or without a Shift
 * key held. A marquee starts only from the None or SelectingMultiplePatterns state, when no
 * SelectedPattern exists and TrackedLength is at least 4. Starting shows the marquee, moves the
 * editor to MarqueeSelecting, and captures the mouse with a cross cursor. Later moves resize it
 * from the click point stored in that state.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Project.States;
using Profile = Quaneren.Presentation.Core.Inputs.Profile;

namespace Quaneren.Presentation.Project.Actions {
    public sealed class ResizeSelectionMarquee : Action {
        public ResizeSelectionMarquee(IEditor editor) : base(editor) { }
        public override string Id => nameof(ResizeSelectionMarquee);
        public override IEnumerable<Profile> Profiles {
            get {
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, 1, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
            }
        }
        bool HasValidSetupConditions() {
            // A TrackedLength below 4, or a SelectedPattern present, leaves the state unchanged,
            // so a click with slight jitter opens no marquee.
            return SelectedPattern is null && InputEventManager.TrackedLength >= 4;
        }
        void SetupSelectionMarquee() {
            SelectionMarquee.Show(InputEventManager.ClickPoint);
            // The first resize happens right away, so the marquee already spans from the click to
            // the current point on the move that starts it.
            SelectionMarquee.Resize(InputEventManager.ClickPoint, InputEventManager.TrackedPoint);
            // The new state stores the click point, so every later move resizes from the same
            // anchor.
            CurrentState = new MarqueeSelecting(InputEventManager.ClickPoint);
            CaptureMouse(Cursors.Cross);
        }
        public override void Execute(Core.Inputs.ProfileData data) {
            // Without focus, or with the mouse captured by another element, the marquee is hidden
            // and no state changes.
            if (!HasFocus || (Mouse.Captured != null && !ReferenceEquals(Mouse.Captured, View))) {
                SelectionMarquee.Hide();
                return;
            }
            switch (CurrentState) {
                case None _ when HasValidSetupConditions():
                // The two stacked case labels share one body. Any other state, or a failed guard,
                // falls through the switch with no effect.
                case SelectingMultiplePatterns _ when HasValidSetupConditions(): {
                    SetupSelectionMarquee();
                    break;
                }
                case MarqueeSelecting state: {
                    SelectionMarquee.Resize(state.ClickPoint, InputEventManager.TrackedPoint);
                    break;
                }
            }
        }
    }
}
