using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using static Quaneren.Core.Units;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Parameters;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Tools;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Tools;
using Quaneren.Presentation.Pattern.Tools.Editing;
using Quaneren.Presentation.Pattern.Visuals;
using GalaSoft.MvvmLight.CommandWpf;
using Canvas = Quaneren.Presentation.Core.Rendering.Canvas;
using RebuildBrushesParameter = Quaneren.Presentation.Pattern.Parameters.RebuildBrushesParameter;

namespace Quaneren.Presentation.Pattern {
    public partial class PatternEditor : Control, IEditor, IPatternEditor, IResourceLifetimeManager, IGeometryCacheSource,
        IPanelContentHost {
        #region Rendering

        /// <summary>
        /// Runs off the UI thread. Render descriptions are swapped on the canvas first, and the
        /// visual-state collections are assigned only inside the dispatcher call, so a cancelled
        /// pass never leaves half-built visuals in EntityVisuals, PathVisuals or PerimeterVisuals.
        /// Path and perimeter visuals are always regenerated in full for the whole data source,
        /// while entity visuals are built only for the added entities.
        /// </summary>
        private void AddVisuals(AddVisualsParameter parameter) {
            // RENDERING: Remove render descriptions.
            List<RenderDescription> stateRenderDescriptions =
                parameter.PathVisuals.AllRenderDescriptions.Concat(parameter.PerimeterVisuals.AllRenderDescriptions)
                    .ToList();
            // The old path and perimeter descriptions are removed up front because the whole set
            // is regenerated below. If they were not removed, the canvas would draw both the old
            // and the new copies.
            if (stateRenderDescriptions.Any()) {
                Canvas.RemoveRenderDescriptions(stateRenderDescriptions);
            }

            // Check for cancellation.
            if (parameter.DataSource.CancellationToken.IsCancellationRequested)
                return;

            #region Generate Visuals

            // Generate visual resources for the specified entities.
            EntityVisualDictionary entityVisuals = new EntityVisualDictionary();
            // Selection state is keyed by PersistentId. An entity missing from
            // EntitySelectionStates is built as unselected.
            foreach (Entity entity in parameter.Entities) {
                // Generate visual resource.
                EntityVisual entityVisual = new EntityVisual(this, parameter.DataSource.SettingsSource.PatternEditorSettings,
                    parameter.DataSource.ToolMap, entity, EntityVisualBuildOptions.All, -1, true,
                    parameter.DataSource.EntitySelectionStates.TryGetValue(entity.PersistentId, out bool isSelected) && isSelected,
                    false);

                // Add entity visual to dictionary.
                entityVisuals.Add(entity, entityVisual);
            }

            // Check for cancellation.
            if (parameter.DataSource.CancellationToken.IsCancellationRequested) {
                // A cancelled rebuild owns these entity visuals, since they were never handed to
                // the visual state, so they must be disposed here or their resources leak.
                entityVisuals.Dispose();
                return;
            }

            // Append new path visuals to data source.
            EntityVisualSourceDictionary pathVisuals = GeneratePathVisuals(parameter.DataSource);

            // Check for cancellation.
            if (parameter.DataSource.CancellationToken.IsCancellationRequested) {
                // GeneratePathVisuals may return null, hence the null-conditional. Every dispose
                // in these cancel branches releases only what this pass created so far.
                entityVisuals.Dispose();
                pathVisuals?.Dispose();
                return;
            }

            // Append new perimeter visuals to data source.
            EntityVisualSourceDictionary perimeterVisuals = GeneratePerimeterVisuals(parameter.DataSource);

            // Check for cancellation.
            if (parameter.DataSource.CancellationToken.IsCancellationRequested) {
                // From this point on, pathVisuals is dereferenced directly. The perimeter result
                // is still null-guarded because it has not been checked yet.
                entityVisuals.Dispose();
                pathVisuals.Dispose();
                perimeterVisuals?.Dispose();
                return;
            }

            #endregion

            // Compute render bounds.
            (RectangularBounds bitmapBounds, RectangularBounds renderBounds) =
                GetPatternVisualBounds(parameter.DataSource.Pattern, parameter.DataSource.ToolMap);

            // Combine render descriptions.
            List<RenderDescription> newRenderDescriptions =
                entityVisuals.AllRenderDescriptions.Concat(pathVisuals.AllRenderDescriptions)
                    .Concat(perimeterVisuals.AllRenderDescriptions)
                    .ToList();

            // RENDERING: Append render descriptions.
            Canvas.AddRenderDescriptions(newRenderDescriptions);

            // Enqueue UI dispatcher operation.
            Dispatcher?.Invoke(() => {
                // Check for cancellation.
                if (parameter.DataSource.CancellationToken.IsCancellationRequested) {
                    // VISUAL STATE: Remove copies from visual state.
                    Canvas.RemoveRenderDescriptions(newRenderDescriptions, true);
                    // Cancellation can arrive after the descriptions were appended above, so they
                    // are removed again and disposed on the render thread. The generated
                    // dictionaries are not assigned to the visual state in this case.
                    return;
                }

                // Update render bounds.
                Canvas.Bounds = renderBounds.ToRectangleF();

                // VISUAL STATE: Append collections to visual state.
                EntityVisuals.AddRange(entityVisuals);
                // PathVisuals and PerimeterVisuals are replaced, not merged, because they were
                // rebuilt for the whole data source. EntityVisuals is appended to, because only
                // the added entities were built.
                PathVisuals = pathVisuals;
                PerimeterVisuals = perimeterVisuals;

                // Notify subscribers of changes completed.
                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter));

                // Rebuild broken perimeter visual.
                RebuildBrokenPerimeterVisual();
            });
        }

        /// <summary>
        /// Mirrors AddVisuals. Only the descriptions of the removed entities are taken off the
        /// canvas, and no entity visuals are generated. Paths and the perimeter are rebuilt in full
        /// because removing entities can change both.
        /// </summary>
        private void RemoveVisuals(RemoveVisualsParameter parameter) {
            // RENDERING: Remove render descriptions.
            List<RenderDescription> stateRenderDescriptions =
                parameter.EntityVisuals.GetAllRenderDescriptions(parameter.Entities)
                    .Concat(parameter.PathVisuals.AllRenderDescriptions)
                    .Concat(parameter.PerimeterVisuals.AllRenderDescriptions)
                    .ToList();
            if (stateRenderDescriptions.Any()) {
                 Canvas.RemoveRenderDescriptions(stateRenderDescriptions);
            }

            // Check for cancellation.
            if (parameter.DataSource.CancellationToken.IsCancellationRequested)
                return;

            #region Generate Visuals

            // Append new path visuals to data source.
            EntityVisualSourceDictionary pathVisuals = GeneratePathVisuals(parameter.DataSource);

            // Check for cancellation.
            if (parameter.DataSource.CancellationToken.IsCancellationRequested) {
                // Only pathVisuals exists at this point, so it is the only thing to release.
                pathVisuals?.Dispose();
                return;
            }

            // Append new perimeter visuals to data source.
            EntityVisualSourceDictionary perimeterVisuals = GeneratePerimeterVisuals(parameter.DataSource);

            // Check for cancellation.
            if (parameter.DataSource.CancellationToken.IsCancellationRequested) {
                pathVisuals.Dispose();
                perimeterVisuals?.Dispose();
                return;
            }

            #endregion

            // Compute render bounds.
            (RectangularBounds bitmapBounds, RectangularBounds renderBounds) =
                GetPatternVisualBounds(parameter.DataSource.Pattern, parameter.DataSource.ToolMap);

            // Combine render descriptions.
            List<RenderDescription> renderDescriptions =
                pathVisuals.AllRenderDescriptions.Concat(perimeterVisuals.AllRenderDescriptions).ToList();

            // RENDERING: Append render descriptions.
            Canvas.AddRenderDescriptions(renderDescriptions);

            // Enqueue UI dispatcher operation.
            Dispatcher?.Invoke(() => {
                // Check for cancellation.
                if (parameter.DataSource.CancellationToken.IsCancellationRequested) {
                    // VISUAL STATE: Remove copies from visual state.
                    Canvas.RemoveRenderDescriptions(renderDescriptions, true);

                    // The appended path and perimeter descriptions are withdrawn and disposed, so
                    // the canvas matches the visual state, which is left unchanged.
                    return;
                }

                // Update render bounds.
                Canvas.Bounds = renderBounds.ToRectangleF();

                // VISUAL STATE: Append collections to visual state.
                PathVisuals = pathVisuals;
                PerimeterVisuals = perimeterVisuals;

                // Notify subscribers of changes completed.
                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter));

                // Rebuild broken perimeter visual.
                RebuildBrokenPerimeterVisual();
            });
        }

        /// <summary>
        /// Full rebuild. Unlike add and remove, this pass also owns the background photo visual, so
        /// every cancel exit must call BackgroundPhotoEditor.Cleanup as well as dispose whatever
        /// has been generated so far.
        /// </summary>
        private void RebuildVisuals(RebuildVisualsParameter parameter) {
            // RENDERING: Remove render descriptions.
            List<RenderDescription> stateRenderDescriptions =
                parameter.Entities.AllRenderDescriptions.Concat(parameter.Paths.AllRenderDescriptions)
                    .Concat(parameter.Perimeter.AllRenderDescriptions)
                    .ToList();
            if (stateRenderDescriptions.Any()) {
                Canvas.RemoveRenderDescriptions(stateRenderDescriptions);
            }

            // Check for cancellation.
            if (parameter.DataSource.CancellationToken.IsCancellationRequested) {
                // Cancelling before anything is generated still cleans the background photo, which
                // keeps every exit of this method consistent.
                BackgroundPhotoEditor.Cleanup();
                return;
            }

            #region Generate Visuals

            // Update background photo visual.
            BackgroundPhotoEditor.BuildBackgroundPhotoVisual();

            // Generate entity visuals.
            EntityVisualDictionary entityVisuals = GenerateEntityVisuals(parameter.DataSource);

            // Check for cancellation.
            if (parameter.DataSource.CancellationToken.IsCancellationRequested) {
                // The entity visuals come from GenerateEntityVisuals and may be null, so they are
                // null-guarded only at this first check.
                BackgroundPhotoEditor.Cleanup();
                entityVisuals?.Dispose();
                return;
            }

            // Append new path visuals to data source.
            EntityVisualSourceDictionary pathVisuals = GeneratePathVisuals(parameter.DataSource);

            // Check for cancellation.
            if (parameter.DataSource.CancellationToken.IsCancellationRequested) {
                BackgroundPhotoEditor.Cleanup();
                entityVisuals.Dispose();
                pathVisuals?.Dispose();
                return;
            }

            // Append new perimeter visuals to data source.
            EntityVisualSourceDictionary perimeterVisuals = GeneratePerimeterVisuals(parameter.DataSource);

            // Check for cancellation.
            if (parameter.DataSource.CancellationToken.IsCancellationRequested) {
                // This is the last cancel point before the canvas is touched. Everything generated
                // so far is released along with the photo visual.
                BackgroundPhotoEditor.Cleanup();
                entityVisuals.Dispose();
                pathVisuals.Dispose();
                perimeterVisuals?.Dispose();
                return;
            }

            #endregion

            // Compute render bounds.
            (RectangularBounds bitmapBounds, RectangularBounds renderBounds) =
                GetPatternVisualBounds(parameter.DataSource.Pattern, parameter.DataSource.ToolMap);

            // Combine render descriptions.
            IEnumerable<RenderDescription> newRenderDescriptions =
                entityVisuals.AllRenderDescriptions.Concat(pathVisuals.AllRenderDescriptions)
                    .Concat(perimeterVisuals.AllRenderDescriptions).Concat(SelectionCenterPoint.RenderDescriptions);

            // RENDERING: Append render descriptions.
            Canvas.AddRenderDescriptions(newRenderDescriptions);

            // Rebuild broken perimeter visual.
            BrokenPerimeterVisual.Rebuild(parameter.DataSource, entityVisuals);

            // Enqueue UI dispatcher operation.
            Dispatcher?.Invoke(() => {
                // Check for cancellation.
                if (parameter.DataSource.CancellationToken.IsCancellationRequested) {
                    // VISUAL STATE: Remove broken perimeter and background photo visuals.
                    BrokenPerimeterVisual.ClearRenderDescriptions();
                    // The broken-perimeter visual was rebuilt before the dispatch, so it has to be
                    // cleared here too or it would stay on the canvas without the visuals it came
                    // from.
                    BackgroundPhotoEditor.Cleanup();

                    // VISUAL STATE: Remove copies from visual state.
                    newRenderDescriptions = entityVisuals.AllRenderDescriptions.Concat(pathVisuals.AllRenderDescriptions)
                        .Concat(perimeterVisuals.AllRenderDescriptions);
                    // Relic entity descriptions are removed along with the new ones on a cancelled
                    // rebuild. The selection-center descriptions that were added above are not
                    // included in this removal.
                    if (HasRelicEntities()) {
                        newRenderDescriptions = newRenderDescriptions.Concat(
                            _relicEntities.SelectMany(v => v.RenderDescriptions));
                    }
                    Canvas.RemoveRenderDescriptions(newRenderDescriptions);
                    // The generated visuals are disposed on the render thread, which a dispose
                    // from this dispatcher thread would throw for.
                    Canvas.RemoveRenderDescriptions(entityVisuals.AllRenderDescriptions.Concat(pathVisuals.AllRenderDescriptions)
                        .Concat(perimeterVisuals.AllRenderDescriptions), true);

                    return;
                }

                // Update render bounds.
                Canvas.Bounds = renderBounds.ToRectangleF();

                // Zoom to bounds.
                if (parameter.ZoomAll)
                    Canvas.ZoomAll();

                // VISUAL STATE: Append collections to visual state.
                EntityVisuals = entityVisuals;
                // EntityVisuals is replaced outright here, unlike in AddVisuals, because every
                // entity was regenerated.
                PathVisuals = pathVisuals;
                PerimeterVisuals = perimeterVisuals;

                // Notify subscribers of changes completed.
                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter));
            });
        }

        /// <summary>
        /// Only descriptions and the photo visual are removed. The dictionaries held by the
        /// parameter are not disposed here.
        /// </summary>
        private void ClearVisuals(ClearVisualsParameter parameter) {
            // RENDERING: Remove render descriptions.
            List<RenderDescription> stateRenderDescriptions =
                parameter.Entities.AllRenderDescriptions.Concat(parameter.Paths.AllRenderDescriptions)
                    .Concat(parameter.Perimeter.AllRenderDescriptions)
                    .ToList();
            if (stateRenderDescriptions.Any()) {
                Canvas.RemoveRenderDescriptions(stateRenderDescriptions);
            }

            // Update background photo visual.
            BackgroundPhotoEditor.Cleanup();

            // Enqueue UI dispatcher operations.
            Dispatcher?.Invoke(() => {
                // Notify subscribers of changes completed.
                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter));

                // Update selection center point.
                SelectionCenterPoint.Update();
            });
        }

        /// <summary>
        /// Without a render target, no device resources can exist. The early return keeps the
        /// current Brushes unchanged.
        /// </summary>
        private void RebuildBrushes(RebuildBrushesParameter parameter) {
            // Return early if the can't build any brushes.
            if (Canvas?.RenderTarget == null) {
                return;
            }

            // RENDERING: Clear current brushes.
            Canvas.ClearBrushes();

            // Build brushes.
            Brushes = PatternBrushes.Build(Canvas, parameter.ToolCollection);
        }

        /// <summary>
        /// Used when only the broken-perimeter visual needs refreshing. It does not touch the
        /// entity, path or perimeter visuals.
        /// </summary>
        private void RebuildBrokenPerimeterVisual(RebuildBrokenPerimeterVisualParameter parameter) {
            BrokenPerimeterVisual.Rebuild(parameter.DataSource, parameter.EntityVisuals);
        }

        /// <summary>
        /// Setting the field to null is what makes a repeated call a no-op.
        /// </summary>
        private void RemoveSpatialGridVisual() {
            if (_spatialGridVisual == null)
                return;

            Canvas.RemoveRenderDescriptions(_spatialGridVisual);
            _spatialGridVisual = null;
        }

        /// <summary>
        /// Any existing grid is always removed first, so a null SpatialGrid just clears the debug
        /// grid. The grid uses the common transparent brushes, so Brushes must already have been
        /// built.
        /// </summary>
        private void BuildSpatialGridVisual(BuildSpatialGridVisualParameter<Entity> parameter) {
            // Remove current visual.
            RemoveSpatialGridVisual();

            // Abort if no spatial grid.
            if (parameter.SpatialGrid == null)
                return;

            // Build new visual.
            _spatialGridVisual = new SpatialGridVisual<Entity>(Canvas, parameter.SpatialGrid,
                Brushes.Common[PatternBrush.Transparent], Brushes.Common[PatternBrush.Transparent], null);

            // Add render description.
            Canvas.AddRenderDescriptions(_spatialGridVisual.RenderDescriptions, collectionKey: _spatialGridVisual);
        }

        /// <summary>
        /// Raised when the canvas has requested state changes.
        /// </summary>
        private void Canvas_ChangesRequested(object sender, Quaneren.Presentation.Core.Rendering.Actions.ChangesRequested e) {
            // Parameter types not listed in this switch are ignored without any error.
            switch (e.Parameter) {
                case AddVisualsParameter addVisualsParameter:
                    AddVisuals(addVisualsParameter);
                    break;

                case RemoveVisualsParameter removeVisualsParameter:
                    RemoveVisuals(removeVisualsParameter);
                    break;

                case RebuildVisualsParameter rebuildVisualsParameter:
                    RebuildVisuals(rebuildVisualsParameter);
                    break;

                case ClearVisualsParameter clearVisualsParameter:
                    ClearVisuals(clearVisualsParameter);
                    break;

                case RebuildBrushesParameter rebuildBrushesParameter:
                    RebuildBrushes(rebuildBrushesParameter);
                    break;

                case RebuildBrokenPerimeterVisualParameter rebuildBrokenPerimeterVisualParameter:
                    RebuildBrokenPerimeterVisual(rebuildBrokenPerimeterVisualParameter);
                    break;

                case BuildSpatialGridVisualParameter<Entity> buildInteractoinGridParameter:
                    BuildSpatialGridVisual(buildInteractoinGridParameter);
                    break;
            }
        }

        #endregion

        #region Cursor

        /// <summary>
        /// The marker follows the view point of world origin (0,0). When a pan is in progress, the
        /// panning transform's translation is added after dividing by the DPI scale. For example, a
        /// 30 px pan at scale 1.5 shifts the marker by 20 units.
        /// </summary>
        private void UpdateOriginMarkerLocation() {
            // Get translation.
            SharpDX.Vector2 translation = Canvas.Viewer.GetViewPoint(0, 0);
            if (Canvas.Viewer.PanningTransform != SharpDX.Matrix3x2.Identity) {
                SharpDX.Vector2 panningTranslation = Canvas.Viewer.PanningTransform.TranslationVector;
                translation += new SharpDX.Vector2(panningTranslation.X / (float)Canvas.DpiScale.DpiScaleX,
                    panningTranslation.Y / (float)Canvas.DpiScale.DpiScaleY);
            }
            
            // Update transform.
            Origin.RenderTransform = new System.Windows.Media.TranslateTransform(translation.X, translation.Y);
        }

        /// <summary>
        /// No work is done while the origin marker is hidden. After it becomes visible, the next
        /// view change repositions it.
        /// </summary>
        private void Viewer_ViewChanged(object sender, EventArgs e) {
            if (Origin.Visibility != Visibility.Visible)
                return;
            UpdateOriginMarkerLocation();
        }

        private void Viewer_PanningViewChanged(object sender, EventArgs e) {
            if (Origin.Visibility != Visibility.Visible)
                return;
            UpdateOriginMarkerLocation();
        }

        #endregion

        #region Contextual Menu

        /// <summary>
        /// Gets value indicating if context menu is open.
        /// </summary>
        public bool IsContextMenuOpen { get; private set; }

        /// <summary>
        /// Gets or sets value indicating if context menu opening should be canceled once.
        /// </summary>
        public bool IsCancelingContextMenuOpeningOnce { get; set; }

        /// <summary>
        /// Gets data context for the editor's canvas context menu.
        /// </summary>
        public object ContextMenuDataSource => PanelContent ?? (object) this;

        /// <summary>
        /// Sets context menu.
        /// </summary>
        /// <param name="contextMenu">The context menu to set. Sets default when null specified.</param>
        public void SetContextMenu(System.Windows.Controls.ContextMenu contextMenu = null) {
            Canvas.ContextMenu = contextMenu ?? 
                                 (System.Windows.Controls.ContextMenu) Canvas.FindResource(DefaultContextMenuResourceName);
        }

        /// <summary>
        /// The guard makes this idempotent. Both the Opening event and the Opened event call it,
        /// and input must be unregistered only once.
        /// </summary>
        private void SetupForContextMenuOpen() {
            if (IsContextMenuOpen)
                return;
            IsContextMenuOpen = true;
            InputEventManager.Register(false);
            SelectionAssistant.ClearDetectionState();
            SelectionAssistant.ClearClosestInteractivePoint();
            SelectionAssistant.AssistantMode = SelectionAssistantMode.Disabled;
            SetCursor(string.Empty);
        }

        /// <summary>
        /// Input is re-registered and pointed at the current mouse position, so detection resumes
        /// from where the cursor is after the menu closes, not from where it was before.
        /// </summary>
        private void SetupForContextMenuClose() {
            if (!IsContextMenuOpen)
                return;
            IsContextMenuOpen = false;
            InputEventManager.Register(true);
            InputEventManager.SetPointsTo(Mouse.GetPosition(Canvas));
            // This cast throws if the current editing tool does not implement
            // ISelectionAssistantConfigurator.
            SelectionAssistant.SetupWith((ISelectionAssistantConfigurator) EditingSource.EditingTool);

            // Detect interactive points.
            SelectionAssistant.Detect();

            // Update editing tool when mouse is over editing area.
            if (Canvas.IsMouseOver) {
                if (EditingSource.EditingTool is EditingTool editingTool)
                    editingTool.UpdateFromContextMenuClose();
            }
        }

        // NOTE: We must handle both Canvas_ContextMenuOpened() and Canvas_ContextMenuOpening(), because we aren't using
        //       the XAML approach of applying a context menu to the UserControl, which by using the Popup as the root
        //       of the context menu, are able to capture opened events that would otherwise only get passed on to the
        //       parent UserControl.

        private void Canvas_ContextMenuOpening(object sender, ContextMenuEventArgs e) {
            // Abort if the tool is in a "busy" state.
            if (IsBusy) {
                // Marking the event handled stops WPF from showing the menu while the editor is
                // busy.
                e.Handled = true;
                return;
            }

            // Handle opening request.
            if (IsCancelingContextMenuOpeningOnce) {
                // Cancel once.
                e.Handled = true;
                // The flag is cleared on use, so only the next opening is suppressed.
                IsCancelingContextMenuOpeningOnce = false;
                return;
            }

            // Handle editor's ContextMenuOpeningMode property.
            if (EditingSource.EditingTool is EditingTool editingTool) {
                if (editingTool.ContextMenuOpeningMode == ContextMenuOpeningMode.Disabled) {
                    // Cancel displaying menu.
                    e.Handled = true;
                    return;
                } else if (editingTool.ContextMenuOpeningMode == ContextMenuOpeningMode.DisabledOnce) {
                    // Cancel once.
                    editingTool.ContextMenuOpeningMode = ContextMenuOpeningMode.Enabled;
                    e.Handled = true;
                    return;
                }
            }

            // Setup for context menu opening.
            SetupForContextMenuOpen();
        }

        private void Canvas_ContextMenuClosing(object sender, ContextMenuEventArgs e) {
            SetupForContextMenuClose();
        }

        /// <summary>
        /// This handler detaches itself, so it only runs for the menu opened by OpenContextMenu.
        /// Otherwise the subscriptions would pile up with each call.
        /// </summary>
        private void Canvas_ContextMenu_Opened(object sender, RoutedEventArgs e) {
            ((System.Windows.Controls.ContextMenu) sender).Opened -= Canvas_ContextMenu_Opened;
            SetupForContextMenuOpen();
        }

        private void Canvas_ContextMenu_Closed(object sender, RoutedEventArgs e) {
            ((System.Windows.Controls.ContextMenu) sender).Closed -= Canvas_ContextMenu_Closed;
            SetupForContextMenuClose();
        }

        /// <summary>
        /// Opens context menu, handling query conditions. Standard context menu opening behavior should be
        /// preferred when possible.
        /// </summary>
        public void OpenContextMenu() {
            // Abort if tool is in a "busy" state.
            if (IsBusy || Canvas?.ContextMenu == null || Canvas.ContextMenu.IsOpen)
                return;

            // Handle opening request.
            if (IsCancelingContextMenuOpeningOnce) {
                // Cancel once.
                IsCancelingContextMenuOpeningOnce = false;
                return;
            }

            // Handle editor's ContextMenuOpeningMode property.
            if (EditingSource.EditingTool is EditingTool editingTool) {
                if (editingTool.ContextMenuOpeningMode == ContextMenuOpeningMode.Disabled) {
                    // Cancel displaying menu.
                    return;
                }

                if (editingTool.ContextMenuOpeningMode == ContextMenuOpeningMode.DisabledOnce) {
                    // Cancel once.
                    editingTool.ContextMenuOpeningMode = ContextMenuOpeningMode.Enabled;
                    return;
                }
            }

            // Register to get notification of when context menu opens and closes.
            Canvas.ContextMenu.Opened += Canvas_ContextMenu_Opened;
            Canvas.ContextMenu.Closed += Canvas_ContextMenu_Closed;

            // Set default data source if not already set.
            if (Canvas.ContextMenu.DataContext == null)
                Canvas.ContextMenu.DataContext = EditingSource;

            // Open context menu.
            Canvas.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// The command is created lazily and cached, so bindings always receive the same instance.
        /// </summary>
        public RelayCommand ContextMenuOpenedCommand =>
            _contextMenuOpenedCommand ?? (_contextMenuOpenedCommand = new RelayCommand(SetupForContextMenuOpen));

        public RelayCommand ContextMenuClosedCommand =>
            _contextMenuClosedCommand ?? (_contextMenuClosedCommand = new RelayCommand(SetupForContextMenuClose));
        
        #endregion
        
        #region Event Handlers

        /// <summary>
        /// The readout is placed at the cursor's view point plus a fixed offset scaled by DPI.
        /// </summary>
        private void InputEventManager_CanvasCoordinatesChanged(object sender, MouseCoordinateChangedEventArgs e) {
            // Compute location.
            SharpDX.Vector2 position = Canvas.Viewer.GetViewPoint(e.Position.ToVector2());

            // Update position.
            System.Windows.Controls.Canvas.SetTop(CursorInformationView,
                position.Y + CursorInformationOffsetY * DpiScale.DpiScaleY);
            System.Windows.Controls.Canvas.SetLeft(CursorInformationView,
                position.X + CursorInformationOffsetX * DpiScale.DpiScaleX);
        }

        /// <summary>
        /// Settings are reapplied only when an editing source exists. Visuals are rebuilt after a
        /// DPI change without zooming to all.
        /// </summary>
        private void Canvas_DpiScaleChanged(object sender, EventArgs e) {
            // Update settings.
            if (EditingSource != null) {
                UpdateFromSettings(EditingSource.SettingsSource);
            }
            
            // Rebuild visuals.
            RebuildVisuals(false);
        }

        #endregion
        
        #region Initialization and Template Management

        /// <summary>
        /// Every handler that is hooked up must be unhooked here, so that reapplying the template
        /// does not leave duplicate subscriptions on the old parts.
        /// </summary>
        private void ClearTemplateParts() {
            // Unhook events.
            if (View != null) {
                View.GotKeyboardFocus -= View_GotKeyboardFocus;
                View.LostKeyboardFocus -= View_LostKeyboardFocus;
                View.PreviewMouseDown -= View_PreviewMouseDown;
            }

            if (Canvas != null) {
                Canvas.InitialRequested -= Canvas_InitialRequested;
                Canvas.ChangesRequested -= Canvas_ChangesRequested;
                Canvas.Viewer.ViewChanged -= Viewer_ViewChanged;
                Canvas.Viewer.PanningViewChanged -= Viewer_PanningViewChanged;
                Canvas.ContextMenuOpening -= Canvas_ContextMenuOpening;
                Canvas.ContextMenuClosing -= Canvas_ContextMenuClosing;
                Canvas.DpiScaleChanged -= Canvas_DpiScaleChanged;
            }

            Overlay?.Children.Remove(SelectionMarquee.Path);
            Overlay?.Children.Remove(DetectionAreaMarquee.Path);
            Overlay?.Children.Remove(CursorInformationView);
            
            InputEventManager.CanvasCoordinatesChanged -= InputEventManager_CanvasCoordinatesChanged;
        }

        /// <summary>
        /// Missing or wrongly typed parts throw, so the template must supply every requested part
        /// with a compatible type.
        /// </summary>
        private T GetTemplatePart<T>(string partName) where T : class {
            if (!(GetTemplateChild(partName) is T part)) {
                throw new NotImplementedException("Required template part not implemented.");
            }
            return part;
        }

        #endregion
    }
}
