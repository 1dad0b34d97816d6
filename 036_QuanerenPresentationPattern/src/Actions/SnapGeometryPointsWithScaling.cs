/*
 * Mouse-move action, with Alt and Ctrl held from one side of the keyboard, that snaps geometry
 * points toward the tracked pointer. After snapping, it updates the broken-perimeter visual's
 * style for a closed perimeter. It acts only when the editor is already in the matching snapping
 * state, so these profiles never start snapping by themselves.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class SnapGeometryPointsWithScaling : Action
    {
        public SnapGeometryPointsWithScaling(IEditor editor) : base(editor, false) { }

        public override string Id
        {
            get { return "SnapGeometryPointsWithScaling"; }
        }

        public override System.Collections.Generic.IEnumerable<Core.Inputs.Profile> Profiles
        {
            get
            {
                // The left-side and right-side modifier pairs are separate profiles, and both
                // route to the same Execute.
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released,
                    new[]
                    {
                        Key.LeftAlt,
                        Key.LeftCtrl
                    },
                    Core.Inputs.Profiles.Keyboard.ModifierKeyState.Two);

                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released,
                    new[]
                    {
                        Key.RightAlt,
                        Key.RightCtrl
                    },
                    Core.Inputs.Profiles.Keyboard.ModifierKeyState.Two);
            }
        }

        public override void Execute(Core.Inputs.ProfileData data)
        {
            // Any other state, or none, ignores the move entirely, so neither the snap controller
            // nor the perimeter style is touched.
            if (!(CurrentState is States.SnapGeometryPointsWithScaling))
                return;

            // SnapController instructs the geometry points to snap. We have to wait for snapping to complete before
            // changing the visual style of BrokenPerimeter. 
            SnapController.Snap(InputEventManager.TrackedPoint);
            // This call comes after Snap, so the perimeter style is based on the point positions
            // after this move rather than before it.
            BrokenPerimeterVisual.ChangeStyleOnClosedPerimeter();
        }
    }
}
