using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class ZoomOut : Action
    {
        public ZoomOut(IEditor editor) : base(editor) {}

        public override string Id => "ZoomOut";

        public override void Execute(ProfileData data)
        {
            if (Canvas == null || !(CurrentState is ViewerNavigation || CurrentState is None))
            {
                return;
            }

            // Zooms out around the tracked pointer position, only when a canvas exists and the
            // editor is idle or navigating the viewer. After zooming, control visuals are rebuilt
            // when controls and control info are shown and the new scale factor is above 7; at 7
            // or below there is no rebuild.
            Canvas.ZoomOut(Editor.InputEventManager.TrackedPoint.ToVector2());

            if (Settings.ShowControls && Settings.ShowControlInfo && Canvas.Viewer.ScaleFactor > 7)
            {
                RebuildControlVisuals();
            }
        }
    }
}
