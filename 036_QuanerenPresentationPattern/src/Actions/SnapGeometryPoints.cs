/*
 * Keeps snapping geometry points on Ctrl mouse moves, alone or with Shift, Alt or all modifiers.
 * It acts only while the SnapGeometryPoints state is current: the tracked point is snapped, and
 * then the broken perimeter visual updates its style for a closed perimeter.
 */
namespace Quaneren.Presentation.Pattern.Actions {
  using Core.Editors;
  using Core.Inputs;
  using Core.Inputs.Profiles.Keyboard;
  using Core.Inputs.Profiles.Mouse;
  using System.Collections.Generic;
  using System.Windows.Input;
  using States;

  public sealed class SnapGeometryPoints : Pattern.Action {
    public SnapGeometryPoints(IEditor editor) : base(editor, false) {
    }

    public override string Id {
      get { return "SnapGeometryPoints"; }
    }

    public override IEnumerable<Profile> Profiles {
      get {
        yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
        yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.LeftShift, Key.RightCtrl, Key.RightShift }, ModifierKeyState.Two);
        yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.LeftAlt, Key.RightCtrl, Key.RightAlt }, ModifierKeyState.Two);
        yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
      }
    }

    public override void Execute(ProfileData data) {
      // This action never enters the state itself; in any other state the move is ignored.
      if (!(CurrentState is Pattern.States.SnapGeometryPoints)) {
        return;
      }

      SnapController.Snap(InputEventManager.TrackedPoint);
      // Runs after the snap, so the style check sees the newly snapped position.
      BrokenPerimeterVisual.ChangeStyleOnClosedPerimeter();
    }
  }
}
