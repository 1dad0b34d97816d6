/*
 * Zooms the canvas out, passing the tracked pointer position as a vector. Runs only when a canvas
 * exists and the editor is in ViewerNavigation or None.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.Presentation.Imaging.Actions
{
    public class ZoomOut : Action
    {
        public ZoomOut(IEditor editor) : base(editor){}

        public override string Id => "ZoomOut";

        public override void Execute(ProfileData data)
        {
            // The and-pattern means any state other than those two returns here.
            if(Editor.Canvas == null || Editor.CurrentState is not ViewerNavigation and not None) { return; }
            Editor.Canvas.ZoomOut(Editor.InputEventManager.TrackedPoint.ToVector2());
        }
    }
}
