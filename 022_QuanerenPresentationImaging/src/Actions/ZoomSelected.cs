/*
 * Delegates straight to the editor's ZoomSelected, with no check of the state or the canvas here.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;

namespace Quaneren.Presentation.Imaging.Actions
{
    public class ZoomSelected : Action
    {
        public ZoomSelected(IEditor editor) : base(editor){}

        public override string Id => "ZoomSelected";

        public override void Execute(ProfileData data)
        {
            Editor.ZoomSelected();
        }
    }
}
