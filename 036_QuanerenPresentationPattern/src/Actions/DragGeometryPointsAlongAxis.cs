/*
 * Handles mouse moves while geometry points are being dragged, and locks the movement to the
 * horizontal or vertical axis. Profiles gives four mouse-move bindings that differ only in their
 * modifier keys and ModifierKeyState value. Execute fixes an anchor, snaps the tracked point,
 * keeps it on one axis and passes the result to DragGeometryPoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class DragGeometryPointsAlongAxis : Action
    {
        public DragGeometryPointsAlongAxis(IEditor editor)
            : base(editor, false)
        {
        }

        public override string Id => "DragGeometryPointsAlongAxis";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(
                    this.Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftShift, Key.RightShift },
                    ModifierKeyState.One);

                yield return new ModifierMouseProfile(
                    this.Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.LeftShift, Key.RightCtrl, Key.RightShift },
                    ModifierKeyState.Two);

                yield return new ModifierMouseProfile(
                    this.Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftAlt, Key.LeftShift, Key.RightAlt, Key.RightShift },
                    ModifierKeyState.Two);

                yield return new ModifierMouseProfile(
                    this.Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.Three);
            }
        }

        /// <summary>
        /// The axis is whichever coordinate has moved further from the reference, and the other
        /// coordinate keeps the reference value. For reference (10,10) and position (15,12), 5 &gt;
        /// 2, so the result is (15,10). On a tie such as (13,13), the else branch wins and the
        /// result is (10,13).
        /// </summary>
        public static Point2d GetConstrainedAxisPosition(Point2d referencePosition, Point2d position)
        {
            // is x or y further from the reference point ? Confine movement to that axis
            if (Math.Abs(position.X - referencePosition.X) > Math.Abs(position.Y - referencePosition.Y))
            {
                return new Point2d(position.X, referencePosition.Y);
            }
            else
            {
                return new Point2d(referencePosition.X, position.Y);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Any other current state makes the call a no-op.
            if (!(this.CurrentState is States.DragGeometryPointsAlongAxis state))
            {
                return;
            }

            if (!state.ReferencePosition.HasValue)
            {
                // This is set on the first move only, so later moves are measured from the same
                // anchor. First needs at least one geometry point.
                state.ReferencePosition = state.GeometryPoints.First().Position;
            }

            // Snap runs before TargetCanvasPosition is read, so the axis choice uses the snapped
            // location.
            SnapController.Snap(InputEventManager.TrackedPoint);

            // This holds the axis-constrained position, not a difference from the reference,
            // converted with ToVector2.
            var delta = GetConstrainedAxisPosition(state.ReferencePosition.Value, SnapController.TargetCanvasPosition).ToVector2();
            DragGeometryPoints.SetGeometryPointPosition(state.GeometryPoints, delta);
        }
    }
}
