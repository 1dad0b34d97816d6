/*
 * Cancels a drag of geometry points in scaling mode. Escape or an Alt-modified mouse-down triggers
 * it. Execute passes the state's points to the inherited Cancel only when the current state is
 * DragGeometryPointsWithScaling.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CancelDraggingGeometryPointsWithScaling : CancelGeometryPointOperationBase
    {
        public CancelDraggingGeometryPointsWithScaling(IEditor editor) : base(editor)
        {
        }

        public override string Id => "CancelDraggingGeometryPointsWithScaling";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.Escape, KeyState.Down, false);
                // Unlike the plain drag cancel, this mouse binding takes an extra argument 1 and
                // uses Left or Right Alt instead of Shift.
                yield return
                    new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed,
                        MouseButtonState.Pressed, 1, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Returning early leaves the state untouched when no scaling drag is active.
            if (!(CurrentState is States.DragGeometryPointsWithScaling state)) return;
            Cancel(state.GeometryPoints);
        }
    }
}
