/*
 * Cancels snapping geometry points on a right-button mouse-down with one Ctrl key held. In the
 * snap-geometry-points state, it disables snapping and hands the state's points to the base
 * Cancel. That call restores each point, ends bitmap rendering, clears the cursor tip and sets the
 * canceled state.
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
    public sealed class CancelSnappingGeometryPoints : CancelGeometryPointOperationBase
    {
        public CancelSnappingGeometryPoints(IEditor editor) : base(editor) { }

        public override string Id { get; } = "CancelSnappingGeometryPoints";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Pressed,
                    MouseButtonState.Released, MouseButton.Right, 1, new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.SnapGeometryPoints snap))
                return;

            // Snapping is disabled before the points are restored and the state is replaced.
            SnapController.Disable(true);

            Cancel(snap.GeometryPoints);
        }
    }
}
