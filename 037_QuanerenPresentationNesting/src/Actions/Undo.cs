/*
 * Maps Ctrl+Z, with either Ctrl key, to the undo/redo manager's Undo.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class Undo : Action
    {
        public Undo(IEditor editor) : base(editor) { }

        public override string Id => "Undo";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.Z, KeyState.Down, false,
                    new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Undo runs only in the idle None state, so Ctrl+Z pressed during a marquee or
            // multi-selection state does nothing.
            if(!(CurrentState is None))
                return;

            UndoRedoManager.Undo();
        }
    }
}
