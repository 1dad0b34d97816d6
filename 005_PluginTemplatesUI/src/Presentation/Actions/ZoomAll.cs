/*
 * Zooms the canvas to fit everything. Control visuals are then rebuilt only when controls and
 * control info are both shown and the scale factor is above 7.
 */
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class ZoomAll : Action
    {
        public ZoomAll(IEditor editor) : base(editor) {}

        public override string Id => "ZoomAll";

        public override void Execute(ProfileData data)
        {
            if (Canvas == null)
            {
                return;
            }
            Canvas.ZoomAll();

            // The check runs after the zoom, so it uses the new scale factor; at exactly 7 there
            // is no rebuild.
            if (Settings.ShowControls && Settings.ShowControlInfo && Canvas.Viewer.ScaleFactor > 7)
            {
                RebuildControlVisuals();
            }
        }
    }
}
