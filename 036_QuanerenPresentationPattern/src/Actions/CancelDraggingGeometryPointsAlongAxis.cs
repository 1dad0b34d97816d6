/*
 * Cancels dragging geometry points along an axis. Only in that drag state, it removes the state's
 * guide render descriptions from the canvas and disables snapping. It then hands the dragged
 * points to the shared Cancel in CancelGeometryPointOperationBase, which restores each point and
 * ends the operation.
 */
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Pattern.States;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CancelDraggingGeometryPointsAlongAxis : CancelGeometryPointOperationBase
    {
        public CancelDraggingGeometryPointsAlongAxis(IEditor editor) : base(editor) { }

        public override string Id { get; } = "CancelDraggingGeometryPointsAlongAxis";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Both triggers need one Shift key held: an Escape press or a mouse-down.
                yield return new ModifierKeyProfile(Id, Key.Escape, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Pressed, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.DragGeometryPointsAlongAxis drag))
                return;

            // The guides are removed first because Cancel replaces the state, and after that this
            // drag state is no longer reachable.
            Canvas.RemoveRenderDescriptions(drag.GuideRenderDescriptions, true);

            SnapController.Disable(true);

            Cancel(drag.GeometryPoints);
        }
    }
}
