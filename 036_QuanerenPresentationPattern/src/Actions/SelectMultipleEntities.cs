/*
 * Shift+click selection that toggles the clicked entity along with the others
 * SelectEntity.GetEntitiesFromSameGroup returns for it, limited to the room left under
 * MaximumSelectionCount. When virtually selected entities exist, the toggle is virtual and no
 * report is made. Otherwise it goes through ToggleEntitySelectionState with an undo report.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class SelectMultipleEntities : Action
    {
        public SelectMultipleEntities(IEditor editor) : base(editor)
        {
        }

        public override string Id { get; } = nameof(SelectMultipleEntities);

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(Id,
                    MouseEvent.MouseDown,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftShift, Key.RightShift },
                    ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Shift is checked again against the editor's current modifier flags, and a click near
            // an interactive point ends the action.
            if (!CurrentModifierFlags.HasFlag(Core.Editors.ModifierFlags.Shift) ||
                SelectionAssistant.ClosestInteractivePoint != null)
            {
                return;
            }

            if (SelectionAssistant.ClosestEntity == null || !IsClosestEntitySelectable)
            {
                return;
            }

            // Take receives the remaining capacity. E.g. a limit of 100 with 97 selected takes at
            // most 3. A full or overfull selection gives a count of zero or less, so Take returns
            // nothing.
            var entities = SelectEntity
                .GetEntitiesFromSameGroup(Editor, SelectionAssistant.ClosestEntity)
                .Take(MaximumSelectionCount - EntityVisuals.SelectedInteractive.Count());

            var entitiesToSelect = entities.ToList();
            if (entitiesToSelect.Count == 0)
            {
                // With no room left, a clicked entity that is already selected is still passed on
                // alone; an unselected one is ignored.
                if (EntityVisuals[SelectionAssistant.ClosestEntity].IsSelected)
                {
                    entitiesToSelect.Add(SelectionAssistant.ClosestEntity);
                }
                else
                {
                    return;
                }
            }

            // Any virtual selection switches the whole toggle to the virtual path, which skips the
            // undo report.
            if (EntityVisuals.VirtuallySelectedInteractive.Any())
            {
                ToggleEntitySelectionStateVirtually(entitiesToSelect);
                return;
            }

            ToggleEntitySelectionState(entitiesToSelect,
                                      new SelectEntitiesReport(
                                          Quaneren.Presentation.Pattern.Properties.Resources.SelectMultipleElementsUndoTitle,
                                          Quaneren.Presentation.Pattern.Properties.Resources.SelectMultipleElementsUndoDescription,
                                          entitiesToSelect));
        }
    }
}
