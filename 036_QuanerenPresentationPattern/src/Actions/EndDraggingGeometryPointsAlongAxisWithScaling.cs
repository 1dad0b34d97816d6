namespace Quaneren.Presentation.Pattern.Actions
{
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
    using Quaneren.Presentation.Pattern.States;

    /// <summary>
    /// Pressing Shift during an axis-constrained drag with scaling returns to the free scaling
    /// drag.
    /// </summary>
    public sealed class EndDraggingGeometryPointsAlongAxisWithScaling : Action
    {
        public EndDraggingGeometryPointsAlongAxisWithScaling(IEditor editor) : base(editor) { }

        public override string Id => nameof(EndDraggingGeometryPointsAlongAxisWithScaling);

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(this.Id, System.Windows.Input.Key.LeftShift, KeyState.Down, false);
                yield return new KeyProfile(this.Id, System.Windows.Input.Key.RightShift, KeyState.Down, false);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Only the DragGeometryPointsAlongAxisWithScaling state reacts; otherwise the key
            // press is ignored.
            if (!(this.CurrentState is States.DragGeometryPointsAlongAxisWithScaling dragPointsAlongXYState))
                return;

            // Snapping is disabled with its flags removed, and the axis guides are erased before
            // control returns to the free drag.
            this.SnapController.Disable(isRemovingFlags: true);
            Canvas.RemoveRenderDescriptions(dragPointsAlongXYState.GuideRenderDescriptions, true);
            this.CurrentState = dragPointsAlongXYState.PreviousState;
            // After the previous state is restored, the scaling interactive points are set up
            // again on EntityVisuals, so DragGeometryPointsWithScaling runs with them in place.
            ScalingModeBase.SetupInteractivePoints(this.EntityVisuals, true);
            this.Run<DragGeometryPointsWithScaling>();
        }
    }
}
