/*
 * Snaps the tracked geometry point to an angle when a mouse button is released with Ctrl+Alt held.
 * It acts only while the editor is in the matching snap state.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;
using Key = System.Windows.Input.Key;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class SnapGeometryPointToAngle : Action
    {
        public SnapGeometryPointToAngle(IEditor editor)
            : base(editor, false) { }

        public override string Id => nameof(SnapGeometryPointToAngle);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Fires on MouseUp as the button goes from pressed to released, with left
                // Ctrl+Alt, or right Ctrl+Alt in the next profile.
                yield return new ModifierMouseProfile(Id, Core.Inputs.Profiles.Mouse.MouseEvent.MouseUp, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.LeftAlt }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, Core.Inputs.Profiles.Mouse.MouseEvent.MouseUp, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.RightCtrl, Key.RightAlt }, ModifierKeyState.Two);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Outside the snap state the release is ignored, so the shortcut has no effect during
            // other interactions.
            if (!(CurrentState is States.SnapGeometryPointToAngle))
            {
                return;
            }

            // The point given to the snap controller is the input manager's tracked point, not a
            // position taken from the profile data.
            SnapController.Snap(InputEventManager.TrackedPoint);
        }
    }
}
