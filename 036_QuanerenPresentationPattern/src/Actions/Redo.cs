/*
 * Redo action keyed on Y with Ctrl, and on Z with Ctrl and Shift. When triggered, it passes
 * straight to the undo/redo manager. It is skipped while the editor is busy in any state other
 * than cursor snapping, or while entities are being created.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class Redo : Action
    {
        public Redo(IEditor editor) : base(editor, false) { }

        public override string Id
        {
            get { return "Redo"; }
        }

        public override IEnumerable<Core.Inputs.Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.Y, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);

                // The Z profile lists both Ctrl and Shift keys and asks for two modifier kinds, so
                // plain Ctrl with Z is not matched here.
                yield return new ModifierKeyProfile(Id, Key.Z, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift }, 
                    ModifierKeyState.Two);
            }
        }

        public override void Execute(Core.Inputs.ProfileData data)
        {
            // sensitive states that cannot be interrupted
            if (IsBusy && !(CurrentState is States.SnapCursor))
                return;

            // Entity creation blocks redo on its own, even in the cursor-snapping state that the
            // busy check lets through.
            if (IsCreatingEntities)
                return;

            UndoRedoManager.Redo();
        }
    }
}
