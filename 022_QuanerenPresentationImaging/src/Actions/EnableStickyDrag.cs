/*
 * Starts a sticky drag when elements are selected and the pointer is hovering: it installs a
 * StickyDrag state with the editor's interval and captures the mouse on the view.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.Presentation.Imaging.Actions
{
    public class EnableStickyDrag : Action
    {
        public EnableStickyDrag(IEditor editor) : base(editor) { }

        public override string Id => "EnableStickyDrag";

        public override void Execute(ProfileData data)
        {
            // An empty selection, or any state other than Hovering, means no drag starts.
            if (Editor.Elements.Selected.Count == 0 || Editor.CurrentState is not Hovering) { return; }
            (Editor.CurrentState as StickyDrag)?.Cleanup();
            Editor.CurrentState = new StickyDrag(Editor.StickyDragInterval);
            Editor.View.CaptureMouse();
        }
    }
}
