/*
 * Starts a pan: when a canvas exists and the editor is in ViewerNavigation or None, it shows the
 * grabbing cursor, captures the mouse, turns on canvas panning with continuous rendering, and
 * enters the Panning state.
 */
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Imaging.States;
using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;

namespace Quaneren.Presentation.Imaging.Actions
{
    public class EnablePanning : Action
    {
        public EnablePanning(IEditor editor) : base(editor) {}

        public override string Id => "EnablePanning";

        public override void Execute(ProfileData data)
        {
            // Because && binds tighter than ||, this returns when the canvas is missing or when
            // the state is anything other than those two.
            if (Editor.Canvas == null || Editor.CurrentState is not ViewerNavigation && Editor.CurrentState is not None) { return; }
            Editor.Canvas.Cursor = CursorsPlus.Grabbing.Cursor;
            Editor.Canvas.CaptureMouse();
            Editor.Canvas.Pan(true);
            Editor.Canvas.EnableContinuousRendering(true);
            // Panning is given the pointer position as its anchor, along with the state it
            // replaces.
            Editor.CurrentState = new Panning(Editor.InputEventManager.TrackedPoint, Editor.CurrentState);
        }
    }
}
