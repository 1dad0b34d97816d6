/*
 * Select-all action that adds to the selection only the markers that are currently unselected and
 * hit-testable, leaving other element types untouched.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions;
using Quaneren.Presentation.Imaging.Actions.Reports;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.PrintedGraphics.Editor.Actions
{
  public class SelectAllMarkers : SelectAllElements
  {
    public SelectAllMarkers(IEditor editor) : base(editor)
    {
    }

    public override void Execute(ProfileData data) 
    {
      // Nothing to do when the editor is empty or every element is already selected.
      if (Editor.Elements.Count == 0 || Editor.Elements.Unselected.Count == 0)
        return;

      // Markers that are not hit-testable are skipped, so a select-all can leave some markers
      // unselected.
      var markers = Editor.Elements.Unselected.OfType<MarkerElement>().Where(p => Editor.Elements[p].IsHitTestable).ToList().AsReadOnly();

      if (markers.Count == 0)
        return;

      // All passed markers are unselected, so toggling their state selects them; the report is
      // tagged as a SelectAll selection change over the same list.
      Editor.ToggleElementSelectionState(markers, Editor.GetOperationReport(OperationReportType.SelectAll, ElementChanges.ChangeSelection, markers));
    }
  }
}
