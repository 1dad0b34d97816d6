using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Parameters;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Data;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern
{
    public partial class PatternEditor
    {
        /// <summary>
        /// Toggles spatial grid rendering on and off.
        /// </summary>
        public void ToggleSpatialGridRendering()
        {
            // Hiding the grid sends an empty build parameter so the canvas drops the grid visual;
            // showing it builds it from the current grid.
            _isSpatialGridShowing = !_isSpatialGridShowing;

            if (!_isSpatialGridShowing)
            {
                Canvas.RequestChanges(new object[] { new BuildSpatialGridVisualParameter<Entity>() });
            }
            else
            {
                RequestBuildingSpatialGridVisual();
            }
        }

        /// <summary>
        /// Command to toggle spatial grid view on and off.
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand ToggleSpatialGridCommand
        {
            get { return _toggleSpatialGridCommand ?? (_toggleSpatialGridCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ToggleSpatialGridRendering)); }
        }

        /// <summary>
        /// Updates the spatial grid visual if the visual is visible.
        /// </summary>
        public void UpdateSpatialGridVisual()
        {
            if (!_isSpatialGridShowing)
            {
                return;
            }

            RequestBuildingSpatialGridVisual();
        }

        /// <summary>
        /// Updates properties related to an undone/redone change in entity selection.
        /// </summary>
        private void ChangeEntitySelectionStates(ChangeEntitySelectionUndoData data)
        {
            foreach (var entitySelectionState in data)
            {
                // Ids no longer tracked in EntitySelectionStates are not added back; their visuals
                // are still updated if the entity and its visual exist.
                if (EntitySelectionStates.ContainsKey(entitySelectionState.Key))
                {
                    EntitySelectionStates[entitySelectionState.Key] = entitySelectionState.Value;
                }

                var entity = GetEntity<Entity>(entitySelectionState.Key);
                if (entity != null && EntityVisuals.ContainsKey(entity))
                {
                    EntityVisuals[entity].SetSelectionState(entitySelectionState.Value);
                }
            }

            SelectionCenterPoint.Update();
            SelectedEntitiesChanged?.Invoke(this, EventArgs.Empty);

            // Detection state is reset because the closest entity found before the change may no
            // longer be valid.
            SelectionAssistant.ClearDetectionState();
            SelectionAssistant.Detect(null);

            // When the visuals are gone but the pattern still holds entities, the grid visuals are
            // rebuilt from the existing state instead of only re-rendering.
            if (!EntityVisuals.Any() &&
                EditingSource.EditablePattern.Entities.Any())
            {
                // rebuild the visuals in the spatial grid, but do _not_ create brand new EntityVisuals
                RebuildVisuals(false);
            }
            else
            {
                Canvas.Render();
            }

            if (IsRefreshingPanelContentOnSelectionChange)
            {
                RefreshPanelContent();
            }
        }

        /// <summary>
        /// Get all Points that define a marquee rect.
        /// </summary>
        /// <param name="rect">The marquee rect.</param>
        /// <returns>Collection of points.</returns>
        private static IEnumerable<Point> GetMarqueePolyPoints(Rect rect)
        {
            yield return rect.TopLeft;
            yield return rect.BottomLeft;
            yield return rect.BottomRight;
            yield return rect.TopRight;
            // The first corner is repeated at the end so the polygon is closed.
            yield return rect.TopLeft; // start and end at same point
        }

        /// <summary>
        /// Get a <see cref="PolyEntity"/> representing a given Marquee rect.
        /// </summary>
        /// <param name="rect">The marquee rect.</param>
        /// <returns>A poly entity.</returns>
        private PolyEntity GetMarqueePolyEntity(Rect rect)
        {
            return new PolyEntity(
                EditingSource.ReferenceLayer,
                new List<Layer>().AsReadOnly(),
                GetMarqueePolyPoints(rect).Select(p => Canvas.Viewer.GetCanvasPoint(p.ToVector2()).ToPoint2d()),
                null, DynamicEntityCollection.EmptyCollection, null, -1, null, null, false);
        }

        /// <summary>
        /// Get entities that collide with a Marquee rect.
        /// </summary>
        /// <param name="rect">The marquee rect.</param>
        /// <param name="entities">The entities to check against the marquee rect.</param>
        /// <returns>Collection af entities.</returns>
        public IEnumerable<Entity> GetEntitiesInMarqueeRect(Rect rect, IEnumerable<Entity> entities)
        {
            var marqueePoly = GetMarqueePolyEntity(rect);
            // The marquee polygon is new on every call, so the Equals check only skips an entity
            // that compares equal to it.
            return from entity in entities
                   where !Equals(entity, marqueePoly)

                   let type = entity.GetType()
                   let isRelevant =
                       IsClosestEntitySelectable && Equals(type, SelectionAssistant.ClosestEntity.GetType()) &&
                       EntitySelectionStates.ContainsKey(entity.PersistentId) && !EntitySelectionStates[entity.PersistentId]

                   let collides = GeometryIntersection.Provider.GetCollisionType(marqueePoly, entity) != CollisionType.None

                   where isRelevant && collides
                   select entity;
        }

        /// <summary>
        /// Gets a value indicating whether the closest entity found by <see cref="PatternEditor.SelectionAssistant"/> is selectable according to <see cref="PatternEditor.SelectionFilterFunction"/>.
        /// </summary>
        public bool IsClosestEntitySelectable =>
            SelectionAssistant.ClosestEntity != null &&
            (SelectionFilterFunction?.Invoke(SelectionAssistant.ClosestEntity) ?? true);

        /// <summary>
        /// Select a given collection of <see cref="Entity"/> objects.
        /// </summary>
        /// <param name="entities">Collection of entities to select.</param>
        /// <param name="report">Describes the operation that is undone/redone.</param>
        public void SelectEntities(IEnumerable<Entity> entities, OperationReport report)
        {
            var wrappedEntities = entities as IList<Entity> ?? entities.ToList();
            // Only entities that already have a tracked selection state and are currently
            // unselected are candidates; ids unknown to EntitySelectionStates are skipped.
            var deselectedEntities = wrappedEntities
                .Where(e => EntitySelectionStates.ContainsKey(e.PersistentId) && !EntitySelectionStates[e.PersistentId])
                .ToList();

            // Ids that are already selected but not in the request are kept so the recorded action
            // restores them too. Passing entities that are all already selected leaves toSelect
            // empty and records nothing.
            var selectedIds = EntitySelectionStates.Where(p => p.Value).Select(p => p.Key).Except(wrappedEntities.Select(e => e.PersistentId)).ToList();
            var alreadySelectedEntities = EditingSource.EditablePattern.Entities.Where(e => selectedIds.Contains(e.PersistentId));

            var toSelect = deselectedEntities.Concat(alreadySelectedEntities).ToList();

            // With nothing to change, no undo entry is created.
            if (!toSelect.Any())
            {
                return;
            }

            // create undoable
            var undoData = new ChangeEntitySelectionUndoData(EntitySelectionStates, toSelect, false);

            // The undo and redo records are built from the same selection snapshot and the same
            // entities; they differ only in the selection state applied (false on undo, true on
            // redo).
            var redoData = new ChangeEntitySelectionUndoData(EntitySelectionStates, toSelect, true);

            UndoRedoManager.SingleAction(undoData, redoData, ChangeEntitySelectionStates, report.WithDetails(toSelect));

            EditingSource.ElementExplorer.ClearSelectedElements();
        }

        /// <summary>
        /// Selects all entities that are located inside the given rectangle between Bottom Left and Top Right of a selection marq.
        /// </summary>
        public void SelectEntities(
            Rect rect,
            OperationReport report,
            bool isTogglingSelection = false)
        {
            // Only a rect under 1 unit in both width and height is ignored; a drag of 0 by 50
            // still passes.
            if (rect.Width < 1 && rect.Height < 1)
            {
                return;
            }

            // A real marquee selection first clears any virtual selection so the two kinds do not
            // overlap.
            if (EntityVisuals.VirtuallySelectedInteractive.Any())
            {
                EntityVisuals.VirtuallySelectedInteractive.ForEach(e => EntityVisuals[e].IsVirtuallySelected = false);
                EditingSource.ElementExplorer.Synchronize();
            }

            var alreadySelectedEntities = GetSelectedEntities<Entity>().ToList();
            // When toggling with the selection already at MaximumSelectionCount, nothing more may
            // be added.
            if (alreadySelectedEntities.Count == MaximumSelectionCount && isTogglingSelection)
            {
                return;
            }

            var bounds = new RectangularBounds(new[]
            {
                Canvas.Viewer.GetCanvasPoint(rect.BottomLeft.ToVector2()).ToPoint2d(),
                Canvas.Viewer.GetCanvasPoint(rect.TopRight.ToVector2()).ToPoint2d()
            });

            // The spatial grid gives a coarse candidate list by bounds; GetEntitiesInMarqueeRect
            // then keeps only those whose geometry actually collides with the marquee polygon.
            var entitiesInBound = SelectionAssistant.SpatialGrid.GetElementsInBounds(bounds).ToList();
            if (!entitiesInBound.Any())
            {
                return;
            }

            var entitiesInMarqueeCanvasArea = GetEntitiesInMarqueeRect(rect, entitiesInBound);
            // Each hit is expanded to its whole group, so one group member touched by the marquee
            // brings in the rest. The same entity can come back several times, hence the Distinct
            // below.
            var allEntities = entitiesInMarqueeCanvasArea.SelectMany(e => SelectEntity.GetEntitiesFromSameGroup(this, e));

            var selectableEntities = allEntities.Where(e => SelectionFilterFunction?.Invoke(e) ?? true);

            var distinctVisuals = selectableEntities.Distinct().ToList();

            // Apply additional filter
            var filteredVisuals = SelectionFilterFunctionForMarquee != null
                ? SelectionFilterFunctionForMarquee.Invoke(distinctVisuals).ToList()
                : distinctVisuals;

            // If we are toggling the selection get new entities to select, otherwise get the new entities and the already selected entities.
            var entitiesToSelect = isTogglingSelection
                ? filteredVisuals.Take(MaximumSelectionCount).ToList()
                : filteredVisuals.Take(MaximumSelectionCount).Concat(alreadySelectedEntities).ToList();

            if (entitiesToSelect.Count == 0)
            {
                return;
            }

            // With no new hits and no toggle, the list holds only the existing selection, and the
            // report says deselect all.
            if (filteredVisuals.Count == 0 && !isTogglingSelection)
            {
                report = new DeselectAllElementsReport(entitiesToSelect);
            }
            else
            {
                // Remove elements that are still part of a group (we're toggling elements, so all non-group elements should be selected/deselected)
                foreach (var group in entitiesToSelect.GroupBy(e => e.PersistentId).Where(g => g.Count() > 1))
                {
                    entitiesToSelect.RemoveAll(e => e.PersistentId == group.Key);
                }
            }

            if (entitiesToSelect.Count == 0)
            {
                return;
            }

            var undoData = new ChangeEntitySelectionUndoData(EntitySelectionStates, entitiesToSelect, false);

            var redoData = new ChangeEntitySelectionUndoData(EntitySelectionStates, entitiesToSelect, true);

            UndoRedoManager.SingleAction(undoData, redoData, ChangeEntitySelectionStates, report.WithDetails(filteredVisuals));
        }
        public void SelectEntitiesVirtually(Rect rect)
        {
            // Same 1 unit threshold as SelectEntities(Rect, ...).
            if (rect.Width < 1 && rect.Height < 1)
            {
                return;
            }

            var bounds = new RectangularBounds(new[]
            {
                Canvas.Viewer.GetCanvasPoint(rect.BottomLeft.ToVector2()).ToPoint2d(),
                Canvas.Viewer.GetCanvasPoint(rect.TopRight.ToVector2()).ToPoint2d()
            });

            var entitiesInBound = SelectionAssistant.SpatialGrid.GetElementsInBounds(bounds).ToList();
            if (!entitiesInBound.Any())
            {
                return;
            }

            var entitiesInMarqueeCanvasArea = GetEntitiesInMarqueeRect(rect, entitiesInBound);
            var visuals = entitiesInMarqueeCanvasArea.SelectMany(e => SelectEntity.GetEntitiesFromSameGroup(this, e)).Distinct().ToList();
            if (visuals.Count == 0)
            {
                return;
            }

            foreach (var visual in visuals)
            {
                // Each virtual flag is flipped rather than set, so dragging over the same entities
                // twice clears them again.
                EntityVisuals[visual].IsVirtuallySelected = !EntityVisuals[visual].IsVirtuallySelected;
            }

            Canvas.Render();

            // The real selection states are cleared after virtual marking, so the two kinds of
            // selection are not held together.
            foreach (var selectedId in EntitySelectionStates.Where(p => p.Value).Select(p => p.Key).ToList())
            {
                EntitySelectionStates[selectedId] = false;
            }

            EditingSource.RaiseAllProperties();

            EditingSource.ElementExplorer.Synchronize();
        }

        /// <summary>
        /// Toggles the selection state of a given collection of <see cref="Entity"/> objects. If one or more are not selected, they all become selected, if they are all selected they all become deselected.
        /// </summary>
        /// <param name="entities">Collection of entities to select.</param>
        public void ToggleEntitySelectionState(IEnumerable<Entity> entities, OperationReport report)
        {
            var wrappedEntities = entities as IList<Entity> ?? entities.ToList();
            var undoData = new ChangeEntitySelectionUndoData(EntitySelectionStates, wrappedEntities, false);

            var redoData = new ChangeEntitySelectionUndoData(EntitySelectionStates, wrappedEntities, true);

            UndoRedoManager.SingleAction(undoData, redoData, ChangeEntitySelectionStates, report);
        }

        public void ToggleEntitySelectionStateVirtually(IList<Entity> entities)
        {
            EditingSource.ElementExplorer.ToggleSelection(entities);
        }

        /// <summary>
        /// Changes the selection states based on two collections of entities.
        /// </summary>
        private void SetEntitySelections(
            ReadOnlyCollection<Entity> deselectEntities,
            ReadOnlyCollection<Entity> selectEntities)
        {
            // Deselections are applied before selections, so an entity in both lists ends up
            // selected.
            foreach (var entity in deselectEntities)
            {
                if (EntitySelectionStates.ContainsKey(entity.PersistentId))
                {
                    EntitySelectionStates[entity.PersistentId] = false;
                }
            }

            foreach (var entity in selectEntities)
            {
                if (EntitySelectionStates.ContainsKey(entity.PersistentId))
                {
                    EntitySelectionStates[entity.PersistentId] = true;
                }
            }

            // Every visual is synced from the state map, not only the changed ones; visuals whose
            // ids are not in the map keep their current state.
            foreach (var visual in EntityVisuals)
            {
                var visualEntity = visual.Key;
                if (EntitySelectionStates.TryGetValue(visualEntity.PersistentId, out var isSelected))
                {
                    visual.Value.SetSelectionState(isSelected);
                }
            }

            Canvas.Render();

            SelectedEntitiesChanged?.Invoke(this, EventArgs.Empty);

            SelectionCenterPoint.Update();
            if (IsRefreshingPanelContentOnSelectionChange)
            {
                RefreshPanelContent();
            }
        }

        /// <summary>
        /// Replace the selection state of all entities.
        /// </summary>
        /// <param name="entities">Collection of entities to select.</param>
        /// <param name="report">Describes the operation that is undone/redone.</param>
        public void ReplaceEntitySelectionState(IEnumerable<Entity> entities, OperationReport report)
        {
            // The current selection is captured before the action runs, so undo restores exactly
            // this set.
            var startSelection = GetSelectedEntities<Entity>().ToReadOnly();

            var actionSelection = entities.ToReadOnly();

            UndoRedoManager.SingleAction(startSelection, actionSelection, SetEntitySelections, report);
        }

        /// <summary>
        /// Selects all entities in the editable pattern.
        /// </summary>
        public void SelectAllEntities()
        {
            var selectedCount = EntitySelectionStates.Count(p => p.Value);

            // Nothing is done when every tracked entity is selected or the cap has been reached.
            if (selectedCount == EntitySelectionStates.Count || selectedCount >= MaximumSelectionCount)
            {
                return;
            }

            // The filter is applied before Take, so the remaining room is filled with selectable
            // entities only.
            var toSelect = SelectionFilterFunction != null
                ? GetUnselectedEntities<Entity>().Where(SelectionFilterFunction).Take(MaximumSelectionCount - selectedCount).ToReadOnly()
                : GetUnselectedEntities<Entity>().Take(MaximumSelectionCount - selectedCount).ToReadOnly();

            if (toSelect.Count == 0)
            {
                return;
            }

            var undoData = new ChangeEntitySelectionUndoData(EntitySelectionStates, toSelect, false);
            var redoData = new ChangeEntitySelectionUndoData(EntitySelectionStates, toSelect, true);

            UndoRedoManager.SingleAction(undoData, redoData, ChangeEntitySelectionStates, new SelectAllEntitiesReport(toSelect));
            EditingSource.ElementExplorer.ClearSelectedElements();
        }

        /// <summary>
        /// Selects all entities of the same element type as the selected entities.
        /// </summary>
        private void SelectAllEntitiesByElementType()
        {
            var types = GetSelectedEntities<Entity>().Select(e => e.GetType()).Distinct().ToList();
            var entities = EditingSource.EditablePattern.Entities.Where(e => types.Contains(e.GetType())).Select(e => e).ToList();

            var report = new SelectEntitiesReport(
                Properties.Resources.SelectElementByElementTypeUndoTitle,
                Properties.Resources.SelectElementsByElementTypeUndoTitle,
                Properties.Resources.SelectElementsByElementTypeUndoDescription,
                entities);

            SelectEntities(entities, report);
        }

        /// <summary>
        /// Selects all entities of the same plotting tool as the selected entities.
        /// </summary>
        private void SelectAllEntitiesByPlottingTool()
        {
            var layers = GetSelectedEntities<Entity>().Select(e => e.Layer).Distinct().ToList();
            // Candidates come from EntityVisuals, so entities without a visual are never picked
            // here, unlike the element type variant, which reads the pattern's entities.
            var entities = EntityVisuals.Where(p => layers.Contains(p.Key.Layer)).Select(k => k.Key).ToList();

            var report = new SelectEntitiesReport(
                Properties.Resources.SelectElementByPlottingToolUndoTitle,
                Properties.Resources.SelectElementsByPlottingToolUndoTitle,
                Properties.Resources.SelectElementsByPlottingToolUndoDescription,
                entities);

            SelectEntities(entities, report);
        }

        /// <summary>
        /// Selects all entities of same type as the selected entities.
        /// </summary>
        public void SelectAllEntitiesBy(SelectBy selectBy)
        {
            // Both variants work from the current selection, so with nothing selected there is
            // nothing to match.
            if (!GetSelectedEntities<Entity>().Any())
            {
                return;
            }

            switch (selectBy)
            {
                case SelectBy.ElementType:
                    SelectAllEntitiesByElementType();
                    break;

                case SelectBy.PlottingTool:
                    SelectAllEntitiesByPlottingTool();
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(selectBy), selectBy, null);
            }
        }

        /// <summary>
        /// Deselects all entities in the editable pattern.
        /// </summary>
        public void DeselectAllEntities()
        {
            var entities = GetSelectedEntities<Entity>().ToList();
            if (!entities.Any())
            {
                // When nothing is really selected, virtually selected entities are cleared through
                // the element explorer instead, without an undo entry.
                entities = EntityVisuals.GetRealOrVirtualSelectedInteractive();
                if (entities.Any())
                {
                    EditingSource.ElementExplorer.ToggleSelection(entities);
                }
            }
            else
            {
                // Every entity passed in is selected, so the toggle deselects them all.
                ToggleEntitySelectionState(entities, new DeselectAllElementsReport(entities));
            }
        }
    }
}
