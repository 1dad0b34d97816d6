/*
 * Delete action that removes only the selected marker elements, and only while the editor is idle
 * or hovering.
 */
using System.Linq;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.PrintedGraphics.Editor.Actions
{
  public sealed class RemoveMarkers : RemoveElements
  {
    public RemoveMarkers(IEditor editor) : base(editor)
    {
    }
    
    public override string Id => "RemoveMarkers";

    public override void Execute(ProfileData data)
    {
      // Skipped when there is no canvas or when the state is neither None nor Hovering, such as
      // during a drag.
      if (Editor.Canvas == null || !(Editor.CurrentState is None) && !(Editor.CurrentState is Hovering))
        return;

      var markers = Editor.Elements.Selected.OfType<MarkerElement>().ToList();

      if (!markers.Any())
        return;

      // Selected elements that are not markers stay in place; the removal is tagged with the
      // RemoveMarkers change kind.
      Editor.RemoveElements(markers, PrintShotChanges.RemoveMarkers, true);
    }
  }
}
