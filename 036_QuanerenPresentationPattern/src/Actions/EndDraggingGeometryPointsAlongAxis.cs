namespace Quaneren.Presentation.Pattern.Actions
{
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
    using Quaneren.Presentation.Pattern.States;

    /// <summary>
    /// Pressing Shift during an axis-constrained point drag ends the constraint and goes back to a
    /// free point drag.
    /// </summary>
    public sealed class EndDraggingGeometryPointsAlongAxis : Action
    {
        public EndDraggingGeometryPointsAlongAxis(IEditor editor) : base(editor) { }

        public override string Id => nameof(EndDraggingGeometryPointsAlongAxis);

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
            // Only the DragGeometryPointsAlongAxis state reacts; otherwise the key press is
            // ignored.
            if (!(this.CurrentState is States.DragGeometryPointsAlongAxis dragPointsAlongXYState))
                return;

            // Snapping is disabled with its flags removed, and the axis guides are erased before
            // control returns to the free drag.
            this.SnapController.Disable(isRemovingFlags: true);
            Canvas.RemoveRenderDescriptions(dragPointsAlongXYState.GuideRenderDescriptions, true);
            // The previous state is restored before DragGeometryPoints runs, so that action starts
            // from the state it expects.
            this.CurrentState = dragPointsAlongXYState.PreviousState;
            this.Run<DragGeometryPoints>();
        }
    }
}
