/*
 * Provides the shared base for editing tools. The constructor reads EditingToolFlags to decide on
 * panel docking, initial deselection, dimming of entity types that IsEntityTypeUsable rejects, and
 * selection-assistant detection. It then subscribes to canvas, viewer, view, editor, marquee,
 * undo/redo and unit-settings events, and Cleanup detaches those handlers and restores hidden,
 * dimmed and docking state. Preview visuals are rebuilt when the canvas dispatches a
 * RebuildVisualPreviewParameter, kept in a private list, and added to the canvas under a fresh key
 * object so they can be removed as one group. Accept and Cancel are reached through ProfileManager
 * key profiles and KeyDownCommand, installed actions are keyed by runtime type, and plotting-tool
 * selection keeps SelectedPlottingTool, LastPlottingToolReference and the PlottingToolItems flags
 * in step.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Help;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Tools
{
    /// <summary>
    /// Subclasses supply Name, Description, ImageName, Accept and CanAccept, and they change
    /// behavior by overriding the virtual hooks such as IsEntityTypeUsable, RebuildVisualPreview
    /// and the event handlers.
    /// </summary>
    public abstract class EditingTool : InterfaceWrapper, IEditingHeaderTool, IContextWithBindImage, IEditingTool, IClosableTool, ISelectionAssistantConfigurator, IPlottingToolCollectionSource
    {
        /// <summary>
        /// Opacity given to render elements of entities the tool cannot use;
        /// RestoreDimmedEntityTypes sets them back to 1.
        /// </summary>
        private const float DimmingOpacity = 0.35f;
        private readonly string _helpUrl;
        /// <summary>
        /// Key under which the current preview render descriptions were added to the canvas; null
        /// when no preview group is registered, and replaced by a new object on each rebuild.
        /// </summary>
        private object _previewCollectionKey;
        /// <summary>
        /// Cache of GetHelpTextItems, filled on the first read of HelpTextItems and never rebuilt
        /// after that.
        /// </summary>
        private ReadOnlyCollection<object> _helpTextItems;
        private Tool _selectedPlottingTool;
        /// <summary>
        /// Both flags are taken from the constructor flags; _hasPanelContent decides whether
        /// Cleanup restores the panel docking state.
        /// </summary>
        protected bool _isAutomaticallyClosing;
        protected bool _hasPanelContent;

        /// <summary>
        /// Starts true and is set false near the end of Cleanup, before base.Cleanup runs.
        /// </summary>
        public bool IsInitialized { get; private set; } = true;

        /// <summary>
        /// Visuals built for the current preview; their render descriptions are the ones registered
        /// under _previewCollectionKey.
        /// </summary>
        private readonly List<EntityVisual> _previewVisuals = new List<EntityVisual>();
        /// <summary>
        /// The IsShowingPreview and IsShowingOriginal setters keep at least one of these two fields
        /// true.
        /// </summary>
        protected bool _isShowingPreview = true;
        protected bool _isShowingOriginal = true;
        /// <summary>
        /// Persistent ids rather than visuals are stored; on restore each id is looked up again
        /// with GetEntityVisual, and ids that no longer resolve to a visual are skipped.
        /// </summary>
        private readonly List<Guid> _dimmedEntities = new List<Guid>();
        private readonly List<Guid> _hiddenEntities = new List<Guid>();
        /// <summary>
        /// Holds at most one action per runtime type; the constructor wraps it in the read-only
        /// LocalActions view, which reflects later installs and removals.
        /// </summary>
        private readonly Dictionary<Type, Action> _localActions = new Dictionary<Type, Action>();

        public abstract string Name { get; }
        public abstract string Description { get; }
        public abstract string ImageName { get; }

        /// <summary>
        /// The default flags dock this tool as panel content and allow selection; a
        /// maximumSelectedCount of int.MaxValue means no limit, because DeselectUnusableEntityTypes
        /// trims only when the limit is lower.
        /// </summary>
        protected EditingTool(IEditor editor, string helpUrl,
            EditingToolFlags flags = EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.AllowEntitySelection,
            int maximumSelectedCount = int.MaxValue,
            SelectionVisibilityFlags selectionFlags = SelectionVisibilityFlags.AllExceptSnapPoints)
            : base(editor)
        {
            _helpUrl = helpUrl;

            // Cleanup restores docking whenever ChangePanelContentToThis is set.
            _hasPanelContent = flags.HasFlag(EditingToolFlags.ChangePanelContentToThis);
            _isAutomaticallyClosing = flags.HasFlag(EditingToolFlags.AutomaticallyClosing);

            SelectionFlags = selectionFlags;
            IsAllowingEntitySelection = flags.HasFlag(EditingToolFlags.AllowEntitySelection);
            MaximumSelectionCount = maximumSelectedCount;
            // The selection filter delegates to the virtual IsEntityTypeUsable, so subclass
            // overrides apply to selection as well; Cleanup resets the filter to null.
            SelectionFilterFunction = IsEntityTypeUsable;
            LocalActions = new ReadOnlyDictionary<Type, Action>(_localActions);
            // Cancel and Accept key profiles are registered here, before any action installed
            // through InstallAction adds its own.
            ProfileManager = new ProfileManager();
            ProfileManager.AddProfiles(CancelProfiles, Cancel);
            ProfileManager.AddProfiles(AcceptProfiles, Accept);

            // ChangePanelContent alone clears the panel; together with ChangePanelContentToThis,
            // the current docking state is saved before docking and this tool becomes the panel
            // content.
            if (flags.HasFlag(EditingToolFlags.ChangePanelContent))
            {
                if (flags.HasFlag(EditingToolFlags.ChangePanelContentToThis))
                {
                    SavePanelContentDockingState();
                    DockPanelContent();
                    PanelContent = this;
                }
                else
                {
                    PanelContent = null;
                }
            }

            if (flags.HasFlag(EditingToolFlags.DeselectAllEntities))
            {
                // Panel refreshing is turned off only for the duration of the deselection and is
                // switched back on right after.
                IsRefreshingPanelContentAllowed = false;
                DeselectAllEntities();
                IsRefreshingPanelContentAllowed = true;
            }

            // Skipped when DeselectAllEntities is also set, because every entity was just
            // deselected.
            if (flags.HasFlag(EditingToolFlags.DeselectUnusableEntityTypes) && !flags.HasFlag(EditingToolFlags.DeselectAllEntities))
            {
                IsRefreshingPanelContentAllowed = false;
                DeselectUnusableEntityTypes();
                IsRefreshingPanelContentAllowed = true;
            }

            if (flags.HasFlag(EditingToolFlags.DimUnusableEntityTypes))
            {
                // Dimming reads all entities of the editable pattern, not only the selection, so
                // it also covers entities left unselected above.
                DimUnusableEntityTypes();
            }

            // Applies this tool's selection visibility flags to every interactive visual.
            SetSelectionFlags(SelectionFlags);

            // The assistant is configured with this tool first, so Detect runs with that
            // configuration; SkipSelectionAssistantDetection suppresses the detection.
            SelectionAssistant.SetupWith(this);

            if (!flags.HasFlag(EditingToolFlags.SkipSelectionAssistantDetection))
            {
                SelectionAssistant.Detect();
            }

            // Each handler attached from here on is detached in Cleanup; for this canvas handler,
            // the removal is queued on the canvas dispatcher.
            Canvas.ChangesRequested += Canvas_ChangesRequested;

            Canvas.Viewer.ViewChanged += Viewer_ViewChanged;
            Canvas.Viewer.PanningViewChanged += Viewer_PanningViewChanged;
            Canvas.Viewer.PanningEnded += Viewer_PanningEnded;

            View.Focus();
            View.GotKeyboardFocus += View_GotKeyboardFocus;
            View.LostKeyboardFocus += View_LostKeyboardFocus;

            CurrentStateChanged += Editor_CurrentStateChanged;
            CurrentModifierFlagsChanged += Editor_CurrentModifierFlagsChanged;
            ChangesCompleted += Editor_ChangesCompleted;
            SelectedEntitiesChanged += Editor_SelectedChanged;

            SelectionMarquee.Resizing += SelectionMarquee_Resizing;

            UndoRedoManager.Undid += UndoRedoManager_Undid;
            UndoRedoManager.Redid += UndoRedoManager_Redid;

            ((IPresentationUnitSettings)EditingSource.SettingsSource).LengthUnitsChanged += SettingsSource_LengthUnitsChanged;

            // Cleanup removes this same help url.
            WebHelpManager.SetCurrentFeatureUrl(helpUrl);
        }

        /// <summary>
        /// Undoes the constructor: it detaches handlers, saves settings, destroys the preview,
        /// restores hidden and dimmed entities and docking, resets selection limits and filters,
        /// cleans up local actions, and calls base.Cleanup last.
        /// </summary>
        public override void Cleanup()
        {
            SetContextMenu(null);

            // clean up
            CurrentStateChanged -= Editor_CurrentStateChanged;
            CurrentModifierFlagsChanged -= Editor_CurrentModifierFlagsChanged;

            Canvas.Viewer.ViewChanged -= Viewer_ViewChanged;
            Canvas.Viewer.PanningViewChanged -= Viewer_PanningViewChanged;
            Canvas.Viewer.PanningEnded -= Viewer_PanningEnded;

            View.GotKeyboardFocus -= View_GotKeyboardFocus;
            View.LostKeyboardFocus -= View_LostKeyboardFocus;

            ChangesCompleted -= Editor_ChangesCompleted;
            SelectedEntitiesChanged -= Editor_SelectedChanged;

            SelectionMarquee.Resizing -= SelectionMarquee_Resizing;

            UndoRedoManager.Undid -= UndoRedoManager_Undid;
            UndoRedoManager.Redid -= UndoRedoManager_Redid;

            ((IPresentationUnitSettings)EditingSource.SettingsSource).LengthUnitsChanged -= SettingsSource_LengthUnitsChanged;

            // Settings are saved on every cleanup, whatever closed the tool.
            EditingSource.SettingsSource.Save();

            // visual objects
            _isShowingPreview = false;
            // The ChangesRequested handler is removed only in a queued dispatch, so
            // Canvas_ChangesRequested stays attached until that dispatch runs, after the destroy
            // request has been made.
            Canvas.RequestChanges(new DestroyVisualPreviewParameter());
            Canvas.QueueDispatch(() => Canvas.ChangesRequested -= Canvas_ChangesRequested);

            RestoreHiddenEntities();
            // Passing true renders a frame once the opacities are reset.
            RestoreDimmedEntityTypes(true);

            if (_hasPanelContent)
            {
                RestorePanelContentDockingState();
            }

            // For automatically closing tools, the DisabledOnce mode becomes a one-time
            // cancellation of the next context menu opening.
            if (_isAutomaticallyClosing && ContextMenuOpeningMode == ContextMenuOpeningMode.DisabledOnce)
            {
                IsCancelingContextMenuOpeningOnce = true;
            }

            SelectionAssistant.RestoreConfiguration();
            SelectionAssistant.ClearDetectionState();
            SelectionAssistant.ClearClosestInteractivePoint();

            SelectionCenterPoint.IsEnabled = true;

            // The selection limit and filters go back to unrestricted values, so the next tool
            // does not inherit this tool's restrictions.
            MaximumSelectionCount = int.MaxValue;
            SelectionFilterFunction = null;
            SelectionFilterFunctionForMarquee = null;

            // Every installed action gets its own Cleanup call.
            _localActions.ForEach(p => p.Value.Cleanup());

            WebHelpManager.RemoveCurrentFeatureUrl(_helpUrl);
            // Cleared before base.Cleanup, so code running during the base cleanup already sees
            // the tool as not initialized.
            IsInitialized = false;

            base.Cleanup();
        }

        public virtual int ImageWidth => 32;
        public virtual int ImageHeight => 32;

        /// <summary>
        /// The default yields nothing; HelpTextItems caches whatever an override yields on its
        /// first read.
        /// </summary>
        protected virtual IEnumerable<object> GetHelpTextItems()
        {
            yield break;
        }

        public IEnumerable<object> HelpTextItems => _helpTextItems ?? (_helpTextItems = GetHelpTextItems().ToList().AsReadOnly());

        /// <summary>
        /// Opacity given to preview render elements in RebuildVisualPreview.
        /// </summary>
        public float PreviewOpacity => 0.5f;
        public EntityVisualBuildOptions PreviewBuildOptions => EntityVisualBuildOptions.DynamicEntities | EntityVisualBuildOptions.GeometryPoints | EntityVisualBuildOptions.NotchPoints;
        public SelectionVisibilityFlags SelectionFlags { get; }

        /// <summary>
        /// Stroke width applied when ChangeEntityStrokeWidth enlarges strokes.
        /// </summary>
        public float StrokeHighlightSize => 3f;

        /// <summary>
        /// Null until GetAvailablePlottingTools builds the collection, which
        /// UpdateLastPlottingToolReference checks for.
        /// </summary>
        public ReadOnlyCollection<PlottingToolItem> PlottingToolItems { get; private set; }

        public ReadOnlyCollection<Tool> AvailablePlottingTools { get; protected set; }

        /// <summary>
        /// The setter calls OnSelectedPlottingToolChanged after Set every time, even when the value
        /// is unchanged.
        /// </summary>
        public Tool SelectedPlottingTool
        {
            get => _selectedPlottingTool;
            set
            {
                Set(() => SelectedPlottingTool, ref _selectedPlottingTool, value);
                OnSelectedPlottingToolChanged();
            }
        }

        protected virtual void OnSelectedPlottingToolChanged()
        {
            UpdateLastPlottingToolReference();
        }

        /// <summary>
        /// Updates LastPlottingToolReference and then syncs item flags, so that only items whose
        /// Tool is the selected tool are marked; for example, with items A and B and B selected,
        /// choosing A clears B and marks A.
        /// </summary>
        private void UpdateLastPlottingToolReference()
        {
            if (_selectedPlottingTool == null)
            {
                // A null tool, or one not found in the settings tool collection (index -1), is
                // stored as no reference.
                LastPlottingToolReference = null;
            }
            else
            {
                // The reference pairs the tool's process type with its index in the settings tool
                // collection.
                var index = EditingSource.SettingsSource.ToolCollection.GetToolIndex(_selectedPlottingTool);
                LastPlottingToolReference = index == -1 ? null : new ToolReference(_selectedPlottingTool.ProcessType, index);
            }

            // Before GetAvailablePlottingTools has run there are no items to sync.
            if (PlottingToolItems == null)
            {
                return;
            }

            foreach (var toolItem in PlottingToolItems)
            {
                if (toolItem.IsSelected && toolItem.Tool != _selectedPlottingTool)
                {
                    toolItem.IsSelected = false;
                }
                else if (!toolItem.IsSelected && toolItem.Tool == _selectedPlottingTool)
                {
                    toolItem.IsSelected = true;
                }
            }
        }

        public virtual Visibility PlottingToolVisibility => Visibility.Collapsed;

        public ReadOnlyCollection<Entity> GeneratedEntityCache { get; set; }
        public ProfileManager ProfileManager { get; }

        /// <summary>
        /// Ids currently hidden through ChangeEntityVisibility.
        /// </summary>
        public IEnumerable<Guid> HiddenEntities => _hiddenEntities;

        public bool IsAllowingEntitySelection { get; }

        public ReadOnlyDictionary<Type, Action> LocalActions { get; }

        /// <summary>
        /// By default every entity is accepted; this method drives the selection filter,
        /// deselection and dimming.
        /// </summary>
        protected virtual bool IsEntityTypeUsable(Entity entity)
        {
            return true;
        }

        /// <summary>
        /// An open poly or spline entity still counts as closed when its start lies within 0.011 of
        /// its end; for example, a path from (0,0) to (0.01,0) is closed and one ending at (0.02,0)
        /// is not. Any other entity type is never closed.
        /// </summary>
        public static bool IsClosedEntity(Entity entity)
        {
            switch (entity)
            {
                case PolyEntity polyEntity:
                    return polyEntity.IsClosed || polyEntity.Start.IsWithinCircle(polyEntity.End, 0.011);
                case SplineEntity splineEntity:
                    return splineEntity.IsClosed || splineEntity.Start.IsWithinCircle(splineEntity.End, 0.011);
                default:
                    return false;
            }
        }

        /// <summary>
        /// A second action of the same runtime type throws, and nothing is changed; otherwise the
        /// action's profiles are registered before the action is stored.
        /// </summary>
        public void InstallAction(Action action)
        {
            var type = action.GetType();

            if (_localActions.ContainsKey(type))
            {
                throw new InvalidOperationException("Action type already installed.");
            }

            ProfileManager.AddProfiles(action.Profiles, action.Execute);
            _localActions.Add(type, action);
        }

        /// <summary>
        /// Types that are not installed are ignored; otherwise the profiles are removed, the action
        /// is cleaned up, and then it is dropped from the dictionary.
        /// </summary>
        public void UninstallAction(Type type)
        {
            if (!_localActions.ContainsKey(type))
            {
                return;
            }

            ProfileManager.RemoveProfiles(_localActions[type].Profiles);
            _localActions[type].Cleanup();
            _localActions.Remove(type);
        }

        /// <summary>
        /// Each type is handled on its own, so types that are not installed are skipped without
        /// error.
        /// </summary>
        public void UninstallActions(params Type[] types)
        {
            foreach (var type in types)
            {
                UninstallAction(type);
            }
        }

        /// <summary>
        /// Queues the action at ContextIdle priority on the canvas dispatcher, which runs after
        /// pending work of Background priority and above.
        /// </summary>
        protected virtual void BeginInvokeOnBackground(System.Action action)
        {
            Canvas.Dispatcher.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Collects selected entities the tool cannot use plus, when a limit is set, usable ones
        /// beyond the limit, then toggles them all off in one report; for example, with a limit of
        /// 2, usable a, b, c, d and unusable x, the entities x, c and d are deselected.
        /// </summary>
        protected void DeselectUnusableEntityTypes()
        {
            var unselectEntities = EntityVisuals.SelectedInteractive.Where(e => !IsEntityTypeUsable(e)).ToList();

            if (MaximumSelectionCount < int.MaxValue)
            {
                var selectedEntities = EntityVisuals.SelectedInteractive.Where(IsEntityTypeUsable).ToList();

                if (selectedEntities.Count > MaximumSelectionCount)
                {
                    unselectEntities.AddRange(selectedEntities.Skip(MaximumSelectionCount));
                }
            }

            // No report is created when there is nothing to deselect.
            if (!unselectEntities.Any())
            {
                return;
            }

            // The report carries a singular title, a plural title and a description for the undo
            // entry.
            var report = new SelectEntitiesReport(Properties.Resources.DeselectUnsupportedElementUndoTitle, Properties.Resources.DeselectUnsupportedElementsUndoTitle, Properties.Resources.DeselectUnsupportedElementsUndoDescription, unselectEntities);
            ToggleEntitySelectionState(unselectEntities, report);
        }

        /// <summary>
        /// For each dimmed id, resets opacity to 1 on the visual's render elements and on all its
        /// path and perimeter visuals, then clears the list.
        /// </summary>
        public void RestoreDimmedEntityTypes(bool renderFrame = false)
        {
            if (!_dimmedEntities.Any())
            {
                return;
            }

            foreach (var guid in _dimmedEntities)
            {
                var visual = GetEntityVisual(guid);

                if (visual != null)
                {
                    foreach (var d in visual.RenderDescriptions)
                    {
                        d.Element.Opacity = 1f;
                    }

                    if (PathVisuals.TryGetValue(visual.Entity, out var pathVisuals))
                    {
                        pathVisuals.Values.ForEach(v => v.RenderDescriptions.ForEach(d => d.Element.Opacity = 1f));
                    }

                    if (PerimeterVisuals.TryGetValue(visual.Entity, out var perimeterVisuals))
                    {
                        perimeterVisuals.Values.ForEach(v => v.RenderDescriptions.ForEach(d => d.Element.Opacity = 1f));
                    }
                }
            }

            _dimmedEntities.Clear();

            if (renderFrame)
            {
                Canvas.Render();
            }
        }

        /// <summary>
        /// Restores any earlier dimming first, so repeated calls do not stack ids; then, for each
        /// unusable pattern entity, dims only the requested parts of its own visual but every
        /// render description of its path and perimeter visuals.
        /// </summary>
        public void DimUnusableEntityTypes(EntityVisualBuildOptions parts = EntityVisualBuildOptions.DynamicEntities, bool renderFrame = false)
        {
            RestoreDimmedEntityTypes();

            // Evaluated lazily, so IsEntityTypeUsable runs while the loop enumerates.
            var unusableEntities = EditingSource.EditablePattern.Entities.Where(e => !IsEntityTypeUsable(e));

            foreach (var entity in unusableEntities)
            {
                var visual = GetEntityVisual(entity);

                if (visual != null)
                {
                    var descriptions = visual.GetRenderDescriptions(parts).ToList();

                    if (PathVisuals.TryGetValue(entity, out var pathVisuals))
                    {
                        descriptions.AddRange(pathVisuals.SelectMany(p => p.Value.RenderDescriptions));
                    }

                    if (PerimeterVisuals.TryGetValue(entity, out var perimeterVisuals))
                    {
                        descriptions.AddRange(perimeterVisuals.SelectMany(p => p.Value.RenderDescriptions));
                    }

                    foreach (var d in descriptions)
                    {
                        d.Element.Opacity = DimmingOpacity;
                    }

                    // Only entities that have a visual are recorded, so restoring touches exactly
                    // what was dimmed.
                    _dimmedEntities.Add(entity.PersistentId);
                }
            }

            if (renderFrame)
            {
                Canvas.Render();
            }
        }

        /// <summary>
        /// Visuals that are not interactive keep their flags.
        /// </summary>
        public void SetSelectionFlags(SelectionVisibilityFlags flags)
        {
            foreach (var pair in EntityVisuals.Where(p => p.Value.IsInteractive))
            {
                pair.Value.IsSelectedFlags = flags;
            }
        }

        /// <summary>
        /// Returns null without a selected tool or a tool map; a tool with no layer in the map
        /// falls back to the reference layer.
        /// </summary>
        protected virtual Layer GetSelectedPlottingLayer()
        {
            if (_selectedPlottingTool == null || EditingSource.ToolMap == null)
            {
                return null;
            }

            return EditingSource.ToolMap.GetLayer(_selectedPlottingTool) ?? EditingSource.ReferenceLayer;
        }

        /// <summary>
        /// Writes the backing field directly, skipping the property's change notification and
        /// OnSelectedPlottingToolChanged, but still updates the reference and the item flags.
        /// </summary>
        private void SetInitialSelectedPlottingTool(Tool tool)
        {
            _selectedPlottingTool = tool;

            UpdateLastPlottingToolReference();
        }

        /// <summary>
        /// Fills AvailablePlottingTools and PlottingToolItems with tools whose process type fits
        /// entityType, ordered by process type. It then picks the initial tool: this tool's own
        /// LastPlottingToolReference if it fits, else lastToolReference if it fits, else the tool
        /// mapped to the reference layer.
        /// </summary>
        protected void GetAvailablePlottingTools(Type entityType, ToolReference lastToolReference)
        {
            var processTypes = ProcessTypeUtilities.GetProcessTypesByEntityType(entityType).ToList();

            AvailablePlottingTools = EditingSource.ToolCollection.Where(t => processTypes.Contains(t.ProcessType)).OrderBy(t => t.ProcessType).ToList().AsReadOnly();

            // Items come from the tool map, so each one pairs a layer key with its tool.
            PlottingToolItems = EditingSource.ToolMap.Where(p => processTypes.Contains(p.Value.ProcessType)).OrderBy(p => p.Value.ProcessType).Select(p => new PlottingToolItem(this, p.Key, p.Value)).ToList().AsReadOnly();

            var toolCollection = EditingSource.SettingsSource.ToolCollection;

            // The tool's own stored reference takes priority over the argument while its process
            // type is still offered.
            if (LastPlottingToolReference != null)
            {
                var lastSelectedTool = toolCollection.GetTool(LastPlottingToolReference);

                if (processTypes.Contains(lastSelectedTool.ProcessType))
                {
                    SetInitialSelectedPlottingTool(lastSelectedTool);
                    return;
                }
            }

            if (lastToolReference != null)
            {
                // A reference whose process type is not offered for this entity type falls back to
                // the reference layer's tool.
                if (!processTypes.Contains(lastToolReference.ProcessType))
                {
                    SetInitialSelectedPlottingTool(EditingSource.ToolMap[EditingSource.ReferenceLayer]);
                    return;
                }

                SetInitialSelectedPlottingTool(toolCollection.GetTool(lastToolReference));
            }
            else
            {
                SetInitialSelectedPlottingTool(EditingSource.ToolMap[EditingSource.ReferenceLayer]);
            }
        }

        /// <summary>
        /// A selection change rebuilds the preview and makes the accept command query CanAccept
        /// again.
        /// </summary>
        protected virtual void Editor_SelectedChanged(object sender, EventArgs e)
        {
            RebuildVisualPreview();
            AcceptCommand.RaiseCanExecuteChanged();
        }
        protected virtual void SelectionMarquee_Resizing(object sender, MarqueeResizeEventArgs e) { }
        /// <summary>
        /// Undo and redo both rebuild the preview from the restored state.
        /// </summary>
        protected virtual void UndoRedoManager_Redid(object sender, UndoRedoEventArgs e)
        {
            RebuildVisualPreview();
        }
        protected virtual void UndoRedoManager_Undid(object sender, UndoRedoEventArgs e)
        {
            RebuildVisualPreview();
        }

        public virtual SelectionAssistantConfiguration GetSelectionAssistantConfiguration() => null;

        public event EventHandler FocusRequested;
        /// <summary>
        /// Both overloads only raise FocusRequested; the second wraps its state argument in
        /// FocusTargetEventArgs.
        /// </summary>
        public virtual void Focus()
        {
            FocusRequested?.Invoke(this, EventArgs.Empty);
        }
        public virtual void Focus(object state)
        {
            FocusRequested?.Invoke(this, new FocusTargetEventArgs(state));
        }

        /// <summary>
        /// Sets visibility on all render descriptions, or only on the entity ones when asked.
        /// Geometry and notch points of unselected visuals are hidden, snap points are hidden when
        /// showing, and the id is added to or removed from _hiddenEntities; hiding twice stores the
        /// id twice.
        /// </summary>
        protected virtual void ChangeEntityVisibility(EntityVisual visual, bool isVisible, bool isChangingOnlyEntityDescriptions = false)
        {
            if (isChangingOnlyEntityDescriptions)
            {
                visual.EntityRenderDescriptions.ForEach(d => d.IsVisible = isVisible);
            }
            else
            {
                visual.RenderDescriptions.ForEach(d => d.IsVisible = isVisible);
            }

            if (!visual.IsSelected)
            {
                visual.GeometryPoints.ForEach(p => p.IsVisible = false);
                visual.NotchPoints.ForEach(p => p.IsVisible = false);
            }

            // Selection flags are applied again after the point visibility changes.
            visual.IsSelectedFlags = SelectionFlags;

            if (isVisible)
            {
                visual.SnapPoints.ForEach(p => p.IsVisible = false);
            }

            if (isVisible)
            {
                _hiddenEntities.Remove(visual.Entity.PersistentId);
            }
            else
            {
                _hiddenEntities.Add(visual.Entity.PersistentId);
            }
        }

        protected virtual void RestoreHiddenEntities(bool renderFrame = false)
        {
            if (!_hiddenEntities.Any())
            {
                return;
            }

            // Iterates a copy because ChangeEntityVisibility removes each id from _hiddenEntities
            // during the loop.
            foreach (var persistentId in _hiddenEntities.ToList())
            {
                var entityVisual = GetEntityVisual(persistentId);

                if (entityVisual != null)
                {
                    ChangeEntityVisibility(entityVisual, true);
                }
            }

            // Clearing also drops ids whose visual could not be found.
            _hiddenEntities.Clear();

            if (renderFrame)
            {
                Canvas.Render();
            }
        }

        /// <summary>
        /// Gathers the entity render descriptions of the visual and of any perimeter visuals, and
        /// hands the stroke change to the canvas as a LocalFunctionParameter, so it runs when the
        /// canvas processes the request.
        /// </summary>
        protected virtual void ChangeEntityStrokeWidth(Entity entity, bool enlargeStrokeWidth)
        {
            var visual = GetEntityVisual(entity);

            if (visual == null)
            {
                return;
            }

            // GetFunc is an iterator, so its descriptions are produced when they are read, not at
            // this line.
            var renderDescriptions = new RenderDescriptions(GetFunc());
            Canvas.RequestChanges(new LocalFunctionParameter(() => renderDescriptions.AllGeometry(SetGeometry)));

            IEnumerable<RenderDescription> GetFunc()
            {
                foreach (var d in visual.EntityRenderDescriptions)
                {
                    yield return d;
                }

                if (PerimeterVisuals.ContainsKey(entity))
                {
                    foreach (var d in PerimeterVisuals[entity].SelectMany(p => p.Value.EntityRenderDescriptions))
                    {
                        yield return d;
                    }
                }
            }

            // An enlarged stroke uses StrokeHighlightSize scaled from the element; a normal stroke
            // uses width 1 taken from the view.
            void SetGeometry(GeometryElement element)
            {
                if (enlargeStrokeWidth)
                {
                    element.StrokeWidth = StrokeHighlightSize;
                    element.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                }
                else
                {
                    element.StrokeWidth = 1f;
                    element.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromView;
                }
            }
        }

        /// <summary>
        /// Empty hook reached through Canvas_ChangesRequested for CreateVisualPreviewParameter.
        /// </summary>
        protected virtual void CreateVisualPreview(CreateVisualPreviewParameter parameter)
        {
        }

        /// <summary>
        /// Removes the preview group from the canvas by its key and clears the list; it returns
        /// early when the list holds no preview visuals.
        /// </summary>
        protected virtual void DestroyVisualPreview()
        {
            if (!_previewVisuals.Any())
            {
                return;
            }

            if (_previewCollectionKey != null)
            {
                Canvas.RemoveRenderDescriptions(_previewCollectionKey);
                _previewCollectionKey = null;
            }

            _previewVisuals.Clear();
        }

        /// <summary>
        /// Rebuilds from scratch: it destroys the old group, builds one semi-transparent visual per
        /// entity, adds path visuals for continuous entities that have a seam, and registers every
        /// render description under a new key.
        /// </summary>
        protected virtual void RebuildVisualPreview(RebuildVisualPreviewParameter parameter)
        {
            DestroyVisualPreview();

            foreach (var entity in parameter.Entities)
            {
                // Geometry points are requested only when the parameter's BuildOptions include
                // GeometryPoints.
                var entityVisual = new EntityVisual(Editor, parameter.DataSource.SettingsSource.PatternEditorSettings, parameter.DataSource.ToolMap, entity, parameter.BuildOptions, -1, false, parameter.BuildOptions.HasFlag(EntityVisualBuildOptions.GeometryPoints));
                entityVisual.EntityRenderDescriptions.ForEach(d => d.Element.Opacity = PreviewOpacity);
                entityVisual.IsSelectedFlags = SelectionFlags;

                // Per-point hiding runs only when a subclass turns on
                // CheckHidingVisualPreviewGeometryPoints.
                if (CheckHidingVisualPreviewGeometryPoints)
                {
                    foreach (var point in entityVisual.GeometryPoints)
                    {
                        if (ShouldVisualPreviewGeometryPointBeHidden(entity, point))
                        {
                            point.IsVisible = false;
                        }
                    }
                }

                _previewVisuals.Add(entityVisual);
            }

            // Seam path visuals are built without extra options or geometry points, and all of
            // their render descriptions get preview opacity, not only the entity ones.
            var seamEntities = parameter.Entities.Where(e => e is ContinuousEntity ce && ce.HasSeam).Cast<ContinuousEntity>().ToList();

            if (seamEntities.Any())
            {
                var seamEffections = seamEntities.GetPathEntities(new PerimeterPathOptions());
                
                foreach (var pathEntity in seamEffections.Path)
                {
                    var entityVisual = new EntityVisual(Editor, parameter.DataSource.SettingsSource.PatternEditorSettings, parameter.DataSource.ToolMap, pathEntity, EntityVisualBuildOptions.None, -1, false, false);
                    entityVisual.RenderDescriptions.ForEach(d => d.Element.Opacity = PreviewOpacity);
                    _previewVisuals.Add(entityVisual);
                }
            }

            // A new key object each time identifies exactly this batch for the next
            // DestroyVisualPreview.
            _previewCollectionKey = new object();

            Canvas.AddRenderDescriptions(_previewVisuals.SelectMany(v => v.RenderDescriptions), RenderDescriptionFlags.None, _previewCollectionKey);
        }

        protected virtual bool CheckHidingVisualPreviewGeometryPoints => false;

        protected virtual bool ShouldVisualPreviewGeometryPointBeHidden(Entity entity, GeometryPoint geometryPoint)
        {
            return false;
        }

        /// <summary>
        /// Routes preview requests by parameter type; other parameter types are ignored.
        /// </summary>
        protected virtual void Canvas_ChangesRequested(object sender, ChangesRequested e)
        {
            switch (e.Parameter)
            {
                case RebuildVisualPreviewParameter param:
                    RebuildVisualPreview(param);
                    break;
                case CreateVisualPreviewParameter param:
                    CreateVisualPreview(param);
                    break;
                case DestroyVisualPreviewParameter _:
                    DestroyVisualPreview();
                    break;
            }
        }

        protected virtual void Viewer_ViewChanged(object sender, EventArgs e)
        {
        }
        protected virtual void Viewer_PanningViewChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Detection after panning is deferred to Background priority on the dispatcher.
        /// </summary>
        protected virtual void Viewer_PanningEnded(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(() => SelectionAssistant.Detect()), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Read in Cleanup when the tool closes automatically.
        /// </summary>
        public ContextMenuOpeningMode ContextMenuOpeningMode { get; set; }

        protected virtual void View_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }
        protected virtual void View_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only a change from CommittingChanges to None matters: an automatically closing tool then
        /// requests closing as Accept, and any other tool rebuilds its preview.
        /// </summary>
        protected virtual void Editor_CurrentStateChanged(object sender, StateEventArgs e)
        {
            if (e.CurrentState is Quaneren.Presentation.Core.Editors.States.None)
            {
                if (e.PreviousState is Quaneren.Presentation.Core.Editors.States.CommittingChanges)
                {
                    if (IsAutomaticallyClosing)
                    {
                        OnCloseRequested(new CloseToolEventArgs(EditingToolClosedBy.Accept, false));
                    }
                    else
                    {
                        RebuildVisualPreview();
                    }
                }
            }
        }

        /// <summary>
        /// Marks each help item active when its Property equals the current modifier flags; items
        /// without a Property keep their state.
        /// </summary>
        protected virtual void Editor_CurrentModifierFlagsChanged(object sender, EventArgs e)
        {
            foreach (var item in HelpTextItems)
            {
                if (item is HelpTextItem helpTextItem && helpTextItem.Property != null)
                {
                    helpTextItem.IsActive = helpTextItem.Property.Equals(CurrentModifierFlags);
                }
            }
        }

        /// <summary>
        /// Focus returns to the view; automatically closing tools stop here, while others reapply
        /// selection flags and dim unusable entities again.
        /// </summary>
        protected virtual void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            View?.Focus();

            if (IsAutomaticallyClosing)
            {
                return;
            }

            SetSelectionFlags(SelectionFlags);
            DimUnusableEntityTypes();
        }

        protected virtual void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }

        /// <summary>
        /// Empty by default, though selection, undo/redo, commit and preview-toggle handlers all
        /// call it.
        /// </summary>
        protected virtual void RebuildVisualPreview()
        {
        }

        /// <summary>
        /// Turning the preview off while the original is hidden also turns the original back on, so
        /// one of the two always stays shown; for example, preview on and original off, then
        /// preview set off, ends with the original on. The preview is rebuilt after either change.
        /// </summary>
        public virtual bool IsShowingPreview
        {
            get => _isShowingPreview;
            set
            {
                Set(() => IsShowingPreview, ref _isShowingPreview, value);

                if (!value && !_isShowingOriginal)
                {
                    Set(() => IsShowingOriginal, ref _isShowingOriginal, true);
                }

                RebuildVisualPreview();
            }
        }

        public virtual Visibility IsShowingPreviewVisibility => Visibility.Visible;

        /// <summary>
        /// Mirrors IsShowingPreview: hiding the original while the preview is off turns the preview
        /// back on.
        /// </summary>
        public virtual bool IsShowingOriginal
        {
            get => _isShowingOriginal;
            set
            {
                Set(() => IsShowingOriginal, ref _isShowingOriginal, value);

                if (!value && !_isShowingPreview)
                {
                    Set(() => IsShowingPreview, ref _isShowingPreview, true);
                }

                RebuildVisualPreview();
            }
        }

        public virtual Visibility IsShowingOriginalVisibility => Visibility.Collapsed;

        /// <summary>
        /// Starts from the AutomaticallyClosing flag and decides whether a completed commit closes
        /// the tool.
        /// </summary>
        public bool IsAutomaticallyClosing
        {
            get => _isAutomaticallyClosing;
            set => Set(() => IsAutomaticallyClosing, ref _isAutomaticallyClosing, value);
        }

        public virtual Visibility IsAutomaticallyClosingVisibility => Visibility.Visible;

        /// <summary>
        /// Escape cancels and is marked handled, and Enter accepts only when CanAccept is true.
        /// Ctrl+Z and Ctrl+Y undo and redo without marking the event handled.
        /// </summary>
        protected virtual void KeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    Cancel();
                    e.Handled = true;
                    break;

                case Key.Enter:
                    if (CanAccept())
                    {
                        Accept();
                        e.Handled = true;
                    }
                    break;

                case Key.Z:
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        UndoRedoManager.Undo();
                    }
                    break;

                case Key.Y:
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        UndoRedoManager.Redo();
                    }
                    break;
            }
        }

        /// <summary>
        /// Created on first use and then reused.
        /// </summary>
        RelayCommand<KeyEventArgs> _keyDownCommand;
        public RelayCommand<KeyEventArgs> KeyDownCommand => _keyDownCommand ?? (_keyDownCommand = new RelayCommand<KeyEventArgs>(KeyDown));

        /// <summary>
        /// A new KeyProfile is yielded on each enumeration.
        /// </summary>
        public IEnumerable<Profile> AcceptProfiles
        {
            get
            {
                yield return new KeyProfile("Accept", Key.Enter, KeyState.Down);
            }
        }

        protected abstract void Accept(ProfileData data = null);

        RelayCommand _acceptCommand;
        /// <summary>
        /// Wires CanAccept as the command's can-execute check, which Editor_SelectedChanged
        /// re-queries through RaiseCanExecuteChanged.
        /// </summary>
        public RelayCommand AcceptCommand => _acceptCommand ?? (_acceptCommand = new RelayCommand(() => Accept(), CanAccept));

        protected abstract bool CanAccept();

        /// <summary>
        /// Raises CloseRequested as Cancel unless pseudo-clipboard entities exist and a
        /// ClearPseudoClipboard action is installed, in which case the tool stays open. A key event
        /// carried in data is marked handled either way.
        /// </summary>
        public virtual void Cancel(ProfileData data = null)
        {
            if (!PseudoClipboardEntities.Any() || !_localActions.ContainsKey(typeof(ClearPseudoClipboard)))
            {
                CloseRequested?.Invoke(this, new CloseToolEventArgs(EditingToolClosedBy.Cancel, false));
            }

            if (data?.EventArgs is KeyEventArgs keyEventArgs)
            {
                keyEventArgs.Handled = true;
            }
        }

        public IEnumerable<Profile> CancelProfiles
        {
            get
            {
                yield return new KeyProfile("Cancel", Key.Escape, KeyState.Down);
            }
        }

        public event EventHandler<CloseToolEventArgs> CloseRequested;

        /// <summary>
        /// A null argument becomes a close with Unknown origin.
        /// </summary>
        protected virtual void OnCloseRequested(CloseToolEventArgs e)
        {
            CloseRequested?.Invoke(this, e ?? new CloseToolEventArgs(EditingToolClosedBy.Unknown, false));
        }

        RelayCommand<CloseToolEventArgs> _closeCommand;
        public RelayCommand<CloseToolEventArgs> CloseCommand => _closeCommand ?? (_closeCommand = new RelayCommand<CloseToolEventArgs>(OnCloseRequested));

        public virtual bool IsScrollingEnabled => true;

        public IPresentationSettingsSource SettingsSource => EditingSource.SettingsSource;

        /// <summary>
        /// Null gives an empty string, and numbers use the invariant culture; for example, 1.5
        /// gives "1.5" whatever the current locale.
        /// </summary>
        protected string GetInvariantString(double? value)
        {
            return value?.ToString(CultureInfo.InvariantCulture) ?? "";
        }

        /// <summary>
        /// Parses with the invariant number format, matching GetInvariantString.
        /// </summary>
        protected bool TryParseInvariantString(string value, out double result)
        {
            return DoubleExtensions.TryParse(value, NumberFormatInfo.InvariantInfo, out result);
        }

        /// <summary>
        /// Goes through the property setter, so change notification and
        /// OnSelectedPlottingToolChanged run, unlike SetInitialSelectedPlottingTool.
        /// </summary>
        public void AssignPlottingTool(PlottingToolItem toolItem)
        {
            SelectedPlottingTool = toolItem.Tool;
        }

        public virtual void UpdateFromContextMenuClose() { }
    }
}
