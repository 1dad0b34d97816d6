/*
 * Zooms by the editor's ZoomFactor, but only when a viewport exists and no other state, such as a
 * pan, is active.
 */
namespace Plugin.Revolver.Presentation.Actions
{
    using Quaneren.Presentation.Core.Editors.States;
    using Quaneren.Presentation.Core.Inputs;
    using Editor;

    public class ZoomIn : Action
    {
        public ZoomIn(RevolverEditor editor)
            : base(editor)
        {
        }

        public override string Id => "ZoomIn";

        public override void Execute(ProfileData data)
        {
            if (Editor.Viewport == null || Editor.CurrentState is not None)
            {
                return;
            }

            Editor.Zoom(Editor.ZoomFactor);
        }
    }
}
