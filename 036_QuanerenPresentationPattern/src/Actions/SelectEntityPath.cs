/*
 * Ctrl+click selection that extends a single selected continuous entity to the clicked one by
 * walking the chain of entities linking them. With nothing selected, the click just selects the
 * clicked entity. On the group perimeter it follows links forward, falling back to a backward
 * walk. Otherwise it searches the group's paths, reversing entities where GetEntitiesToReverse
 * asks for it and rerunning itself. The filtered, capped result is toggled with an undo report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using static Quaneren.Core.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.Features;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class SelectEntityPath : Action
    {
        public SelectEntityPath(IEditor editor) : base(editor)
        {
        }

        public override string Id { get; } = nameof(SelectEntityPath);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(Id,
                    MouseEvent.MouseDown,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }
        }

        private void SelectEntity(Entity entity)
        {
            // A click with the selection already at MaximumSelectionCount does nothing.
            if (EntityVisuals.SelectedInteractive.Count() >= MaximumSelectionCount)
            {
                return;
            }

            var entities = new[] { entity }.ToList();

            var report = new SelectEntitiesReport(entities);

            ToggleEntitySelectionState(entities, report);
        }

        private static IEnumerable<ContinuousEntity> GetEntityPath(List<ContinuousEntity> entities, ContinuousEntity entity1, ContinuousEntity entity2)
        {
            // Walks forward from entity1's end, each time taking the first listed entity whose
            // start is within 0.011 of the point and moving to its end, until the point meets
            // entity2's start. entity1 is never yielded. E.g. entity1 ending at (0,0), A
            // (0,0)-(1,0), B (1,0)-(1,1) and entity2 starting at (1,1) yield A, B, entity2.
            var point = entity1.End;
            while (!point.IsWithinCircle(entity2.Start, 0.011))
            {
                var entity = entities.Find(e => e.Start.IsWithinCircle(point, 0.011));
                if (entity == null)
                {
                    // A gap ends the walk without entity2, and entities already yielded stay in
                    // the result.
                    yield break;
                }

                point = entity.End;

                yield return entity;
            }

            yield return entity2;
        }

        private static IEnumerable<ContinuousEntity> GetReversedEntityPath(List<ContinuousEntity> entities, ContinuousEntity entity1, ContinuousEntity entity2)
        {
            // Mirror of GetEntityPath: starts at entity1's start, matches entity ends against the
            // point and steps to their starts until entity2's end is reached.
            var point = entity1.Start;
            while (!point.IsWithinCircle(entity2.End, 0.011))
            {
                var entity = entities.Find(e => e.End.IsWithinCircle(point, 0.011));
                if (entity == null)
                {
                    yield break;
                }

                point = entity.Start;

                yield return entity;
            }

            yield return entity2;
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy)
            {
                return;
            }

            if (SelectionAssistant.ClosestEntity == null ||
                !IsClosestEntitySelectable ||
                SelectionAssistant.ClosestInteractivePoint != null)
            {
                return;
            }

            // With no selection yet, the click only selects the closest entity, which becomes the
            // start of a later path.
            if (!EntityVisuals.SelectedInteractive.Any())
            {
                SelectEntity(SelectionAssistant.ClosestEntity);
                return;
            }

            if (EntityGroupResult == null)
            {
                return;
            }

            if (EntityVisuals.SelectedInteractive.Count() != 1)
            {
                return;
            }

            // Reached with exactly one selected entity, so this returns only when
            // MaximumSelectionCount is 1 or less.
            if (EntityVisuals.SelectedInteractive.Count() >= MaximumSelectionCount)
            {
                return;
            }

            // The anchor is Selected[0]; both ends must be ContinuousEntity so their Start and End
            // can be walked.
            if (!(EntityVisuals.Selected[0] is ContinuousEntity previousEntity &&
                SelectionAssistant.ClosestEntity is ContinuousEntity closestEntity))
            {
                return;
            }

            var perimeterEntities = new List<ContinuousEntity>();

            if (EntityGroupResult.Perimeter.Contains(previousEntity) &&
                EntityGroupResult.Perimeter.Contains(closestEntity))
            {
                var path = GetEntityPath(EntityGroupResult.Perimeter.ToList(), previousEntity, closestEntity).ToList();

                if (path.Count == 0)
                {
                    path = GetReversedEntityPath(EntityGroupResult.Perimeter.ToList(), previousEntity, closestEntity).ToList();
                }

                if (path.Count > 0)
                {
                    perimeterEntities.AddRange(path);
                }
            }
            else
            {
                // Each PathsResult entry holding both entities is searched. If no single entry
                // holds both, for example when only one is on the perimeter, nothing is added.
                foreach (var hole in EntityGroupResult.PathsResult)
                {
                    if (hole.Contains(previousEntity) && hole.Contains(closestEntity))
                    {
                        var entities = hole.GetEntitiesToReverse(previousEntity, closestEntity);
                        if (entities.Any())
                        {
                            // The entities are reversed first, then Execute runs again with the
                            // same data so the walk sees the new directions, and this call stops.
                            Features.ReverseEntities.ReverseManyEntities(Editor, entities);
                            Execute(data);
                            return;
                        }

                        // Only the forward walk is used here, and every matching entry appends its
                        // own path.
                        perimeterEntities.AddRange(GetEntityPath(hole.ToList(), previousEntity, closestEntity));
                    }
                }
            }

            if (SelectionFilterFunction != null)
            {
                perimeterEntities = perimeterEntities.Where(e => SelectionFilterFunction(e)).ToList();
            }

            if (!perimeterEntities.Any())
            {
                return;
            }

            // At most MaximumSelectionCount entities are toggled, while the report receives the
            // whole filtered list.
            ToggleEntitySelectionState(perimeterEntities.Take(MaximumSelectionCount),
                                      new SelectEntitiesReport(
                                          Quaneren.Presentation.Pattern.Properties.Resources.SelectElementPathUndoTitle,
                                          Quaneren.Presentation.Pattern.Properties.Resources.SelectElementPathUndoDescription,
                                          perimeterEntities));
        }
    }
}
