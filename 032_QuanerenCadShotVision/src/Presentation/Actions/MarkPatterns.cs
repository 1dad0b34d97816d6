/*
 * On P key down, toggles marking of type MarkType.Pattern in the CAD shot editor, only while it is
 * in element selection mode. In every other mode the key press returns without effect.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.CadShotVision.Presentation.Marking;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.CadShotVision.Presentation.Actions
{
  public sealed class MarkPatterns : Action
  {
    public MarkPatterns(ICadShotEditor editor)
      : base(editor)
    {
    }

    public override string Id
    {
      get { return "MarkPatterns"; }
    }

    public override IEnumerable<Profile> GetProfiles()
    {
      yield return new KeyProfile(Id, Key.P, KeyState.Down);
    }

    public override void Execute(ProfileData data)
    {
      if (CadShotEditor.Mode != CadShotEditorMode.ElementSelection)
      {
        return;
      }
      
      CadShotEditor.ToggleMarking(MarkType.Pattern);
    }
  }
}
