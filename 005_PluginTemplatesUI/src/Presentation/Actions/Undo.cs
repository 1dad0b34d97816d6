/*
 * Undoes through the undo/redo manager, but only while the editor is idle or hovering, so no undo
 * runs during a drag, a marquee or another state.
 */
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class Undo : Action
    {
        public Undo(IEditor editor) : base(editor) {}

        public override string Id => "Undo";

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is None) && !(CurrentState is Hovering))
            {
                return;
            }

            UndoRedoManager.Undo();
        }
    }
}
