/*
 * Starts a pan from the idle None state when a viewport exists. It shows the grabbing cursor and
 * captures the mouse to the viewport, so moves keep arriving even when the pointer leaves it.
 */
namespace Plugin.Revolver.Presentation.Actions
{
    using Quaneren.Presentation.Core;
    using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;
    using Quaneren.Presentation.Core.Editors.States;
    using Quaneren.Presentation.Core.Inputs;
    using Editor;
    using States;

    public class EnablePanning : Action
    {
        public EnablePanning(RevolverEditor editor)
            : base(editor)
        {
        }

        public override string Id => "EnablePanning";

        public override void Execute(ProfileData data)
        {
            if (Editor.Viewport == null || Editor.CurrentState is not None)
            {
                return;
            }

            Editor.Cursor = CursorsPlus.Grabbing.Cursor;
            Editor.Viewport.CaptureMouse();
            // CurrentState is read before the assignment replaces it, so PreviousState is the None
            // state that DisablePanning restores.
            Editor.CurrentState = new States.Pan(Editor.InputEventManager.LastTrackedPoint, Editor.CurrentState);
        }
    }
}
