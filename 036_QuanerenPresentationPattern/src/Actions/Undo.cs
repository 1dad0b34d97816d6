/*
 * Ctrl+Z key-down runs the undo manager, except while entities are being created or while the
 * editor is busy in any state other than SnapCursor.
 */
namespace Quaneren.Presentation.Pattern.Actions {
  using Core.Editors;
  using Core.Inputs;
  using Core.Inputs.Profiles.Keyboard;
  using System.Collections.Generic;
  using System.Windows.Input;
  using States;

  public sealed class Undo : Pattern.Action {
    public Undo(IEditor editor) : base(editor, false) {
    }

    public override string Id {
      get { return "Undo"; }
    }

    public override IEnumerable<Profile> Profiles {
      get {
        yield return new ModifierKeyProfile(Id, Key.Z, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
      }
    }

    public override void Execute(ProfileData data) {
      // SnapCursor is the only busy state in which undo still proceeds.
      if (IsBusy && !(CurrentState is SnapCursor)) {
        return;
      }
      
      if (IsCreatingEntities) {
        return;
      }

      UndoRedoManager.Undo();
    }
  }
}
