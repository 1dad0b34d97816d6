/*
 * Selects the entity closest to the pointer, together with every interactive entity that shares
 * its group layer, on a mouse press or a left-button release. Execute stops at a chain of guards:
 * busy editor, no selectable closest entity, a hovered interactive point, a missing visual, and a
 * press on something already selected. It also stops when the group already is exactly the current
 * selection. Otherwise it builds a SelectEntitiesReport, toggles the group in when nothing is
 * selected or replaces the current selection, and enters SelectingElement.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class SelectEntity : Action
    {
        public SelectEntity(IEditor editor)
            : base(editor, false)
        {
        }

        public override string Id => nameof(SelectEntity);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Press profile; the release profile below reaches the cases that Execute skips on
                // press, such as clicking an already selected entity.
                yield return new MouseProfile(Id,
                                              MouseEvent.MouseDown,
                                              MouseButtonState.Pressed,
                                              MouseButtonState.Released,
                                              MouseButtonState.Released);

                yield return new MouseProfile(Id,
                                              MouseEvent.MouseUp,
                                              MouseButton.Left);
            }
        }

        /// <summary>
        /// Only the first group layer of the entity is used; the result is null when the entity has
        /// none.
        /// </summary>
        private static EntityGroupLayer GetGroupLayer(Entity entity)
        {
            return entity.SecondaryLayers.FirstOrDefault(l => l is EntityGroupLayer) as EntityGroupLayer;
        }

        /// <summary>
        /// Yields the entity first, then the other interactive entities in its group; an ungrouped
        /// entity yields only itself. The result is lazy, and Except also drops duplicates, so each
        /// entity appears once.
        /// </summary>
        public static IEnumerable<Entity> GetEntitiesFromSameGroup(IEditor editor, Entity entity)
        {
            yield return entity;

            EntityGroupLayer groupLayer = GetGroupLayer(entity);
            if (groupLayer == null)
            {
                yield break;
            }

            // Select all other interactive entities that share the group layer of the selected entity.
            IEnumerable<Entity> entities = editor.EntityVisuals.Interactive.Except(new[]
                                                                                   {
                                                                                       entity
                                                                                   })
                                                 .Where(e => e.SecondaryLayers.Contains(groupLayer));

            foreach (Entity otherEntity in entities)
            {
                yield return otherEntity;
            }
        }

        public override void Execute(ProfileData data)
        {
            // Nothing is selected while another operation keeps the editor busy.
            if (IsBusy)
            {
                return;
            }

            // Without a selectable closest entity there is nothing to select.
            if (SelectionAssistant.ClosestEntity == null || !IsClosestEntitySelectable)
            {
                return;
            }

            // Do not select the closest entity when an interactive point is hovered.
            if (SelectionAssistant.ClosestInteractivePoint != null)
            {
                return;
            }

            // The visual lookup below would need this key, so entities without a visual are
            // skipped.
            if (!EntityVisuals.ContainsKey(SelectionAssistant.ClosestEntity))
            {
                return;
            }

            // Do not (re)select the closest entity when the associated visual is already selected and the left button is pressed.
            EntityVisual visual = EntityVisuals[SelectionAssistant.ClosestEntity];
            // Example: A and B are selected and A is clicked. The press returns here, but on
            // release the list is [A], its count 1 differs from 2, and the replace branch narrows
            // the selection to A.
            if (visual.IsSelected && data.Profile is MouseProfile {MouseEvent: MouseEvent.MouseDown})
            {
                return;
            }

            // Do not (re)select the closest entity when virtual selection is active and it is already virtually selected and the left button is pressed.
            if (!EntityVisuals.SelectedInteractive.Any() && EntityVisuals.VirtuallySelectedInteractive.Any() && EntityVisuals.VirtuallySelectedInteractive.Contains(SelectionAssistant.ClosestEntity))
            {
                // Applies only when nothing is really selected and the hovered entity is virtually
                // selected; the release still goes on.
                if (data.Profile is MouseProfile {MouseEvent: MouseEvent.MouseDown})
                {
                    return;
                }
            }

            // An entity whose group layer is shared by two other interactive entities gives a list
            // of three, with the hovered one first.
            var entities = GetEntitiesFromSameGroup(Editor, SelectionAssistant.ClosestEntity).ToList();

            // Quit when selected entities are already selected.
            if (entities.Count == EntityVisuals.SelectedInteractive.Count() && entities.All(e => EntityVisuals.SelectedInteractive.Contains(e)) && entities.All(e => EntityVisuals[e].IsSelected))
            {
                // Example: with group [A, B] and exactly A and B selected, it returns here; if C
                // is also selected, the counts 2 and 3 differ and selection goes on.
                return;
            }

            // Select the entity in the 2D view.
            var report = new SelectEntitiesReport(entities);

            // An empty selection has the group toggled in; otherwise the group replaces whatever
            // is selected.
            if (EntityVisuals.Selected.Count == 0)
            {
                ToggleEntitySelectionState(entities, report);
            }
            else
            {
                ReplaceEntitySelectionState(entities, report);
            }

            // Reached only after a selection change, because every early return above skips it.
            CurrentState = new SelectingElement();
        }
    }
}
