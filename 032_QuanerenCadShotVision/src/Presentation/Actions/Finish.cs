/*
 * A keyboard action that calls the editor's Finish on F key down, only in perimeter confirmation
 * mode. PaintFreehand uses the same key but acts only in element selection mode, so the mode
 * checks keep the two apart.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.CadShotVision.Presentation.Actions
{
  public sealed class Finish : Action
  {
    public Finish(ICadShotEditor editor)
      : base(editor)
    {
    }

    public override string Id
    {
      get { return "Finish"; }
    }

    public override IEnumerable<Profile> GetProfiles()
    {
      yield return new KeyProfile(Id, Key.F, KeyState.Down);
    }

    public override void Execute(ProfileData data)
    {
      if (CadShotEditor.Mode != CadShotEditorMode.PerimeterConfirmation)
      {
        return;
      }

      CadShotEditor.Finish();
    }
  }
}
