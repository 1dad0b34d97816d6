/*
 * Left mouse-up action that ends selection. In an element-selecting state, it returns to idle and
 * clears detection. Otherwise it acts only when not busy, with no interactive point under the
 * pointer, and with keyboard focus at mouse-down. It then either clears the virtual selection or
 * deselects all interactive selections with a report.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class UnselectAllEntities : Action
    {
        public UnselectAllEntities(IEditor editor) : base(editor, false) { }

        public override string Id
        {
            get { return "UnselectAllEntities"; }
        }

        public override IEnumerable<Core.Inputs.Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
            }
        }

        public override void Execute(Core.Inputs.ProfileData data)
        {
            // This is handled before the busy and focus checks, so finishing element selection
            // never depends on them.
            if (CurrentState is SelectingElement)
            {
                Idle();
                SelectionAssistant.Detect(null);
                return;
            }

            if (IsBusy || SelectionAssistant.ClosestInteractivePoint != null || !InputEventManager.HadKeyboardFocusOnMouseDown)
                return;

            // A click on an entity, or with nothing interactively selected, only clears virtual
            // selection. Interactive deselection needs empty space and an existing selection.
            if (SelectionAssistant.ClosestEntity != null || !EntityVisuals.SelectedInteractive.Any())
            {
                // Clear the virtual selection, if there is one.
                var virtuallySelected = EntityVisuals.Where(e => e.Value.IsVirtuallySelected).ToList();

                if (virtuallySelected.Any())
                {
                    foreach (var e in virtuallySelected)
                        e.Value.IsVirtuallySelected = false;

                    // The canvas is redrawn and the element explorer cleared only when some
                    // virtual selection was actually removed.
                    Canvas.Render();
                    ((IPatternEditor)Editor).EditingSource.ElementExplorer.ClearSelectedElements();
                }
            }
            else
            {
                // The report is built from every selected entity, while the toggle is applied to
                // the interactive ones. Panel content is refreshed afterwards.
                ToggleEntitySelectionState(EntityVisuals.SelectedInteractive, new DeselectAllElementsReport(EntityVisuals.Selected));
                RefreshPanelContent();
            }
        }
    }
}
