/*
 * Starts a pan from the ViewerNavigation or idle state. It shows the grabbing cursor, captures the
 * mouse and switches the canvas into panning with continuous rendering. It then records the
 * pointer position and the previous state in a Pan state, whose click point the Pan action
 * measures from.
 */
using System.Windows;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.States;
using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class EnablePanning : Action
    {
        public EnablePanning(IEditor editor) : base(editor)
        {
        }

        public override string Id => "EnablePanning";

        public override void Execute(ProfileData data)
        {
            if (Canvas == null)
            {
                return;
            }
            if (!(CurrentState is ViewerNavigation || CurrentState is None))
            {
                return;
            }
            Canvas.Cursor = CursorsPlus.Grabbing.Cursor;
            Canvas.CaptureMouse();
            Canvas.Pan(true);
            Canvas.EnableContinuousRendering(true);
            CurrentState = new States.Pan(InputEventManager.TrackedPoint, CurrentState);
        }
    }
}
