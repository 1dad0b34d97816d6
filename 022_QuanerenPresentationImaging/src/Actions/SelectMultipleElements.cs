/*
 * Toggles the selection of the first hit-tested visual's element while hovering, recording a
 * Select report.
 */
using System.Linq;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.Actions.Reports;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.Presentation.Imaging.Actions
{
    public class SelectMultipleElements : Action
    {
        public SelectMultipleElements(IEditor editor) : base(editor){ }

        public override string Id => "SelectMultiple";

        public override void Execute(ProfileData data)
        {
            if(Editor.Canvas == null || Editor.CurrentState is not Hovering) { return; }

            // HitTestedElements holds the result of the latest hit test, such as the one
            // HoverOnVisual runs; only its first entry is used.
            var nearestVisual = Editor.HitTester.HitTestedElements.FirstOrDefault();
            if (nearestVisual == null) { return; }
            
            // A one-item list, so only that element's selection flips.
            var visuals = new [] { nearestVisual }.Select(e => e.Element).ToList();
            Editor.ToggleElementSelectionState(visuals, Editor.GetOperationReport(OperationReportType.Select, ElementChanges.ChangeSelection, visuals));
        }
    }
}
