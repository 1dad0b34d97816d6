/*
 * Hosts the pattern editing surface: a templated WPF control that links an editing source, a
 * rendering canvas, undo/redo and a fixed set of input actions and editing features. The
 * constructor builds the action and feature tables, registers each action's input profiles and
 * creates the selection, marquee, guide, snap and centre-point helpers. Choosing an EditingSource
 * wires tool input and settings. A settings change recomputes point sizes and rebuilds visuals.
 * RebuildVisuals empties the entity, path and perimeter dictionaries and queues a rebuild request
 * on the canvas, using a cancellation token that is replaced on every new build. Undo/redo tasks
 * switch the editor into UndoingChanges until they finish, and Cleanup tears everything down
 * through the canvas's queue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Text;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Parameters;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Features;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Tracing;
using Quaneren.Presentation.Pattern.Visuals;
using GalaSoft.MvvmLight.CommandWpf;
using RebuildBrushesParameter = Quaneren.Presentation.Pattern.Parameters.RebuildBrushesParameter;

namespace Quaneren.Presentation.Pattern
{
    [TemplatePart(Name = "PART_View", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Canvas", Type = typeof(Quaneren.Presentation.Core.Rendering.Canvas))]
    [TemplatePart(Name = "PART_Overlay", Type = typeof(System.Windows.Controls.Canvas))]
    [TemplatePart(Name = "PART_Origin", Type = typeof(System.Windows.Controls.Canvas))]
    public partial class PatternEditor : Control, IEditor, IPatternEditor, IResourceLifetimeManager, IGeometryCacheSource, IPanelContentHost
    {
        /// <summary>
        /// Overrides the default style key so the control's default template is found by this type,
        /// which is where the PART_ elements named in the attributes come from.
        /// </summary>
        static PatternEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(PatternEditor),
                new FrameworkPropertyMetadata(typeof(PatternEditor)));
        }

        #region Dependency properties

        /// <summary>
        /// Default zoom factor is 1.5. A change is forwarded to Canvas.ZoomFactorConstant only
        /// while a Canvas exists; a value set before that is not pushed by this callback.
        /// </summary>
        public static readonly DependencyProperty ZoomFactorProperty =
            DependencyProperty.Register(
                "ZoomFactor",
                typeof(float),
                typeof(PatternEditor),
                new PropertyMetadata(1.5f, OnZoomFactorPropertyChanged));

        /// <summary>
        /// Defaults to false; each change is copied to Canvas.InvertZoomDirection when a Canvas
        /// exists.
        /// </summary>
        public static readonly DependencyProperty InvertZoomDirectionProperty =
            DependencyProperty.Register(
                "InvertZoomDirection",
                typeof(bool),
                typeof(PatternEditor),
                new PropertyMetadata(false, OnInvertZoomDirectionPropertyChanged));

        public static readonly DependencyProperty CanvasStatisticsProperty =
            DependencyProperty.Register(
                "CanvasStatistics",
                typeof(CanvasStatistics),
                typeof(PatternEditor),
                new PropertyMetadata(null, OnCanvasStatisticsChanged));

        /// <summary>
        /// Does nothing while the canvas has not been created yet, so statistics assigned earlier
        /// reach the canvas only if something assigns them again later.
        /// </summary>
        private void OnCanvasStatisticsChanged()
        {
            if (Canvas == null)
            {
                return;
            }
            Canvas.Statistics = CanvasStatistics;
        }

        private void OnZoomFactorPropertyChanged(float zoomFactor)
        {
            if (Canvas != null)
            {
                Canvas.ZoomFactorConstant = zoomFactor;
            }
        }

        /// <summary>
        /// The static callback casts the sender to this control and unboxes the new value as a
        /// float before calling the instance handler.
        /// </summary>
        private static void OnZoomFactorPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PatternEditor) d).OnZoomFactorPropertyChanged((float) e.NewValue);
        }

        public float ZoomFactor
        {
            get { return (float) GetValue(ZoomFactorProperty); }
            set { SetValue(ZoomFactorProperty, value); }
        }

        private void OnInvertZoomDirectionPropertyChanged(bool invertZoomDirection)
        {
            if (Canvas != null)
            {
                Canvas.InvertZoomDirection = invertZoomDirection;
            }
        }

        private static void OnInvertZoomDirectionPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PatternEditor) d).OnInvertZoomDirectionPropertyChanged((bool) e.NewValue);
        }

        public bool InvertZoomDirection
        {
            get { return (bool) GetValue(InvertZoomDirectionProperty); }
            set { SetValue(InvertZoomDirectionProperty, value); }
        }

        private static void OnCanvasStatisticsChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PatternEditor) d).OnCanvasStatisticsChanged();
        }

        public CanvasStatistics CanvasStatistics
        {
            get { return (CanvasStatistics) GetValue(CanvasStatisticsProperty); }
            set { SetValue(CanvasStatisticsProperty, value); }
        }
        public System.Windows.Controls.Canvas Overlay { get; private set; }

        /// <summary>
        /// Backing field for the lazily created background photo editor.
        /// </summary>
        private BackgroundPhotoEditor _backgroundPhotoEditor = null;
        /// <summary>
        /// Returns null while there is no instance and EditingSource is null. Otherwise it creates
        /// one instance on first read and returns that same instance afterwards.
        /// </summary>
        public BackgroundPhotoEditor BackgroundPhotoEditor
        {
            get
            {
                if (_backgroundPhotoEditor != null)
                {
                    return _backgroundPhotoEditor;
                }
                if (EditingSource == null)
                {
                    return null;
                }
                return _backgroundPhotoEditor ?? (_backgroundPhotoEditor = new BackgroundPhotoEditor(this));
            }
        }
        /// <summary>
        /// The four helpers below are get-only and are assigned once in the constructor.
        /// </summary>
        public BrokenPerimeterVisual BrokenPerimeterVisual { get; }
        public DetectionAreaMarquee DetectionAreaMarquee { get; }
        public CenterPoint SelectionCenterPoint { get; }
        public SnapController SnapController { get; }

        /// <summary>
        /// The token from this source goes into the data source of each rebuild.
        /// CancelVisualBuilding replaces it every time, so only the most recent rebuild holds an
        /// uncancelled token.
        /// </summary>
        private CancellationTokenSource _visualBuildingCts = new CancellationTokenSource();
        /// <summary>
        /// Each replacement source is built with this span, so it cancels itself five minutes after
        /// creation even if nothing calls Cancel.
        /// </summary>
        private readonly TimeSpan _visualBuildingTimeSpan = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Order matters: the old source is cancelled first, which stops any build still holding
        /// its token, and a fresh source is created afterwards for the next build. The
        /// null-conditional covers the field being null.
        /// </summary>
        private void CancelVisualBuilding()
        {
            _visualBuildingCts?.Cancel();
            _visualBuildingCts = new CancellationTokenSource(_visualBuildingTimeSpan);
        }

        /// <summary>
        /// Only the switch to false acts: it cancels any build in progress. Switching back to true
        /// cancels nothing and does not start a rebuild.
        /// </summary>
        private void OnIsBuildingVisualsChanged(bool value)
        {
            if (value)
            {
                return;
            }
            CancelVisualBuilding();
        }

        private static void OnIsBuildingVisualsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PatternEditor)d).OnIsBuildingVisualsChanged((bool)e.NewValue);
        }

        /// <summary>
        /// Defaults to true, so RebuildVisuals is allowed from the start unless a binding turns it
        /// off.
        /// </summary>
        public static readonly DependencyProperty IsBuildingVisualsProperty =
            DependencyProperty.Register(
                "IsBuildingVisuals",
                typeof(bool),
                typeof(PatternEditor),
                new PropertyMetadata(true, OnIsBuildingVisualsChanged));

        public bool IsBuildingVisuals
        {
            get { return (bool)GetValue(IsBuildingVisualsProperty); }
            set { SetValue(IsBuildingVisualsProperty, value); }
        }

        /// <summary>
        /// Returns without a request when the editing source has no tool map. If Canvas is null, no
        /// request is made either. Otherwise the canvas is asked to rebuild brushes from the
        /// current tool collection.
        /// </summary>
        public void RebuildBrushes()
        {
            if (EditingSource.ToolMap == null)
            {
                return;
            }
            Canvas?.RequestChanges(new RebuildBrushesParameter(EditingSource.ToolCollection));
        }

        /// <summary>
        /// Bundles the editing source's pattern, tools, tool map, reference layer and settings with
        /// this editor's group result and selection states. A missing token becomes
        /// CancellationToken.None, and a data source built with that token cannot be cancelled.
        /// </summary>
        public EntityVisualDataSource GetVisualDataSource(CancellationToken? cancellationToken = null)
        {
            return new EntityVisualDataSource(
                pattern: EditingSource.EditablePattern,
                toolCollection: EditingSource.ToolCollection,
                toolMap: EditingSource.ToolMap,
                referenceLayer: EditingSource.ReferenceLayer,
                entityGroupResult: EntityGroupResult,
                entitySelectionStates: EntitySelectionStates,
                settingsSource: EditingSource.SettingsSource,
                cancellationToken: cancellationToken ?? CancellationToken.None);
        }

        /// <summary>
        /// The interface version always passes false for overrideUndoRedoCleanupCheck, so calls
        /// made through IPatternEditor are skipped while an undo or redo is running.
        /// </summary>
        void IPatternEditor.RebuildVisuals(bool zoomAll) => RebuildVisuals(zoomAll);

        /// <summary>
        /// Silently does nothing without a render target, without an EntityGroupResult, or while
        /// IsBuildingVisuals is false. zoomAll is passed through to the canvas request.
        /// </summary>
        public void RebuildVisuals(bool zoomAll = false, bool overrideUndoRedoCleanupCheck = false)
        {
            if (
                Canvas?.RenderTarget == null ||
                EntityGroupResult == null ||
                !IsBuildingVisuals)
            {
                return;
            }
            // While an undo or redo task is running the state is UndoingChanges, and the
            // completion handler calls RebuildVisuals itself once the task finishes, so building
            // here would only be discarded, unless the caller overrides this check.
            if (!overrideUndoRedoCleanupCheck && CurrentState is UndoingChanges)
            {
                return;
            }
            // Cancelling first stops a build still running from an earlier call and gives this
            // build's data source a fresh token.
            CancelVisualBuilding();
            try
            {
                // The parameter is built from the current dictionaries and the fresh token. The
                // three dictionaries are then emptied, and only after that is the request queued
                // on the canvas.
                var parameter = new RebuildVisualsParameter(
                    dataSource: GetVisualDataSource(_visualBuildingCts.Token),
                    entities: EntityVisuals,
                    paths: PathVisuals,
                    perimeter: PerimeterVisuals,
                    zoomAll: zoomAll);
                EntityVisuals.Clear();
                PathVisuals.Clear();
                PerimeterVisuals.Clear();
                Canvas.RequestChanges(parameter);
            }
            catch { }
        }

        /// <summary>
        /// Unlike RebuildVisuals, this ignores IsBuildingVisuals and the undo state and cancels no
        /// running build. It needs only a render target. It hands the current dictionaries to the
        /// clear request, empties them, then queues the request.
        /// </summary>
        public void ClearVisuals()
        {
            if (Canvas?.RenderTarget == null)
            {
                return;
            }
            var parameter = new ClearVisualsParameter(EntityVisuals, PathVisuals, PerimeterVisuals);
            EntityVisuals.Clear();
            PathVisuals.Clear();
            PerimeterVisuals.Clear();
            Canvas.RequestChanges(parameter);
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException if the settings object is not a
        /// PatternEditorSettings. Sizes are scaled by the DPI factor: Medium at 1.5 pixels per dip
        /// gives 4.5 × 1.5 = 6.75 for the point and 2 × 1.5 = 3 for the selection size. A PointSize
        /// outside the three cases throws.
        /// </summary>
        private void UpdateFromSettings(IPresentationSettingsSource source)
        {
            var settings = (PatternEditorSettings) source.PatternEditorSettings;
            switch (settings.PointSize)
            {
                case PointSize.Small:
                    GeometryPointSize = 3.5f * (float)DpiScale.PixelsPerDip;
                    GeometryPointSelectionSize = 1.5f * (float)DpiScale.PixelsPerDip;
                    break;
                case PointSize.Medium:
                    GeometryPointSize = 4.5f * (float)DpiScale.PixelsPerDip;
                    GeometryPointSelectionSize = 2f * (float)DpiScale.PixelsPerDip;
                    break;
                case PointSize.Large:
                    GeometryPointSize = 5.5f * (float)DpiScale.PixelsPerDip;
                    GeometryPointSelectionSize = 3f * (float)DpiScale.PixelsPerDip;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The sender must be an IPresentationSettingsSource, or the cast throws. Sizes are updated
        /// before the rebuild so the new visuals use them, and the rebuild passes zoomAll = true.
        /// </summary>
        private void SettingsSource_SettingsChanged(
            object sender, EventArgs e)
        {
            var settingsSource = (IPresentationSettingsSource) sender;
            UpdateFromSettings(settingsSource);
            RebuildVisuals(true);
        }

        /// <summary>
        /// A null source throws, so EditingSource cannot be cleared back to null once the control
        /// is in use. The handler is added to the new settings source and removed from an earlier
        /// one.
        /// </summary>
        private void OnEditingSourceChanged(IPatternEditingSource newSource)
        {
            if (newSource == null)
            {
                throw new ArgumentNullException(nameof(newSource));
            }
            // The new source must also implement IToolInputSource, or this cast throws before
            // settings are read or the handler is attached.
            InputEventManager.ToolInputSource = (IToolInputSource) newSource;
            UpdateFromSettings(newSource.SettingsSource);
            newSource.SettingsSource.SettingsChanged +=
                SettingsSource_SettingsChanged;
        }

        /// <summary>
        /// Detaches the handler from the old source's settings before the instance handler attaches
        /// it to the new one. This keeps a replaced source from triggering rebuilds here and avoids
        /// a double subscription when the same settings source is reused.
        /// </summary>
        private static void OnEditingSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldSource = e.OldValue as IPatternEditingSource;
            if (oldSource?.SettingsSource != null)
            {
                oldSource.SettingsSource.SettingsChanged -= ((PatternEditor) sender).SettingsSource_SettingsChanged;
            }
            ((PatternEditor) sender).OnEditingSourceChanged(e.NewValue as IPatternEditingSource);
        }

        /// <summary>
        /// Starts as null. The change callback runs only when a value is assigned.
        /// </summary>
        public static readonly DependencyProperty EditingSourceProperty =
            DependencyProperty.Register(
                "EditingSource",
                typeof(IPatternEditingSource),
                typeof(PatternEditor),
                new PropertyMetadata(null, OnEditingSourceChanged));

        public IPatternEditingSource EditingSource
        {
            get { return (IPatternEditingSource) GetValue(EditingSourceProperty); }
            set { SetValue(EditingSourceProperty, value); }
        }

        #endregion

        #region Properties from IPatternEditor

        /// <summary>
        /// The editor starts in the None state.
        /// </summary>
        private Core.Editors.State _currentState = new Core.Editors.States.None();
        public InputEventManager InputEventManager { get; } = new InputEventManager();
        public PatternBrushes Brushes { get; private set; }
        public WordGeometryDictionary WordGeometryDictionary { get; } = new WordGeometryDictionary();
        public EntityVisualDictionary EntityVisuals { get; private set; } = new EntityVisualDictionary();
        public EntityVisualSourceDictionary PathVisuals { get; private set; } = new EntityVisualSourceDictionary();
        public EntityVisualSourceDictionary PerimeterVisuals { get; private set; } = new EntityVisualSourceDictionary();
        public EntityGroupResult EntityGroupResult { get; set; }

        /// <summary>
        /// Holds relic entity visuals, kept separately from the entity visual dictionary.
        /// </summary>
        private readonly List<EntityVisual> _relicEntities = new List<EntityVisual>();

        /// <summary>
        /// Keyed by entity Guid and passed into every visual data source, so rebuilt visuals
        /// reflect these selection flags.
        /// </summary>
        public Dictionary<Guid, bool> EntitySelectionStates { get; set; } = new Dictionary<Guid, bool>();
        /// <summary>
        /// int.MaxValue by default, so this property sets no practical limit unless it is changed.
        /// </summary>
        public int MaximumSelectionCount { get; set; } = int.MaxValue;

        public SelectionAssistant SelectionAssistant { get; }

        public Func<Entity, bool> SelectionFilterFunction { get; set; }
        public Func<IEnumerable<Entity>, IEnumerable<Entity>>
            SelectionFilterFunctionForMarquee { get; set; }

        /// <summary>
        /// Accepts every interactive point; it is installed as the selection assistant's filter in
        /// the constructor.
        /// </summary>
        public static bool DefaultClosestInteractivePointFilter(IInteractivePoint point)
        {
            return true;
        }

        /// <summary>
        /// Entering UndoingChanges makes RebuildVisuals return early until the task completes,
        /// unless a caller overrides that check.
        /// </summary>
        private void UndoManager_SelectedReportTaskStarted(object sender, EventArgs e)
        {
            CurrentState = new UndoingChanges();
        }

        /// <summary>
        /// Idle runs before the rebuild, and the rebuild goes ahead only if the state is no longer
        /// UndoingChanges by then. Resetting the selection assistant first clears selection state
        /// left over from before the undo or redo.
        /// </summary>
        private void UndoManager_SelectedReportTaskCompleted(object sender, EventArgs e)
        {
            Idle();
            SelectionAssistant.Reset();
            RebuildVisuals();
        }

        /// <summary>
        /// Creates a manager and subscribes both task handlers, so a lazily created manager behaves
        /// like one assigned through the setter.
        /// </summary>
        private Manager GetUndoManager()
        {
            var undoManager = new Manager(-1);
            undoManager.SelectedReportTaskStarted += UndoManager_SelectedReportTaskStarted;
            undoManager.SelectedReportTaskCompleted += UndoManager_SelectedReportTaskCompleted;
            return undoManager;
        }

        private Manager _undoManager;
        /// <summary>
        /// The getter creates and subscribes a manager on first use. The setter unsubscribes the
        /// previous manager before storing the new one. The value must not be null, because the
        /// subscription lines dereference it.
        /// </summary>
        public Manager UndoRedoManager
        {
            get { return _undoManager ?? (_undoManager = GetUndoManager()); }
            set
            {
                if (_undoManager != null)
                {
                    _undoManager.SelectedReportTaskStarted -= UndoManager_SelectedReportTaskStarted;
                    _undoManager.SelectedReportTaskCompleted -= UndoManager_SelectedReportTaskCompleted;
                }
                _undoManager = value;
                _undoManager.SelectedReportTaskStarted += UndoManager_SelectedReportTaskStarted;
                _undoManager.SelectedReportTaskCompleted += UndoManager_SelectedReportTaskCompleted;
            }
        }

        #endregion

        /// <summary>
        /// Defaults to true.
        /// </summary>
        public bool IsRefreshingPanelContentAllowed { get; set; } = true;

        #region Constructors

        public PatternEditor()
        {
            // Only the ZoomIn and ZoomOut actions receive this list of state types.
            Type[] zoomableStateTypes =
            {
                typeof (Measuring),
                typeof(SnapCursor),
                typeof(States.DragGeometryPoints),
                typeof(States.DragGeometryPointsAlongAxis),
                typeof(States.DragGeometryPointsWithScaling),
                typeof(States.DragGeometryPointsAlongAxisWithScaling),
                typeof(States.SnapGeometryPoints),
                typeof(States.SnapGeometryPointsWithScaling),
            };
            // Actions are keyed by their runtime type, so a second instance of the same class
            // would make ToDictionary throw ArgumentException. Lookups elsewhere go by action
            // class.
            GlobalActions = new ReadOnlyDictionary<Type, Action>(
                new Action[]
                {
                    new EnableModifierFlagAlt(this),
                    new EnableModifierFlagCtrl(this),
                    new EnableModifierFlagShift(this),
                    new DisableModifierFlagAlt(this),
                    new DisableModifierFlagCtrl(this),
                    new DisableModifierFlagShift(this),
                    new ZoomIn(this, zoomableStateTypes),
                    new ZoomInEntitiesImporting(this),
                    new ZoomOut(this, zoomableStateTypes),
                    new ZoomOutEntitiesImporting(this),
                    new ZoomAll(this),
                    new ZoomBackgroundPhoto(this),
                    new ZoomSelectedEntities(this),
                    new EnablePanning(this),
                    new DisablePanning(this),
                    new Actions.Pan(this),
                    new FocusContent(this),
                    new Undo(this),
                    new Redo(this),
                    new ActivateEditingTool(this),
                    new AssignPlottingTool(this),
                    new ClearRelicEntities(this),
                    new ShowSearchPanel(this),
                    new RemoveGuides(this),
                    new ToggleGrid(this),
                    new ToggleGridLabels(this),
                    new ToggleGridSnapping(this),
                    new IncreaseGridDensity(this),
                    new DecreaseGridDensity(this),
                }.ToDictionary(a => a.GetType()));
            // Every profile of every action is registered with the input profile manager and bound
            // to that action's Execute. An action with several profiles is registered once for
            // each of them.
            foreach (var keyValuePair in GlobalActions)
            {
                Action action = keyValuePair.Value;
                foreach (var profile in action.Profiles)
                {
                    InputEventManager.ProfileManager.AddProfile(profile, action.Execute);
                }
            }
            // Features are keyed by runtime type in the same way as actions, so each feature class
            // can appear only once.
            Features = new ReadOnlyDictionary<Type, Feature>(
                new Feature[]
                {
                    new Pattern.Features.OpenGeometry(this),
                    new Pattern.Features.CloseGeometry(this),
                    new ConvertToPoly(this),
                    new ConvertToSpline(this),
                    new Pattern.Features.CombineEntities(this),
                    new Pattern.Features.GroupEntities(this),
                    new Pattern.Features.UngroupEntities(this),
                    new Pattern.Features.SetEntityAsPrimaryAlignment(this),
                    new Pattern.Features.SetEntityAsSecondaryAlignment(this),
                    new Pattern.Features.ClearEntityAlignment(this),
                    new ApplySeamPresetToEntities(this),
                    new Pattern.Features.ConvertSeamToEntities(this),
                    new RemoveSeamFromEntities(this),
                    new Pattern.Features.ReverseEntities(this),
                    new FlipHorizontal(this),
                    new FlipVertical(this),
                    new Pattern.Features.CutEntities(this),
                    new Pattern.Features.CopyEntities(this),
                    new Pattern.Features.PasteEntities(this),
                    new ImportEntities(this),
                    new SetEntityAsFiducial(this),
                    new SetEntityAsMasterFiducial(this),
                    new ClearEntityAsFiducial(this),
                    new SelectOverlappingEntities(this),
                }.ToDictionary(f => f.GetType()));
            // Created with a default configuration, and its point filter is then set to accept
            // every point.
            SelectionAssistant = new SelectionAssistant(this,
                                                        new SelectionAssistantConfiguration());
            SelectionAssistant.ClosestInteractivePointFilter = DefaultClosestInteractivePointFilter;
            SelectionMarquee = new RectangularSelectionMarquee(this);
            DetectionAreaMarquee = new DetectionAreaMarquee(this);
            Guides = new Quaneren.Presentation.Pattern.Visuals.GuideVisualCollection(this);
            BrokenPerimeterVisual = new BrokenPerimeterVisual(this);
            SelectionCenterPoint = new CenterPoint(this);
            SnapController = new SnapController(this);
            // Reads the installed font family names, sorts them and stores them as a read-only
            // list. The font collection is disposed once the names are copied out.
            using (var fontCollection = new InstalledFontCollection())
            {
                FontFamilyNames =
                    fontCollection.Families
                        .Select(f => f.Name)
                        .OrderBy(n => n)
                        .ToList()
                        .AsReadOnly();
            }
            // Subscribed here and removed again in Cleanup.
            ChangesCompleted += PatternEditor_ChangesCompleted;
        }

        #endregion

        /// <summary>
        /// Teardown order: cancel any build, unsubscribe events, clean up the helpers and clear all
        /// bindings. Next, queue on the canvas a default spatial-grid request, then a function that
        /// disposes the visual dictionaries and caches, then a dispatch that clears template parts
        /// and the undo history, and finally stop the render thread. When Canvas is null, none of
        /// the canvas-queued steps run.
        /// </summary>
        public void Cleanup()
        {
            CancelVisualBuilding();
            ChangesCompleted -= PatternEditor_ChangesCompleted;
            if (EditingSource?.SettingsSource != null)
            {
                EditingSource.SettingsSource.SettingsChanged -= SettingsSource_SettingsChanged;
            }
            SelectionAssistant.Cleanup();
            DetectionAreaMarquee.Cleanup();
            BindingOperations.ClearAllBindings((DependencyObject)this);
            BackgroundPhotoEditor?.Cleanup();
            SnapController.Cleanup();
            Canvas?.RequestChanges(new BuildSpatialGridVisualParameter<Entity>());
            Canvas?.RequestChanges(new LocalFunctionParameter(() =>
            {
                EntityVisuals.Dispose();
                PathVisuals.Dispose();
                PerimeterVisuals.Dispose();
                SnapPointGeometryCache?.Dispose();
                WordGeometryDictionary.Cleanup();
            }));
            Canvas?.QueueDispatch(() =>
            {
                ClearTemplateParts();
                UndoRedoManager.ClearAll();
            });
            Canvas?.StopRenderThread();
        }

        public ReadOnlyDictionary<Type, Action> GlobalActions { get; }

        public ReadOnlyDictionary<Type, Feature> Features { get; }

        public FrameworkElement View { get; private set; }

        public Quaneren.Presentation.Core.Rendering.Canvas Canvas { get; private set; }

        public System.Windows.Controls.Canvas Origin { get; private set; }

        /// <summary>
        /// Uses the canvas's DPI when a canvas exists, and otherwise asks the visual tree for this
        /// control's DPI.
        /// </summary>
        public DpiScale DpiScale => Canvas?.DpiScale ?? VisualTreeHelper.GetDpi(this);

        private bool _isSpatialGridShowing;
        private Core.Editors.SpatialGridVisual<Entity> _spatialGridVisual;

        private ModifierFlags _currentModifierFlags;

        private object _interactiveObjectClicked;

        /// <summary>
        /// Defaults to false, with a change callback.
        /// </summary>
        public static readonly DependencyProperty IsCursorInformationVisibleProperty =
            DependencyProperty.Register("IsCursorInformationVisible", typeof(bool), typeof(PatternEditor),
                                        new PropertyMetadata(false, OnIsCursorInformationVisiblePropertyChanged));

        public static readonly DependencyProperty CursorInformationTextProperty =
            DependencyProperty.Register("CursorInformationText", typeof(string), typeof(PatternEditor),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Both cursor information offsets default to 12.
        /// </summary>
        public static readonly DependencyProperty CursorInformationOffsetXProperty =
            DependencyProperty.Register("CursorInformationOffsetX", typeof(double), typeof(PatternEditor),
                                        new PropertyMetadata(12d));

        public static readonly DependencyProperty CursorInformationOffsetYProperty =
            DependencyProperty.Register("CursorInformationOffsetY", typeof(double), typeof(PatternEditor),
                                        new PropertyMetadata(12d));

        /// <summary>
        /// The origin is shown by default, and changes go through IsShowingOriginPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty
            IsShowingOriginProperty =
            DependencyProperty.Register(
                nameof(IsShowingOrigin),
                typeof(bool),
                typeof(PatternEditor),
                new PropertyMetadata(true, IsShowingOriginPropertyChanged));

        public static readonly DependencyProperty OriginLineStrokeBrushProperty =
            DependencyProperty.Register("OriginLineStrokeBrush", typeof(System.Windows.Media.Brush), typeof(PatternEditor), new PropertyMetadata(null));

        /// <summary>
        /// Grid snapping defaults to true.
        /// </summary>
        public static readonly DependencyProperty IsSnappingToGridProperty =
            DependencyProperty.Register("IsSnappingToGrid", typeof(bool), typeof(PatternEditor), new PropertyMetadata(true));

        private const double DefaultBoundsSize = 18;
        private const float RelicVisualOpacity = 0.5f;
        private const string DefaultContextMenuResourceName = "PatternEditorDefaultContextMenu";
        /// <summary>
        /// The smallest marquee rectangle size, as a constant of 1.0.
        /// </summary>
        private const double MinimumMarqueeRectangleSize = 1.0;
        private Quaneren.Core.ObservableObject _panelContent;
        private PanelContentDockingState _panelContentDockingState;
        /// <summary>
        /// Guid.Empty until the setter is called.
        /// </summary>
        public System.Guid PseudoClipboardPatternId { get; private set; } = Guid.Empty;
        private readonly List<Entity> _pseudoClipboardEntities = new List<Entity>();
        /// <summary>
        /// Panel content docks on the right by default.
        /// </summary>
        private Dock _panelContentDockingSide = System.Windows.Controls.Dock.Right;
        private RelayCommand _toggleSpatialGridCommand;
        private RelayCommand<Type> _activateFeatureCommand;
        private RelayCommand<Type> _showPreviewCommand;
        private RelayCommand<Type> _hidePreviewCommand;
        private RelayCommand _contextMenuOpenedCommand;
        private RelayCommand _contextMenuClosedCommand;
    }
}
