/*
 * Leaves angle snapping of a single geometry point when a Ctrl or Alt key is released. Execute
 * removes the angle snap points' render descriptions and disables snapping, then reads the live
 * keyboard. With Ctrl still down it switches to plain snapping of that point, and with Alt down it
 * switches to a scaling drag. With neither key down it only cleans up and leaves the state as it
 * is. Each new state gets a cancel callback that runs a cancel action followed by
 * FinalizeOperation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    /// <summary>
    ///     The action responsible for ending snapping geometry points to angle.
    /// </summary>
    public sealed class EndSnappingGeometryPointToAngle : Action
    {
        /// <summary>
        ///     Initializes an instance of the <see cref="EndSnappingGeometryPointToAngle" /> class.
        /// </summary>
        public EndSnappingGeometryPointToAngle(IEditor editor)
            : base(editor, false) { }

        /// <summary>
        ///     <inheritdoc cref="Action.Id" />
        /// </summary>
        public override string Id => nameof(EndSnappingGeometryPointToAngle);

        /// <summary>
        ///     <inheritdoc cref="Action.Profiles" />
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.LeftCtrl, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.LeftAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightCtrl, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightAlt, KeyState.Up, false);
            }
        }

        /// <summary>
        /// Cancel callbacks handed to the states built below; each runs its cancel action before
        /// FinalizeOperation.
        /// </summary>
        private void CancelDragOperation()
        {
            Run<CancelDraggingGeometryPoints>();

            Run<FinalizeOperation>();
        }

        private void CancelScalingOperation()
        {
            Run<CancelDraggingGeometryPointsWithScaling>();

            Run<FinalizeOperation>();
        }

        private void CancelSnapOperation()
        {
            Run<CancelSnappingGeometryPoints>();

            Run<FinalizeOperation>();
        }

        private void TransitionToNormalSnapping(GeometryPoint geometryPoint)
        {
            SnapController.Enable(new InteractivePointMode(new[] { geometryPoint }, true, ModifierFlags.Ctrl));

            // The snap state wraps a drag state for the same point, each with its own cancel
            // callback; no action is run, only the state is set.
            CurrentState = new States.SnapGeometryPoints(new States.DragGeometryPoints(new[] { geometryPoint }, CancelDragOperation), CancelSnapOperation);
        }

        private void TransitionToScaling(GeometryPoint geometryPoint)
        {
            ScalingModeBase.SetupInteractivePoints(EntityVisuals, true);

            // Bitmap and continuous rendering are started before the scaling drag runs.
            Canvas.BeginBitmapRendering();
            Canvas.EnableContinuousRendering(true);

            CurrentState = new States.DragGeometryPointsWithScaling(new[] { geometryPoint }, CancelScalingOperation);
            Run<DragGeometryPointsWithScaling>();
        }

        /// <summary>
        ///     <inheritdoc cref="Action.Execute" />
        /// </summary>
        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.SnapGeometryPointToAngle state)) return;
            Canvas.RemoveRenderDescriptions(state.SnapPoints.SelectMany(p => p.RenderDescriptions));
            SnapController.Disable(true);

            // Ctrl is tested first. Releasing Alt with Ctrl held gives plain snapping, and
            // releasing Ctrl with Alt held gives scaling. If both remain down, such as LeftCtrl
            // released while RightCtrl and an Alt key are held, snapping wins.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                TransitionToNormalSnapping(state.GeometryPoint);
            }
            else if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
            {
                TransitionToScaling(state.GeometryPoint);
            }
        }
    }
}
