/*
 * On L key down, activates the line paint tool in the CAD shot editor, but only while the editor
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
  public sealed class PaintLine : Action
  {
    public PaintLine(ICadShotEditor editor)
      : base(editor)
    {
    }

    public override string Id
    {
      get { return "PaintLine"; }
    }

    public override IEnumerable<Profile> GetProfiles()
    {
      yield return new KeyProfile(Id, Key.L, KeyState.Down);
    }

    public override void Execute(ProfileData data)
    {
      if (CadShotEditor.Mode != CadShotEditorMode.ElementSelection)
      {
        return;
      }
        
      CadShotEditor.ActivatePaintTool(PaintToolType.Line);
    }
  }
}
