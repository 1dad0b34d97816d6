/*
 * Handles selection, per-part visibility, a pseudo-clipboard shown as dimmed entities, editor
 * state changes, and undoable adding, removing and replacing of entities or the whole pattern.
 * Each public edit method may first give fresh ids to new entities whose PersistentId is already
 * in use, then moves the editor into CommittingChanges and hands a pair of private actions to
 * UndoRedoManager. Those actions change EditablePattern.Entities, recompute EntityGroupResult and
 * update EntitySelectionStates, then reset SelectionAssistant and ask Canvas to add or remove
 * visuals, or rebuild them all. Visual requests share _visualBuildingCts, and if it is cancelled
 * they fall back to a full rebuild.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Data;
using Quaneren.Presentation.Pattern.Parameters;

namespace Quaneren.Presentation.Pattern
{
    public partial class PatternEditor : Control, IEditor, IPatternEditor, IResourceLifetimeManager, IGeometryCacheSource, IPanelContentHost
    {
        /// <summary>
        /// Deselects all <see cref="Quaneren.Core.Entities.Entity"/> objects.
        /// </summary>
        public void DeselectAllEntitiesExcept(Entity entity, Action<Entity> predicate = null)
        {
            // Except compares by equality and also drops repeated entries, so the list holds each
            // other selected entity once.
            var selectedEntities = GetSelectedEntities<Entity>().Except(new[]{ entity }).ToList();

            if(selectedEntities.Count == 0)
            {
                // When nothing besides the given entity is selected, the real or virtual selected
                // interactive entities are toggled through the element explorer instead, and no
                // report is produced.
                selectedEntities = EntityVisuals.GetRealOrVirtualSelectedInteractive();
                if(selectedEntities.Any())
                {
                    EditingSource.ElementExplorer.ToggleSelection(selectedEntities);
                }
                return;
            }

            // Despite its name, predicate is run as an action on each entity about to be
            // deselected, before the toggle happens.
            if (predicate != null)
            {
                foreach (var est in selectedEntities)
                {
                    predicate(est);
                }
            }

            // These entities are all selected, so toggling them deselects them; the report keeps
            // the same list.
            ToggleEntitySelectionState(selectedEntities, new DeselectAllElementsReport(selectedEntities));
        }

        /// <summary>
        /// Inverts the current selected state of all <see cref="Quaneren.Core.Entities.Entity"/>.
        /// </summary>
        public void InvertEntitySelection()
        {
            // An empty pattern returns before any report is built, so nothing reaches the undo
            // history.
            if (EditingSource.EditablePattern.Entities.Count == 0)
            {
                return;
            }

            // Toggling every entity flips each one's state. For example, with A selected and B
            // not, A ends up deselected and B selected.
            ToggleEntitySelectionState(EditingSource.EditablePattern.Entities,
                new InvertEntitySelectionReport(EditingSource.EditablePattern.Entities));
        }

        /// <summary>
        /// Raised when the selected <see cref="Quaneren.Core.Entities.Entity"/> objects changed.
        /// </summary>
        public event EventHandler SelectedEntitiesChanged;

        /// <summary>
        /// Only raises the event; handlers do the selecting, and index is passed on without a range
        /// check.
        /// </summary>
        public void SelectGeometryPoint(Entity entity, int index)
        {
            GeometryPointSelectionRequested?.Invoke(this, new GeometryPointSelectionRequestedEventArgs(entity, index));
        }

        public event EventHandler<GeometryPointSelectionRequestedEventArgs> GeometryPointSelectionRequested;

        public void SelectNotchPoint(Entity entity, Notch notch)
        {
            NotchPointSelectionRequested?.Invoke(this, new NotchPointSelectionRequestedEventArgs(entity, notch));
        }

        public event EventHandler<NotchPointSelectionRequestedEventArgs> NotchPointSelectionRequested;

        public void SelectAllNotches()
        {
            // Does nothing unless exactly one entity is selected; zero or several selected
            // entities leave the request unraised.
            if(GetSelectedEntities<Entity>().Count() != 1)
                return;

            // Unlike SelectNotchPoint, the event args carry only the entity and no notch.
            NotchPointSelectionRequested?.Invoke(this,
                new NotchPointSelectionRequestedEventArgs(GetSelectedEntities<Entity>().First()));
        }

        public bool IsOutsideView(Point point)
        {
            // Bounds are inclusive. With a canvas 800 wide, X = 800 counts as inside and X = 800.5
            // as outside.
            return point.X < 0 || point.X > Canvas.ActualWidth || point.Y < 0 || point.Y > Canvas.ActualHeight;
        }

        public void ChangeVisibilityOfEntityParts(IEnumerable<Entity> entities, EntityParts parts, bool isVisible)
        {
            // Each flag below is checked on its own, so a combined value changes several kinds of
            // visual at once.
            if (parts == EntityParts.None)
            {
                return;
            }

            foreach (Entity entity in entities)
            {
                // Entities with no entry in a visuals dictionary are skipped for that part; only
                // IsVisible changes, and nothing is re-rendered here.
                if (parts.HasFlag(EntityParts.Path) &&
                    PathVisuals.TryGetValue(entity, out var pathVisuals))
                {
                    pathVisuals.ForEach(p =>
                    p.Value.RenderDescriptions.ForEach(d =>
                    {
                        d.IsVisible = isVisible;
                    }));
                }

                if (parts.HasFlag(EntityParts.Perimeter) &&
                    PerimeterVisuals.TryGetValue(entity, out var perimeterVisuals))
                {
                    perimeterVisuals.ForEach(p =>
                        p.Value.RenderDescriptions.ForEach(d =>
                        {
                            d.IsVisible = isVisible;
                        }));
                }

                if (parts.HasFlag(EntityParts.DynamicEntity) &&
                    EntityVisuals.TryGetValue(entity, out var entityVisual))
                {
                    // DynamicEntities holds lists per key, which are flattened so every render
                    // description in them is switched along with the notch points.
                    entityVisual.DynamicEntities.Values.SelectMany(l => l).ForEach(d => d.IsVisible = isVisible);
                    entityVisual.NotchPoints.ForEach(p => p.IsVisible = isVisible);
                }
            }
        }

        public IEnumerable<Entity> PseudoClipboardEntities => _pseudoClipboardEntities;
        /// <summary>
        /// Only entities that still have an entry in EntityVisuals are dimmed or restored; others
        /// in the clipboard list are skipped.
        /// </summary>
        private void ChangeEntityOpacityInPseudoClipboard(float opacity, bool renderChanges)
        {
            _pseudoClipboardEntities
                .Where(e => EntityVisuals.ContainsKey(e)).ForEach(e => EntityVisuals[e].RenderDescriptions
                .ForEach(d => d.Element.Opacity = opacity));
            if(renderChanges)
                Canvas.Render();
        }

        public void AddEntitiesToPseudoClipboard(IEnumerable<Entity> entities, bool renderChanges = true)
        {
             // Earlier contents are restored to full opacity first, without a render, so only one
             // entity set is ever dimmed.
             ClearEntitiesFromPseudoClipboard();
             // Records which pattern the entities came from; Clear resets this to Guid.Empty.
             PseudoClipboardPatternId = EditingSource.EditablePattern.PersistentId;
             _pseudoClipboardEntities.AddRange(entities);
             // Dims the new entries to 0.35 opacity and renders only when renderChanges is true.
             ChangeEntityOpacityInPseudoClipboard(0.35f, renderChanges);
         }

        public void ClearEntitiesFromPseudoClipboard(bool renderChanges = false)
        {
            // An empty clipboard leaves PseudoClipboardPatternId untouched.
            if(_pseudoClipboardEntities.Any() == false)
                return;

            // Opacity must be restored before Clear, because the restore walks the same list that
            // Clear empties.
            ChangeEntityOpacityInPseudoClipboard(opacity: 1, renderChanges);
            _pseudoClipboardEntities.Clear();
            PseudoClipboardPatternId = Guid.Empty;
        }

        public bool IsIdle => CurrentState is Core.Editors.States.None;

        /// <summary>
        /// Always the opposite of IsIdle: any state other than None counts as busy.
        /// </summary>
        public bool IsBusy => !(CurrentState is Core.Editors.States.None);

        public bool IsCommittingChanges => CurrentState is Core.Editors.States.CommittingChanges;

        public void Idle()
        {
            CurrentState = new Core.Editors.States.None();
        }

        public void BeginCommittingChanges()
        {
            // A repeated call keeps the existing CommittingChanges instance, including any
            // BitmapDescription it holds.
            if(IsCommittingChanges)
                return;

            CurrentState = new Core.Editors.States.CommittingChanges();
        }

        public bool EndCommittingChanges()
        {
            // Returns false and keeps the current state when the editor is not committing changes.
            if(!(CurrentState is Core.Editors.States.CommittingChanges committingChanges))
                return false;

            if(committingChanges.BitmapDescription != null)
            {
                // Render descriptions held by the committing state are disposed before it is
                // replaced by None.
                committingChanges.BitmapDescription.RenderDescriptions.ForEach(d => d.DisposeUnsafe());
            }
            Idle();
            return true;
        }

        private bool ReplaceDuplicateIds(IEnumerable<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities, out System.Collections.ObjectModel.ReadOnlyCollection<Entity> fixedEntities)
        {
            // Ids that already have an entity visual count as taken. Old entity ids are ones about
            // to be replaced, so each one may be reused by at most one new entity.
            List<Guid> visibleEntities = EntityVisuals.Keys.Select(e =>  e.PersistentId).ToList();
            List<Guid> oldEntitiesIds = oldEntities.Select(e =>  e.PersistentId).ToList();

            List<Entity> allowedEntities = new List<Entity>();
            List<Entity> disallowedEntities = new List<Entity>();

            foreach (Entity newEntity in newEntities)
            {
                // Example: visible {A,B}, old [A], new [A,A,C,C]. The first A uses up old A and is
                // allowed. The second A has no old id left and is disallowed. The first C is
                // unseen, so it is allowed and recorded. The second C is then taken and
                // disallowed.
                if(visibleEntities.Contains(newEntity.PersistentId))
                {
                    int I = oldEntitiesIds.IndexOf(newEntity.PersistentId);
                    if(I >= 0)
                    {
                        oldEntitiesIds.RemoveAt(I);
                        allowedEntities.Add(newEntity);
                    }
                    else
                    {
                        disallowedEntities.Add(newEntity);
                    }
                }
                else
                {
                    allowedEntities.Add(newEntity);
                    // Recording the id catches a second new entity with the same id within this
                    // batch.
                    visibleEntities.Add(newEntity.PersistentId);
                }
            }

            if (disallowedEntities.Any())
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                
                // Disallowed entities get a new Guid and are placed after the allowed ones. The
                // example gives [A, C, A', C'], so the result order can differ from the input.
                fixedEntities = allowedEntities.Concat(disallowedEntities.Select(e => e.With(persistentId: Guid.NewGuid()))).ToList().AsReadOnly();
                return true;
            }

            // A false return with a null result tells callers to keep their original collection.
            fixedEntities = null;
            return false;
        }

        private RectangularBounds GetCurrentZoomBounds()
        {
            // Covers the whole canvas in pixels; the viewer maps it to pattern coordinates so it
            // can be compared with entity bounds.
            var canvasBoundary = new SharpDX.RectangleF(0, 0, (float)Canvas.ActualWidth, (float)Canvas.ActualHeight);
            var (normalizedStart, normalizedEnd) = Canvas.Viewer.GetCanvasBounds(canvasBoundary);
            return new RectangularBounds(((SharpDX.Vector2)normalizedStart).ToPoint2d(), ((SharpDX.Vector2)normalizedEnd).ToPoint2d());
        }

        private void CreateVisuals(IReadOnlyCollection<Entity> entities)
        {
            // Without a render target, a grouping result or visual building turned on, no visuals
            // are requested.
            if(Canvas?.RenderTarget == null || EntityGroupResult == null || !IsBuildingVisuals)
                return;

            if(_visualBuildingCts.IsCancellationRequested)
            {
                // A cancelled build token means an earlier build was stopped, so everything is
                // rebuilt instead of adding to partial visuals.
                RebuildVisuals(false);
                return;
            }

            try
            {
                var addVisualsParameter = new AddVisualsParameter(GetVisualDataSource(_visualBuildingCts.Token), entities, EntityVisuals, PathVisuals, PerimeterVisuals);
                // Path and perimeter dictionaries are cleared after the parameter is built with
                // references to them, so the requested change fills them again.
                PathVisuals.Clear();
                PerimeterVisuals.Clear();
                Canvas.RequestChanges(addVisualsParameter);
            }
            catch
            {
            }
        }

        private void RemoveVisuals(IReadOnlyCollection<Entity> entities)
        {
            if(Canvas?.RenderTarget == null || EntityGroupResult == null || !IsBuildingVisuals)
                return;

            if(_visualBuildingCts.IsCancellationRequested)
            {
                RebuildVisuals(false);
                return;
            }

            try
            {
                var removeVisualsParameter = new RemoveVisualsParameter(GetVisualDataSource(_visualBuildingCts.Token), entities, EntityVisuals, PathVisuals, PerimeterVisuals);
                // Entity visuals for the removed entities are dropped at once, before the canvas
                // processes the request.
                EntityVisuals.RemoveRange(entities);
                PathVisuals.Clear();
                PerimeterVisuals.Clear();
                Canvas.RequestChanges(removeVisualsParameter);
            }
            catch
            {
            }
        }

        private void AddEntitiesAction(AddRemoveEntitiesUndoData data)
        {
            // The count is taken before adding, so it shows whether the pattern was empty.
            int entitiesCount = EditingSource.EditablePattern.Entities.Count;
            EditingSource.EditablePattern.Entities.AddRange(data.Entities);
            // Grouping is recomputed after every change to the entity list, before visuals are
            // requested.
            EntityGroupResult = EditingSource.EditablePattern.GetGroupedEntities();
            foreach (Entity entity in data.Entities)
            {
                EntitySelectionStates[entity.PersistentId] = data.SelectionState;
            }

            // While undoing, only the model and selection states change here; SelectionAssistant
            // and visuals are left alone.
            if(CurrentState is UndoingChanges)
                return;

            SelectionAssistant.Reset();

            CreateVisuals(data.Entities);
            // Auto-zoom is only considered when the entities go into a pattern that was empty.
            if(entitiesCount != 0)
                return;

            var entityCollectionBounds = new RectangularBounds(data.Entities);
            if(GetCurrentZoomBounds().Contains(entityCollectionBounds))
                return;

            // Queued on the dispatcher so ZoomAll runs after the current work. It is skipped when
            // the current view already contains the new entities' bounds.
            Canvas.QueueDispatch(() => Canvas?.ZoomAll());
        }

        private void RemoveEntitiesAction(AddRemoveEntitiesUndoData data)
        {
            EditingSource.EditablePattern.Entities.RemoveRange(data.Entities);
            EntityGroupResult = EditingSource.EditablePattern.GetGroupedEntities();
            foreach (Entity entity in data.Entities)
            {
                // Removed entities lose their selection entries, so later lookups by their ids
                // find nothing.
                EntitySelectionStates.Remove(entity.PersistentId);
            }

            if(CurrentState is UndoingChanges)
                return;

            SelectionAssistant.Reset();

            RemoveVisuals(data.Entities);
        }

        /// <summary>
        /// Adds a collection of <see cref="Entity"/> objects to the
        /// <see cref="Quaneren.Core.Pattern"/> being edited.
        /// </summary>
        public void AddEntities(System.Collections.ObjectModel.ReadOnlyCollection<Entity> entities, OperationReport report, bool checkDuplicateIds = true, bool selectionState = true)
        {
            // An empty collection or no pattern returns before the state changes or anything
            // reaches the undo history.
            if(!entities.Any() || EditingSource.EditablePattern == null)
                return;
            
            // With no old entities, any new entity whose id already has a visual is given a fresh
            // id, and the report carries the changed collection.
            if(checkDuplicateIds && ReplaceDuplicateIds(Enumerable.Empty<Entity>() ,entities, out System.Collections.ObjectModel.ReadOnlyCollection<Entity> fixedEntities))                
            {
                entities = fixedEntities;
                report = report.WithDetails(fixedEntities);
            }

            // The editor stays in CommittingChanges until EndCommittingChanges is called.
            BeginCommittingChanges();
            // The first delegate undoes and the second performs the change; RemoveEntities passes
            // the same two in the opposite order.
            UndoRedoManager.DualAction(new AddRemoveEntitiesUndoData(entities, selectionState),
                RemoveEntitiesAction, AddEntitiesAction, report);
        }

        /// <summary>
        /// Adds an <see cref="Entity"/> to the
        /// <see cref="Quaneren.Core.Pattern"/> being edited.
        /// </summary>
        public void AddEntity(Entity entity, OperationReport report, bool checkDuplicateIds = true, bool selectionState = true)
        {
            AddEntities(new[] {entity}.ToReadOnly(), report, checkDuplicateIds, selectionState);
        }

        private void ReplaceEntities(ReplaceEntitiesUndoData oldData, ReplaceEntitiesUndoData newData)
        {
            // Old entities are removed before new ones are added, and old selection entries are
            // dropped before new ones are written. This way an entity kept under the same id ends
            // with its new state.
            EditingSource.EditablePattern.Entities.RemoveRange(oldData.Entities);
            EditingSource.EditablePattern.Entities.AddRange(newData.Entities);
            EntityGroupResult = EditingSource.EditablePattern.GetGroupedEntities();
            foreach (Entity oldEntity in oldData.Entities)
            {
                EntitySelectionStates.Remove(oldEntity.PersistentId);
            }
            foreach (Entity newEntity in newData.Entities)
            {
                // Per-id states stored in the undo data take precedence; other entities get the
                // single default selectionState.
                if(newData.SelectionStates.TryGetValue(newEntity.PersistentId, out var wasSelected))
                {
                    EntitySelectionStates[newEntity.PersistentId] = wasSelected;
                }
                else
                {
                    EntitySelectionStates[newEntity.PersistentId] = newData.SelectionState;
                }
            }

            SelectionAssistant.Reset();

            // Unlike add and remove, this path has no UndoingChanges check and rebuilds all
            // visuals instead of updating them one by one.
            RemoveRelicEntities(newData.Entities);

            if(IsBuildingVisuals)
                RebuildVisuals(false);
        }

        /// <summary>
        /// Replaces a collection of <see cref="Entity"/> data with another collection of <see cref="Entity"/>
        /// in the <see cref="Quaneren.Core.Pattern"/> being edited.
        /// </summary>
        public void ReplaceEntities(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities, OperationReport report, bool checkDuplicateIds = true, bool selectionState = true)
        {
            // Only returns when both sides are empty, so pure removals or pure additions are
            // allowed through.
            if((oldEntities.Count == 0 && newEntities.Count == 0) || EditingSource.EditablePattern == null)
                return;
            
            if(checkDuplicateIds && ReplaceDuplicateIds(oldEntities, newEntities, out System.Collections.ObjectModel.ReadOnlyCollection<Entity> fixedEntities))                
            {
                newEntities = fixedEntities;
                report = report.WithDetails(fixedEntities);
            }

            // Captures the current selection of the old entities so that undoing restores them
            // exactly as they were.
            var oldData = new ReplaceEntitiesUndoData(oldEntities, GetEntitySelectionStates(oldEntities));
            var newData = new ReplaceEntitiesUndoData(newEntities, selectionState);
            BeginCommittingChanges();
            UndoRedoManager.SingleAction(oldData, newData, ReplaceEntities, report);
        }

        /// <summary>
        /// Replaces an <see cref="Entity"/> with another <see cref="Entity"/>
        /// in the <see cref="Quaneren.Core.Pattern"/> being edited.
        /// </summary>
        public void ReplaceEntity(Entity oldEntity, Entity newEntity, OperationReport report, bool selectionState = true)
        {
            var oldData = new [] {oldEntity}.ToReadOnly();
            var newData = new [] {newEntity}.ToReadOnly();

            // Duplicate checking is turned off here, so newEntity may keep the old entity's id.
            ReplaceEntities(oldData, newData, report, checkDuplicateIds: false, selectionState);
        }

        private void ReplacePattern(Quaneren.Core.Pattern oldPattern, Quaneren.Core.Pattern newPattern)
        {
            EditingSource.EditablePattern = newPattern;
            // The new pattern is changed in place so cycle endpoints coincide, before grouping is
            // computed.
            EditingSource.EditablePattern.MakeCycleEndpointsCoincident();
            EntityGroupResult = EditingSource.EditablePattern.GetGroupedEntities();
            // Every entity in the new pattern starts deselected.
            EntitySelectionStates = EditingSource.EditablePattern.Entities.ToDictionary(e => e.PersistentId, e => false);

            SelectionAssistant.Reset();

            if(IsBuildingVisuals)
                RebuildVisuals(false);
        }

        /// <summary>
        /// Replaces an instance of the <see cref="Quaneren.Core.Pattern"/> available in the
        /// <see cref="IPatternEditingSource"/> with the <paramref name="newPattern"/>.
        /// </summary>
        public void ReplacePattern(Quaneren.Core.Pattern oldPattern, Quaneren.Core.Pattern newPattern, OperationReport report)
        {
            BeginCommittingChanges();
            UndoRedoManager.SingleAction(oldPattern, newPattern, ReplacePattern, report);
        }

        /// <summary>
        /// Removes the given collection of <see cref="Quaneren.Core.Entities.Entity"/> from the
        /// <see cref="Quaneren.Core.Pattern"/> being edited.
        /// </summary>
        public void RemoveEntities(IEnumerable<Entity> entities, OperationReport report)
        {
            if (EditingSource.EditablePattern == null)
            {
                return;
            }

            // Materialised once so the caller's sequence is not enumerated again by the emptiness
            // check and the undo data.
            var entityData = entities.ToReadOnly();

            if (!entityData.Any())
            {
                return;
            }

            // A true selection state means entities brought back by undo come back selected.
            var undoRedoData = new AddRemoveEntitiesUndoData(entityData, true);

            BeginCommittingChanges();
            UndoRedoManager.DualAction(undoRedoData, AddEntitiesAction, RemoveEntitiesAction, report);
        }

        /// <summary>
        /// Removes selected <see cref="Quaneren.Core.Entities.Entity"/> from the
        /// <see cref="Quaneren.Core.Pattern"/> being edited.
        /// </summary>
        public void RemoveSelectedEntities(OperationReport report)
        {
            // Works on the real or virtual selected interactive entities, the same set
            // DeselectAllEntitiesExcept falls back to.
            List<Entity> selectedEntities = EntityVisuals.GetRealOrVirtualSelectedInteractive();
            if (selectedEntities.Count == 0 || EditingSource.EditablePattern == null)
            {
                return;
            }

            BeginCommittingChanges();
            UndoRedoManager.DualAction(new AddRemoveEntitiesUndoData(selectedEntities.ToReadOnly(), true),
                AddEntitiesAction, RemoveEntitiesAction, report);
        }
    }
}
