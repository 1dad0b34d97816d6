using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;

namespace Quaneren.Presentation.Imaging.Actions
{
    /// <summary>
    /// Reverts the last recorded operation.
    /// </summary>
    public class Undo : Action
    {
        public Undo(IEditor editor) : base(editor){}

        public override string Id => "Undo";

        public override void Execute(ProfileData data)
        {
            Editor.UndoRedoManager.Undo();
        }
    }
}
