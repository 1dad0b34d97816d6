/*
 * Redoes the last undone change through the undo manager, but only while idle or hovering, so a
 * redo never runs during a drag, pan or selection.
 */
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class Redo : Action
    {
        public Redo(IEditor editor) : base(editor)
        {
        }

        public override string Id => "Redo";

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is None) && !(CurrentState is States.Hovering))
            {
                return;
            }
            UndoRedoManager.Redo();
        }
    }
}
