/*
 * Selects every unselected element whose visual is hit-testable, toggling them all in one call
 * with a SelectAll report.
 */
using System.Linq;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.Actions.Reports;

namespace Quaneren.Presentation.Imaging.Actions
{
    public class SelectAllElements : Action
    {
        public SelectAllElements(IEditor editor): base(editor) { }

        public override string Id => "SelectAll";

        public override void Execute(ProfileData data)
        {
            // Returns when there are no elements or all of them are already selected.
            if (Editor.Elements.Count == 0 || Editor.Elements.Unselected.Count == 0) { return; }
            var elementsToSelect = Editor.Elements.Unselected
                .Where(p => Editor.Elements[p].IsHitTestable).ToList().AsReadOnly();
            // If none of the unselected visuals is hit-testable, nothing is toggled.
            if (elementsToSelect.Count == 0) { return; }
            Editor.ToggleElementSelectionState(elementsToSelect, Editor.GetOperationReport(OperationReportType.SelectAll, ElementChanges.ChangeSelection, elementsToSelect));
        }
    }
}
