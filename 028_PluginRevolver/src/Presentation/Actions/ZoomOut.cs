/*
 * Zooms out, but only with a viewport and in the None state.
 */
namespace Plugin.Revolver.Presentation.Actions
{
    using Quaneren.Presentation.Core.Editors.States;
    using Quaneren.Presentation.Core.Inputs;
    using Editor;

    public class ZoomOut : Action
    {
        public ZoomOut(RevolverEditor editor)
            : base(editor)
        {
        }

        public override string Id => "ZoomOut";

        public override void Execute(ProfileData data)
        {
            if (Editor.Viewport == null || Editor.CurrentState is not None)
            {
                return;
            }

            // The reciprocal undoes one ZoomIn step: a ZoomFactor of 1.25 gives 0.8.
            var zoomFactor = 1f / (float)Editor.ZoomFactor;
            Editor.Zoom(zoomFactor);
        }
    }
}
