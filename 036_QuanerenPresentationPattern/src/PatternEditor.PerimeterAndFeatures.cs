/*
 * Applies perimeter type and perimeter option changes through the undo/redo manager, drives zoom,
 * feature and preview commands, keeps modifier-key and hit-detection state in step with keyboard
 * focus and clicks, and manages half-transparent "relic" copies of entities drawn on the canvas.
 * Each perimeter change first calls BeginCommittingChanges and records undo/redo data; the private
 * action it hands to UndoRedoManager then updates EditingSource.EditablePattern, recomputes
 * EntityGroupResult, and either calls EndCommittingChanges or rebuilds the visuals. Relic visuals
 * are built inside a canvas change request, and the _relicEntities list is updated on the
 * dispatcher thread. Every change to that list raises RelicEntitiesChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xaml;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Slicer;
using Quaneren.Core.Tools;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Core.Tools;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Data;
using Quaneren.Presentation.Pattern.Features;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Reports;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using Canvas = Quaneren.Presentation.Core.Rendering.Canvas;
using OperationReport = Quaneren.Presentation.Core.UndoRedo.OperationReport;
using Size = System.Windows.Size;

namespace Quaneren.Presentation.Pattern
{
    public partial class PatternEditor : Control, IEditor, IPatternEditor, IResourceLifetimeManager, IGeometryCacheSource, IPanelContentHost
    {
        /// <summary>
        /// Records an undoable perimeter type switch. Switching to Box changes only the type. Any
        /// other type may also swap perimeter entities for their clockwise-ordered counterparts,
        /// and the undo data reverses that swap.
        /// </summary>
        public void ChangePerimeterType(PerimeterType perimeterType)
        {
            // Nothing is recorded when there is no pattern or the type is already the requested
            // one.
            if (EditingSource.EditablePattern == null || perimeterType == EditingSource.EditablePattern.PerimeterType)
                return;

            // The pattern takes the new type before grouping, so the perimeter groupings below are
            // computed under the requested type.
            EditingSource.EditablePattern = EditingSource.EditablePattern.With(perimeterType: perimeterType);

            Data.ChangePerimeterTypeUndoData undoData, redoData;

            // Box needs no entity changes, so both sides carry empty lists and differ only in the
            // type they restore.
            if (perimeterType == PerimeterType.Box)
            {
                undoData = new Data.ChangePerimeterTypeUndoData(new List<Entity>().AsReadOnly(), new List<Entity>().AsReadOnly(), PerimeterType.Derived);
                redoData = new Data.ChangePerimeterTypeUndoData(new List<Entity>().AsReadOnly(), new List<Entity>().AsReadOnly(), PerimeterType.Box);
            }
            else
            {
                // The same perimeter is grouped twice: once in its stored order and once
                // constrained to clockwise direction, whose entities may be different (reversed)
                // instances.
                var primitives = EditingSource.EditablePattern.GetGroupedEntities(DirectionConstraint.None, CycleGroups.Perimeter).Perimeter;
                var endOnEndPrimitives = EditingSource.EditablePattern.GetGroupedEntities(DirectionConstraint.Clockwise, CycleGroups.Perimeter).Perimeter;

                var oldEntities = new List<Entity>().AsReadOnly();
                var newEntities = new List<Entity>().AsReadOnly();

                if (primitives.Any())
                {
                    // Finds where the first unconstrained entity sits in the clockwise list so
                    // both lists can be aligned to the same starting entity.
                    var index = endOnEndPrimitives.IndexOf(primitives[0]);

                    // An index of 0 needs no rotation, and -1 (not found) is left unrotated.
                    if (index > 0)
                    {
                        // Rotates the clockwise list to start at that entity, e.g. [C,D,A,B] with
                        // A at index 2 becomes Skip(2)=[A,B] plus Take(2)=[C,D], giving [A,B,C,D].
                        endOnEndPrimitives = endOnEndPrimitives.Skip(index).Concat(endOnEndPrimitives.Take(index)).ToList().AsReadOnly();
                    }

                    // Pairs entities position by position; Zip stops at the shorter list. Pairs
                    // where the first references the second are dropped, leaving only entities
                    // that the clockwise ordering replaced.
                    var movedEntities = primitives.Zip(endOnEndPrimitives, (e1, e2) => new
                    {
                        OldEntity = (Entity)e1,
                        NewEntity = (Entity)e2,
                        IsIdentical = e1.References(e2)
                    }).Where(a => !a.IsIdentical).ToList();

                    // With no differing pairs, both lists stay empty and only the type changes.
                    if (movedEntities.Count > 0)
                    {
                        oldEntities = movedEntities.Select(a => a.OldEntity).ToList().AsReadOnly();
                        newEntities = movedEntities.Select(a => a.NewEntity).ToList().AsReadOnly();
                    }
                }

                // Undo and redo mirror each other: redo removes the old entities and adds the
                // clockwise ones under Derived, and undo swaps them back under Box.
                undoData = new Data.ChangePerimeterTypeUndoData(newEntities, oldEntities, PerimeterType.Box);
                redoData = new Data.ChangePerimeterTypeUndoData(oldEntities, newEntities, PerimeterType.Derived);
            }

            var report = new ChangePerimeterTypeReport(perimeterType);

            // Opens the commit phase that the private ChangePerimeterType action closes, either
            // directly or by rebuilding visuals.
            BeginCommittingChanges();

            UndoRedoManager.SingleAction(undoData, redoData, ChangePerimeterType, report);
        }

        /// <summary>
        /// Applies one side of the recorded perimeter type change to the pattern and refreshes the
        /// derived editor state.
        /// </summary>
        private void ChangePerimeterType(Data.ChangePerimeterTypeUndoData data)
        {
            EditingSource.EditablePattern = EditingSource.EditablePattern.With(perimeterType: data.NewPerimeterType);

            // Removal runs before addition, so entity instances shared by both lists end up
            // present.
            EditingSource.EditablePattern.Entities.RemoveRange(data.OldEntities);
            EditingSource.EditablePattern.Entities.AddRange(data.NewEntities);

            // Regrouping is required because perimeter, interior and continuous cycle groups
            // depend on the type and on the swapped entities.
            EntityGroupResult =
                EditingSource.EditablePattern.GetGroupedEntities(DirectionConstraint.None, CycleGroups.Perimeter | CycleGroups.Interior | CycleGroups.Continuous);

            // Selection state refers to the previous grouping, so it is reset.
            SelectionAssistant.Reset();

            // When visuals are not being built, the commit phase is ended here. Otherwise
            // RebuildVisuals runs.
            if (!IsBuildingVisuals)
            {
                EndCommittingChanges();
                return;
            }

            RebuildVisuals(false);
        }

        /// <summary>
        /// Undo/redo action for perimeter options, called with the old and new options; it applies
        /// the new options and regroups entities.
        /// </summary>
        private void ChangePerimeterOptionsActions(PerimeterOptions oldPerimeterOptions, PerimeterOptions newPerimeterOptions)
        {
            EditingSource.EditablePattern = EditingSource.EditablePattern.With(perimeterOptions: newPerimeterOptions);

            EntityGroupResult =
                EditingSource.EditablePattern.GetGroupedEntities(DirectionConstraint.None, CycleGroups.Perimeter | CycleGroups.Interior | CycleGroups.Continuous);

            if (EditingSource.EditablePattern.PerimeterType == PerimeterType.Box)
            {
                // If the perimeter type is end on end, we do not need to rebuild the entire pattern, just the perimeter.
                // This has the benefit of faster time when updating entities
                EndCommittingChanges();
                return;
            }

            if (IsBuildingVisuals)
            {
                // continuous perimeter, the entire pattern needs to be rebuilt
                RebuildVisuals(false);
                return;
            }

            EndCommittingChanges();
        }

        /// <summary>
        /// Records an undoable perimeter options change, using the caller's report to describe it.
        /// </summary>
        public void ChangePerimeterOptions(PerimeterOptions oldOptions, PerimeterOptions newOptions, OperationReport report)
        {
            if (EditingSource.EditablePattern == null)
                return;

            BeginCommittingChanges();

            UndoRedoManager.SingleAction(oldOptions, newOptions, ChangePerimeterOptionsActions, report);
        }

        public void ZoomAll()
        {
            Canvas?.ZoomAll();
        }

        public bool CanZoomAll() => true;

        public void ZoomSelected()
        {
            if (!CanZoomSelected())
                return;

            // The bounds enclose every selected entity, and the guard above ensures there is at
            // least one.
            Canvas?.ZoomTo(new RectangularBounds(this.GetSelectedEntities<Entity>()).ToRectangleF());
        }

        public bool CanZoomSelected() => this.GetSelectedEntities<Entity>().Any();

        private void ActivateFeature(Type type)
        {
            if (!CanActivateFeature(type))
                return;

            Features[type].Execute();
        }

        /// <summary>
        /// A type counts as executable only if a feature is registered under it and that feature's
        /// CanExecute allows it.
        /// </summary>
        private bool CanActivateFeature(Type type) => Features.ContainsKey(type) && Features[type].CanExecute();

        /// <summary>
        /// Created once on first access and cached in the field, with CanActivateFeature as its
        /// can-execute check.
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand<Type> ActivateFeatureCommand => _activateFeatureCommand ?? (_activateFeatureCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<Type>(ActivateFeature, CanActivateFeature, false));

        private void ShowPreview(Type type)
        {
            if (!CanActivateFeature(type))
                return;

            Features[type].CreatePreview();
        }

        /// <summary>
        /// This command has no can-execute check; ShowPreview itself ignores types that cannot be
        /// activated, as does HidePreview.
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand<Type> ShowPreviewCommand => _showPreviewCommand ?? (_showPreviewCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<Type>(ShowPreview, false));

        private void HidePreview(Type type)
        {
            if (!CanActivateFeature(type))
                return;

            Features[type].DestroyPreview();
        }

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand<Type> HidePreviewCommand => _hidePreviewCommand ?? (_hidePreviewCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<Type>(HidePreview, false));

        /// <summary>
        /// Regaining focus restores mouse capture for states that need it and re-syncs modifier
        /// flags, because keys pressed while focus was elsewhere raised no key events here.
        /// </summary>
        private void View_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (CurrentState is IMouseCapturedState mouseCapturedState)
                CaptureMouse(mouseCapturedState.RecaptureCursor);

            // Deferred at Background priority, so the key checks and detection run after
            // higher-priority dispatcher work has finished.
            Dispatcher?.BeginInvoke(new System.Action(() =>
            {
                if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                    this.Run<Actions.EnableModifierFlagAlt>();

                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    this.Run<Actions.EnableModifierFlagCtrl>();

                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    this.Run<Actions.EnableModifierFlagShift>();

                // Hit detection is refreshed only when the editor is idle, so an active state is
                // not disturbed.
                if (IsIdle) SelectionAssistant.Detect(null);
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Cancels a cancelable state, or returns to idle if the current state allows it, and
        /// clears modifier flags for keys still held, since their key-up events will go elsewhere.
        /// </summary>
        private void View_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (CurrentState is CancelableState cancelableState) cancelableState.Cancel();
            else if (CurrentState.AllowStateToChangeOnLostKeyboardFocus)
                Idle();

            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                this.Run<Actions.DisableModifierFlagAlt>();

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                this.Run<Actions.DisableModifierFlagCtrl>();

            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                this.Run<Actions.DisableModifierFlagShift>();

            // Detection state is cleared only when ClearDetectionStateOnLostFocus is set; the
            // cursor is always reset to the default.
            if (ClearDetectionStateOnLostFocus) SelectionAssistant.ClearDetectionState();

            SetCursor(SelectionAssistant.DefaultCursor);
        }

        /// <summary>
        /// Runs only while the view lacks keyboard focus, so a click that arrives before focus
        /// still updates detection at the click point.
        /// </summary>
        private void View_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (View == null || View.IsKeyboardFocused)
                return;

            // The position is taken relative to View, which is why a null View returns early.
            InputEventManager.SetPointsTo(e.GetPosition(View));

            SelectionAssistant.Detect();
        }

        public event EventHandler RelicEntitiesChanged;

        /// <summary>
        /// Does nothing unless the IsCreatingOriginals setting is on. Otherwise it queues a canvas
        /// change that draws each entity at half opacity and records the visuals as relics.
        /// </summary>
        public void AddRelicEntities(IEnumerable<Entity> entities)
        {
            if (!EditingSource.SettingsSource.PatternEditorSettings.IsCreatingOriginals)
                return;

            try
            {
                var dataSource = GetVisualDataSource();

                // The visuals are built and added inside the canvas change request, not directly
                // in this method.
                Canvas.RequestChanges(new LocalFunctionParameter(() =>
                {
                    var relicEntities = new List<EntityVisual>();

                    foreach (var entity in entities)
                    {
                        var entityVisual = new EntityVisual(this, dataSource.SettingsSource.PatternEditorSettings, dataSource.ToolMap,
                            entity, EntityVisualBuildOptions.None, -1, false, false, false);

                        foreach (var renderDescription in entityVisual.RenderDescriptions)
                            renderDescription.Element.Opacity = 0.5f;

                        relicEntities.Add(entityVisual);
                        Canvas.AddRenderDescriptions(entityVisual.RenderDescriptions);
                    }

                    // Invoke is synchronous, so the relic list update and the event run on the
                    // dispatcher thread before the request delegate finishes.
                    Dispatcher?.Invoke(() =>
                    {
                        _relicEntities.AddRange(relicEntities);
                        RelicEntitiesChanged?.Invoke(this, EventArgs.Empty);
                    });
                }));
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Null-safe: true only when the list exists and has at least one visual.
        /// </summary>
        public bool HasRelicEntities() => _relicEntities?.Any() == true;

        public void ClearRelicEntities()
        {
            if (!HasRelicEntities())
                return;

            // All relic render descriptions are removed from the canvas before the list is
            // emptied, and the event is raised once.
            Canvas.RemoveRenderDescriptions(_relicEntities.SelectMany(v => v.RenderDescriptions), true);
            _relicEntities.Clear();
            RelicEntitiesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Relics are matched to the given entities by PersistentId, not by instance.
        /// </summary>
        public void RemoveRelicEntities(IEnumerable<Entity> entities)
        {
            if (!HasRelicEntities())
                return;

            var removedEntities = false;

            foreach (var entity in entities)
            {
                // Only the first match is removed per entity. Two relics sharing one id need that
                // entity passed twice.
                var relicEntity = _relicEntities.FirstOrDefault(v => v.Entity.PersistentId == entity.PersistentId);

                if (relicEntity == null)
                    continue;

                Canvas.RemoveRenderDescriptions(relicEntity.RenderDescriptions, true);
                _relicEntities.Remove(relicEntity);
                removedEntities = true;
            }

            // The event fires once per call, and only when at least one relic was removed.
            if (removedEntities)
                RelicEntitiesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the stored settings of type T. If none exist and defaultInstanceOnFailure is
        /// true, it tries to create a default instance.
        /// </summary>
        public T GetSettings<T>(bool defaultInstanceOnFailure = true) where T : class
        {
            var settings = EditingSource.SettingsSource.PatternEditorSettings.GetSettings<T>();

            if (settings != null || !defaultInstanceOnFailure)
                return settings;

            // A new instance is made only through a public parameterless constructor; if T has
            // none, GetConstructor yields null and the result is null.
            return typeof(T).GetConstructor(Type.EmptyTypes)?.Invoke(new object[] { }) as T;
        }

        /// <summary>
        /// Starts the render thread once, sized to the view, with an initial visual data source.
        /// </summary>
        private void Canvas_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return;

            // Unsubscribing keeps later Loaded events from starting the render thread again.
            Canvas.Loaded -= Canvas_Loaded;
            CancelVisualBuilding();
            // The data source gets the cancellation token after CancelVisualBuilding, so it uses
            // _visualBuildingCts as left by that call.
            var parameter = new InitialRequestedParameter(GetVisualDataSource(_visualBuildingCts.Token));
            Canvas.StartRenderThread(View.ActualWidth, View.ActualHeight, parameter, EditingSource.GridProperties);
        }

        /// <summary>
        /// Normally, PolyEntity, SplineEntity, BezierGroupEntity, TextEntity, FontEntity, and BarcodeEntity
        /// will take a longer time to build entity visuals.
        /// </summary>
        private static bool IsDenseEntity(Entity entity)
        {
            // Every type listed here has a matching case in GetEntityDensity, which throws for any
            // other type, so it should be called only for entities this returns true for.
            switch (entity)
            {
                case PolyEntity _:
                case SplineEntity _:
                case BezierGroupEntity _:
                case TextEntity _:
                case FontEntity _:
                case BarcodeEntity _:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Measuring the entity density by the number of points inside an entity.
        /// </summary>
        /// <param name="entity">The entity to measure.</param>
        /// <returns>The points inside the entity.</returns>
        private static int GetEntityDensity(Entity entity)
        {
            // Density is the point count for polylines, the control point count for splines and
            // Bezier groups, and the primitive count for text, font and barcode entities.
            switch (entity)
            {
                case PolyEntity p: return p.Geometry.Count;
                case SplineEntity s: return s.Geometry.GetControlPointCount();
                case BezierGroupEntity b: return b.Geometry.GetControlPointCount();
                case TextEntity t: return t.Primitives.Count();
                case FontEntity f: return f.Primitives.Count();
                case BarcodeEntity b: return b.Primitives.Count();
                // Reached for any type outside the six handled above, which matches the types
                // IsDenseEntity returns false for.
                default: throw new NotSupportedException("Entity passed to density function not supported. Add entity type to IsDenseEntity method.");
            }
        }
    }
}
