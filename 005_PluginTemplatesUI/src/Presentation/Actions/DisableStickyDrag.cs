/*
 * Leaves the sticky-drag state when it is active: the state is cleaned up, the editor returns to
 * idle and the mouse capture taken when sticky drag began is released. In any other state nothing
 * happens.
 */
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class DisableStickyDrag : Action
    {
        public DisableStickyDrag(IEditor editor) : base(editor)
        {
        }

        public override string Id => "DisableStickyDrag";

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.StickyDrag state))
            {
                return;
            }

            state.Cleanup();

            CurrentState = new None();

            View.ReleaseMouseCapture();
        }
    }
}
