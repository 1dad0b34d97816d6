/*
 * Ends a pan, but only when a viewport exists and the editor is in the Pan state. It then resets
 * the shared tracked point, restores the state saved when panning began, releases mouse capture
 * and clears the cursor.
 */
namespace Plugin.Revolver.Presentation.Actions
{
    using Quaneren.Presentation.Core.Inputs;
    using Editor;
    using Plugin.Revolver.Presentation.States;

    public class DisablePanning : Action
    {
        public DisablePanning(RevolverEditor editor)
            : base(editor)
        {
        }

        public override string Id => "DisablePanning";

        public override void Execute(ProfileData data)
        {
            if (Editor.Viewport == null || Editor.CurrentState is not States.Pan panState)
            {
                return;
            }

            // The infinite marker makes the next pan measure its first step from its own click
            // point, not from where this pan stopped.
            Pan.LastTrackedPoint = new System.Windows.Point(double.PositiveInfinity, double.PositiveInfinity);
            Editor.CurrentState = panState.PreviousState;
            Editor.Viewport.ReleaseMouseCapture();
            Editor.Cursor = null;
        }
    }
}
