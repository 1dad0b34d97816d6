/*
 * Pans the canvas while in the Pan state by the pointer's total displacement from the state's
 * click point. For example, a click at (200, 150) and a pointer at (230, 140) pass (30, -10).
 */
using System.Windows;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class Pan : Action
    {
        public Pan(IEditor editor) : base(editor)
        {
        }

        public override string Id => "Pan";

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.Pan state) || Canvas == null)
            {
                return;
            }

            var displacement = (InputEventManager.TrackedPoint - state.ClickPoint).ToVector2();
            Canvas.Pan(displacement);
        }
    }
}
