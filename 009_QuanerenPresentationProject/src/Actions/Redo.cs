/*
 * Keyboard action that calls the shared UndoRedoManager's Redo. It is bound to Y pressed with a
 * Ctrl key, and to Z pressed with modifiers drawn from the Ctrl and Shift keys under a two-key
 * modifier state.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Profile = Quaneren.Presentation.Core.Inputs.Profile;

namespace Quaneren.Presentation.Project.Actions {
    public sealed class Redo : Action {
        public Redo(IEditor editor) : base(editor) { }
        public override string Id => nameof(Redo);
        public override IEnumerable<Profile> Profiles {
            get {
                yield return new ModifierKeyProfile(Id, Key.Y, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
                yield return new ModifierKeyProfile(Id, Key.Z, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift }, ModifierKeyState.Two);
            }
        }
        public override void Execute(Core.Inputs.ProfileData data) {
            // Redo is ignored unless the editor is in the None state, so it never runs in the
            // middle of another interaction such as a marquee drag.
            if (!(CurrentState is None))
                return;
            UndoRedoManager.Redo();
        }
    }
}
