/*
 * Binds Ctrl+Z to undoing through the undo/redo manager.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class Undo : Action
    {
        public Undo(IEditor editor)
            : base(editor)
        {
        }

        public override string Id { get; } = nameof(Undo);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(
                    Id,
                    Key.Z,
                    KeyState.Down,
                    false,
                    new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Undo runs only when the editor is idle; during any drag, preparation or commit
            // state, the key press is ignored.
            if (!(CurrentState is Core.Editors.States.None))
            {
                return;
            }

            UndoRedoManager.Undo();
        }
    }
}
