/*
 * On E key down, activates the erase paint tool in the CAD shot editor, but only while the editor
 * is in element selection mode. In any other mode the key press returns without effect, and no
 * paint tool is activated.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.CadShotVision.Presentation.Perimeter;
using Quaneren.CadShotVision.Tools.Painting;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.CadShotVision.Presentation.Actions
{
  public sealed class PaintErase : Action
  {
    public PaintErase(ICadShotEditor editor)
      : base(editor)
    {
    }

    public override string Id
    {
      get { return "PaintErase"; }
    }

    public override IEnumerable<Profile> GetProfiles()
    {
      yield return new KeyProfile(Id, Key.E, KeyState.Down);
    }

    public override void Execute(ProfileData data)
    {
      if (CadShotEditor.Mode != CadShotEditorMode.ElementSelection)
      {
        return;
      }

      CadShotEditor.ActivatePaintTool(PaintToolType.Erase);
    }
  }
}
