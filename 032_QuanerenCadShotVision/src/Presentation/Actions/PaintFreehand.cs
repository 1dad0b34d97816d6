/*
 * On F key down, activates the freehand paint tool, but only in element selection mode. Finish
 * reacts to the same key only in perimeter confirmation mode, so the mode check keeps the two
 * actions from both firing.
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
  public sealed class PaintFreehand : Action
  {
    public PaintFreehand(ICadShotEditor editor)
      : base(editor)
    {
    }

    public override string Id
    {
      get { return "PaintFreehand"; }
    }

    public override IEnumerable<Profile> GetProfiles()
    {
      yield return new KeyProfile(Id, Key.F, KeyState.Down);
    }

    public override void Execute(ProfileData data)
    {
      if (CadShotEditor.Mode != CadShotEditorMode.ElementSelection)
      {
        return;
      }

      CadShotEditor.ActivatePaintTool(PaintToolType.Freehand);
    }
  }
}
