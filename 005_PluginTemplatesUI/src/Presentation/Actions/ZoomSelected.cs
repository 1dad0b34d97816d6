/*
 * Frames the selected patterns, or everything when nothing is selected. It then rebuilds control
 * visuals when controls and control info are shown and the scale factor is above 7.
 */
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class ZoomSelected : Action
    {
        public ZoomSelected(IEditor editor) : base(editor) {}

        public override string Id => "ZoomSelected";

        public override void Execute(ProfileData data)
        {
            if (Canvas == null)
            {
                return;
            }

            if (Patterns.Selected.Count == 0)
            {
                // An empty selection falls back to zooming to all rather than leaving the view
                // unchanged.
                Canvas.ZoomAll();
            }
            else
            {
                ZoomSelected();
            }

            if (Settings.ShowControls && Settings.ShowControlInfo && Canvas.Viewer.ScaleFactor > 7)
            {
                RebuildControlVisuals();
            }
        }
    }
}
