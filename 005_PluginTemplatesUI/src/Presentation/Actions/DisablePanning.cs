using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions
{
    /// <summary>
    /// Ends the pan EnablePanning started: the pan is folded into the view and the state held
    /// before panning comes back.
    /// </summary>
    public class DisablePanning : Action
    {
        public DisablePanning(IEditor editor) : base(editor)
        {
        }

        public override string Id => "DisablePanning";

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.Pan state) || Canvas == null)
            {
                return;
            }

            Canvas.Pan(false);
            Canvas.EnableContinuousRendering(false);
            Canvas.ReleaseMouseCapture();
            Canvas.Cursor = null;
            CurrentState = state.PreviousState;
        }
    }
}
