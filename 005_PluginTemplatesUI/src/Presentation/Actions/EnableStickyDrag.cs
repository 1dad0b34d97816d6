/*
 * Begins a sticky drag when at least one pattern is selected and the editor is in a hovering
 * state. It creates a StickyDrag with the editor's pattern and control intervals and captures the
 * mouse. The drag actions wait on those intervals before moving anything.
 */
using System.Linq;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class EnableStickyDrag : Action
    {
        public EnableStickyDrag(IEditor editor) : base(editor)
        {
        }

        public override string Id => "EnableStickyDrag";

        public override void Execute(ProfileData data)
        {
            if (!Patterns.Selected.Any() || !(CurrentState is States.Hovering))
            {
                return;
            }
            (CurrentState as States.StickyDrag)?.Cleanup();
            CurrentState = new States.StickyDrag(Editor.PatternStickyInterval, Editor.ControlStickyInterval);
            View.CaptureMouse();
        }
    }
}
