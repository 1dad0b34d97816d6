/*
 * Removes the selected, removable CadShotElement items through the editor's RemoveElements. It
 * acts only in element selection mode and only while the current state is None or Hovering.
 * Nothing happens without a canvas, during any other state, or when no selected element can be
 * removed.
 */
using System.Linq;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.CadShotVision.Presentation.Actions
{
  public sealed class RemoveMarks : RemoveElements
  {
    private readonly ICadShotEditor _editor;
    
    public RemoveMarks(ICadShotEditor editor)
      : base(editor)
    {
      _editor = editor;
    }
    
    public override string Id
    {
      get { return "RemoveMarks"; }
    }

    public override void Execute(ProfileData data)
    {
      if (_editor.Mode != CadShotEditorMode.ElementSelection)
      {
        return;
      }
      
      if (Editor.Canvas == null || !(Editor.CurrentState is None || Editor.CurrentState is Hovering))
      {
        return;
      }

      // OfType drops any selected element that is not a CadShotElement before CanBeRemoved filters
      // the rest.
      var lines = Editor.Elements.Selected.OfType<CadShotElement>().Where(e => e.CanBeRemoved).ToList();
      if (!lines.Any())
      {
        return;
      }

      Editor.RemoveElements(lines, null);
    }
  }
}
