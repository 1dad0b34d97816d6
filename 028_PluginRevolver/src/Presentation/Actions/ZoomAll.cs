/*
 * Calls the editor's ZoomAll whenever a viewport exists, in any state, while ZoomIn and ZoomOut
 * also need the None state.
 */
namespace Plugin.Revolver.Presentation.Actions
{
    using Quaneren.Presentation.Core.Inputs;
    using Editor;

    public class ZoomAll : Action
    {
        public ZoomAll(RevolverEditor editor)
            : base(editor)
        {
        }

        public override string Id => "ZoomAll";

        public override void Execute(ProfileData data)
        {
            if (Editor.Viewport == null)
            {
                return;
            }

            Editor.ZoomAll();
        }
    }
}
