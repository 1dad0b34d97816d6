/*
 * Calls Redo on the editor's undo/redo manager unconditionally, with no check of the editor state
 * or the canvas.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;

namespace Quaneren.Presentation.Imaging.Actions
{
    public class Redo : Action
    {
        public Redo(IEditor editor) : base(editor){}

        public override string Id => "Redo";

        public override void Execute(ProfileData data)
        {
            Editor.UndoRedoManager.Redo();
        }
    }
}
