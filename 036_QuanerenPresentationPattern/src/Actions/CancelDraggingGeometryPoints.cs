/*
 * Cancels an in-progress drag of geometry points. Its profiles bind Escape and two mouse-down
 * patterns to this action. Execute passes the dragged points to the inherited Cancel, but only
 * when the editor's current state is DragGeometryPoints.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CancelDraggingGeometryPoints : CancelGeometryPointOperationBase
    {
        public CancelDraggingGeometryPoints(IEditor editor) : base(editor)
        {
        }

        public override string Id => "CancelDraggingGeometryPoints";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.Escape, KeyState.Down, false);
                yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Pressed, MouseButtonState.Released);
                // Matches a mouse-down while the Left/Right Shift set is given with
                // ModifierKeyState.One, so the cancel also fires with Shift held.
                yield return
                    new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed,
                        MouseButtonState.Pressed, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            // In any other state the input is a no-op, so these bindings do nothing outside this
            // drag.
            if (!(CurrentState is States.DragGeometryPoints state)) return;
            Cancel(state.GeometryPoints);
        }
    }
}
