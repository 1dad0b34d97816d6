/*
 * Handles mouse moves for a scaling drag of geometry points that is confined to one axis. The two
 * profiles bind Alt with Shift, on the left side or the right side, each with
 * ModifierKeyState.Two. Execute follows the same path as DragGeometryPointsAlongAxis and reuses
 * its axis helper. It then hands the constrained position, with the canvas and tool map, to
 * DragGeometryPointsWithScaling.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;


namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class DragGeometryPointsAlongAxisWithScaling : Action
    {
        public DragGeometryPointsAlongAxisWithScaling(IEditor editor)
            : base(editor, false)
        {
        }

        public override string Id => "DragGeometryPointsAlongAxisWithScaling";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(
                    this.Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftAlt, Key.LeftShift },
                    ModifierKeyState.Two);

                yield return new ModifierMouseProfile(
                    this.Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.RightAlt, Key.RightShift },
                    ModifierKeyState.Two);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Only the matching scaling-drag state is handled, and other states return without
            // effect.
            if (!(this.CurrentState is States.DragGeometryPointsAlongAxisWithScaling state))
            {
                return;
            }

            if (!state.ReferencePosition.HasValue)
            {
                // The anchor comes from the first geometry point on the first move and is then
                // kept, so the axis choice is measured from it.
                state.ReferencePosition = state.GeometryPoints.First().Position;
            }

            SnapController.Snap(InputEventManager.TrackedPoint);

            var constrainedPosition = DragGeometryPointsAlongAxis.GetConstrainedAxisPosition(state.ReferencePosition.Value, SnapController.TargetCanvasPosition);
            DragGeometryPointsWithScaling.ContinueDraggingGeometryPoints(this.Canvas, EditingSource.ToolMap, state.GeometryPoints, constrainedPosition);
        }
    }
}
