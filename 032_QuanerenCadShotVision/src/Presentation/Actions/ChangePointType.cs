/*
 * A keyboard action that enters ToggleCornersTool on C key down, but only while the CAD shot
 * editor is in perimeter confirmation mode. In any other mode the key press returns without
 * effect.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.CadShotVision.Tools.Corners;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.CadShotVision.Presentation.Actions
{
  public sealed class ChangePointType : Action
  {
    public ChangePointType(ICadShotEditor editor)
      : base(editor)
    {
    }

    public override string Id
    {
      get { return "ChangePointType"; }
    }

    public override IEnumerable<Profile> GetProfiles()
    {
      yield return new KeyProfile(Id, Key.C, KeyState.Down);
    }

    public override void Execute(ProfileData data)
    {
      if (CadShotEditor.Mode != CadShotEditorMode.PerimeterConfirmation)
      {
        return;
      }

      CadShotEditor.EnterTool(typeof(ToggleCornersTool));
    }
  }
}
