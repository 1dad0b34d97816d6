/*
 * Runs only while the editor is in the Panning state that EnablePanning sets up, and only when a
 * canvas is present.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.Presentation.Imaging.Actions
{
    /// <summary>
    /// Pans the image in the specified direction of the mouse pointer displacement. 
    /// </summary>
    public class Pan : Action
    {
        public Pan(IEditor editor) : base(editor){}

        public override string Id => "Pan";

        public override void Execute(ProfileData data)
        {
            if(Editor.CurrentState is not Panning panningState || Editor.Canvas == null) { return; }
            // The offset is the tracked point minus the anchor stored in Panning. For example, an
            // anchor of (100, 50) and a pointer at (130, 40) give (30, -10).
            var displacement = (Editor.InputEventManager.TrackedPoint - panningState.ClickPoint).ToVector2();
            Editor.Canvas.Pan(displacement);
        }
    }
}
