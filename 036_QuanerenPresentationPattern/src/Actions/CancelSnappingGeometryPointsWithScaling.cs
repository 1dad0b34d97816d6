/*
 * Cancels snapping geometry points with scaling when a right-button mouse-down comes with the left
 * Alt and Ctrl keys or with the right pair. In the matching state, it disables snapping and passes
 * the state's geometry points to the base Cancel. That call restores and shows each point, ends
 * bitmap rendering, clears the cursor tip and sets the canceled state.
 */
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CancelSnappingGeometryPointsWithScaling : CancelGeometryPointOperationBase
    {
        public CancelSnappingGeometryPointsWithScaling(IEditor editor) : base(editor) { }

        public override string Id { get; } = "CancelSnappingGeometryPointsWithScaling";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Pressed, MouseButtonState.Released, MouseButton.Right, 1, new[]
                    { Key.LeftAlt, Key.LeftCtrl }, ModifierKeyState.Two);

                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Pressed, MouseButtonState.Released, MouseButton.Right, 1, new[]
                    { Key.RightAlt, Key.RightCtrl }, ModifierKeyState.Two);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Any other state returns at once, leaving snapping enabled and the points where they
            // are.
            if (!(CurrentState is States.SnapGeometryPointsWithScaling snapWithScale))
                return;

            SnapController.Disable(true);

            Cancel(snapWithScale.GeometryPoints);
        }
    }
}
