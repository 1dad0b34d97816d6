/*
 * Hosts an editable view of a project's patterns on a render canvas. It builds one visual per
 * pattern in parallel, keeps them in a dictionary, indexes them in a spatial grid, and drives
 * selection, zoom, brushes, plotting tools and context-menu state. Each edit runs through the
 * undo/redo manager as a paired do/undo action: the action updates the project model, then posts a
 * parameter to the canvas with RequestChanges or RequestInitial. The canvas handlers build visuals
 * away from the UI and hand results back through Dispatcher.Invoke. While such a build is pending,
 * PreventExecutionFrom blocks further undo/redo from this editor until a handler calls
 * PermitExecutionFrom. CurrentState holds the interaction mode and controls mouse capture and
 * continuous rendering.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Parameters;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Core.Utilities;
using Quaneren.Presentation.Project.Actions;
using Quaneren.Presentation.Project.Parameters;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Quaneren.Core.CallabexDiscovery;
using Canvas = Quaneren.Presentation.Core.Rendering.Canvas;

namespace Quaneren.Presentation.Project
{
    /// <summary>
    /// The three named parts are required: GetTemplatePart throws when OnApplyTemplate cannot find
    /// one of them with the declared type.
    /// </summary>
    [TemplatePart(Name = "PART_View", Type = typeof(Border))]
    [TemplatePart(Name = "PART_Canvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_Overlay", Type = typeof(System.Windows.Controls.Canvas))]
    public class ProjectEditor : Control, Core.IProjectEditor, IEditor, Quaneren.Presentation.Core.IView, Quaneren.Presentation.Core.IZoomableView
    {
        /// <summary>
        /// OnApplyTemplate initializes this with View and Canvas. AddActions registers each
        /// action's input profiles on its ProfileManager, and Cleanup calls Register(false) on it.
        /// </summary>
        public InputEventManager InputEventManager { get; } = new InputEventManager();

        /// <summary>
        /// Cleaned up both by Cleanup and by a ProjectDefinition change, each time inside a
        /// LocalFunctionParameter posted to the canvas, not inline.
        /// </summary>
        public WordGeometryDictionary WordGeometryDictionary { get; } = new WordGeometryDictionary();

        /// <summary>
        /// Maps each pattern to its visual; code here looks entries up both by Pattern and by
        /// PersistentId. Canvas_InitialRequested swaps in a whole new dictionary on the UI thread,
        /// and the old one is disposed afterwards.
        /// </summary>
        public PatternVisualDictionary Patterns { get; private set; } = new PatternVisualDictionary();

        /// <summary>
        /// Replaced, not mutated, whenever bounds change. The private BuildSpatialGrid returns an
        /// empty grid when there are no patterns or the bounds are empty.
        /// </summary>
        public SpatialGrid<Pattern> SpatialGrid { get; private set; } = new SpatialGrid<Pattern>();

        /// <summary>
        /// Overriding the default style key makes WPF apply the style keyed to this type, which is
        /// where the required template parts come from.
        /// </summary>
        static ProjectEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProjectEditor), new FrameworkPropertyMetadata(typeof(ProjectEditor)));
        }

        /// <summary>
        /// The hit tester and selection marquee both receive this editor. SizeChanged hides the
        /// info tip, and ChangesCompleted is how a NewPatternsParameter build gets finished.
        /// </summary>
        public ProjectEditor()
        {
            HitTester = new PatternHitTester(this);

            SelectionMarquee = new RectangularSelectionMarquee(this);

            SizeChanged += ProjectEditor_SizeChanged;

            ChangesCompleted += ProjectEditor_ChangesCompleted;
        }

        /// <summary>
        /// The order matters. First, undo/redo is blocked, input and events are detached, bindings
        /// are cleared, and in-flight builds are cancelled. Next, grid, visual and word-geometry
        /// teardown is posted to the canvas. Then template parts and undo history are cleared
        /// through the canvas dispatch queue. StopRenderThread comes last, after everything above
        /// has been queued.
        /// </summary>
        public void Cleanup()
        {
            UndoRedoManager.PreventExecutionFrom(this);

            InputEventManager.Register(false);

            SizeChanged -= ProjectEditor_SizeChanged;

            ChangesCompleted -= ProjectEditor_ChangesCompleted;

            BindingOperations.ClearAllBindings(this);

            // Cancelling here makes any running GenerateVisuals loop stop early. A fresh token
            // source still replaces the cancelled one.
            ResetVisualBuildingCancellationTokenSource();

            // An empty grid right away means hit tests stop finding patterns before the visuals
            // are disposed.
            SpatialGrid = new SpatialGrid<Pattern>();

            // BuildSpatialGridVisual always removes the current grid overlay first and draws a new
            // one only when the parameter carries a grid.
            Canvas.RequestChanges(new BuildSpatialGridVisualParameter<Pattern>());

            // Disposing the visuals is handed to the canvas as a request instead of running here
            // on the calling thread.
            Canvas.RequestChanges(new LocalFunctionParameter(() =>
            {
                Patterns.Dispose();

                WordGeometryDictionary.Cleanup();
            }));

            // Template parts and the undo history are cleared through the canvas dispatch queue,
            // not synchronously in this call.
            Canvas.QueueDispatch(() =>
            {
                ClearTemplateParts();

                UndoRedoManager.ClearAll();
            });

            Canvas.StopRenderThread();
        }

        #region Rendering

        /// <summary>
        /// The Border part. Keyboard focus, mouse capture, cursors and the viewport size used by
        /// IsOutsideView all come from it; it is null until OnApplyTemplate runs.
        /// </summary>
        public Border View { get; private set; }

        /// <summary>
        /// The render canvas part. It is null until OnApplyTemplate runs, which is why the
        /// property-change callbacks check it before use.
        /// </summary>
        public Canvas Canvas { get; private set; }

        /// <summary>
        /// The plain WPF canvas layered over rendering. It holds the marquee path and the pattern
        /// info tip.
        /// </summary>
        public System.Windows.Controls.Canvas Overlay { get; private set; }

        #endregion

        #region Dependency Properties

        #region ProjectDefinition Dependency Property

        /// <summary>
        /// Every change goes through OnProjectDefinitionPropertyChanged, which either rebuilds in
        /// place or tears down and rebuilds.
        /// </summary>
        public static readonly DependencyProperty ProjectDefinitionProperty = DependencyProperty.Register(
            "ProjectDefinition",
            typeof(Core.Editors.ProjectDefinition),
            typeof(ProjectEditor),
            new PropertyMetadata(null, OnProjectDefinitionPropertyChanged));

        /// <summary>
        /// The token from this source is passed to every visual build. Rebuilds replace it, and a
        /// source made with a TimeSpan also cancels itself once that delay elapses.
        /// </summary>
        private CancellationTokenSource _factoryCts = new CancellationTokenSource();

        /// <summary>
        /// The old source is cancelled before it is replaced, so a build still using its token
        /// stops. The new source gets the ResourceFactory.ResourceWaitTimeout delay.
        /// </summary>
        private void ResetVisualBuildingCancellationTokenSource()
        {
            _factoryCts?.Cancel();

            _factoryCts = new CancellationTokenSource(ResourceFactory.ResourceWaitTimeout);
        }

        /// <summary>
        /// Does nothing until the canvas has a render target. Undo/redo is blocked here and
        /// re-permitted by Canvas_InitialRequested when it finishes or cancels. The current
        /// selection is passed along so the rebuilt visuals can select the same patterns again.
        /// </summary>
        public void RebuildCanvas()
        {
            if (Canvas?.RenderTarget == null)
                return;

            UndoRedoManager.PreventExecutionFrom(this);

            ResetVisualBuildingCancellationTokenSource();

            var rebuildParameter = new InitialRequestedParameter(
                                            ProjectDefinition,
                                            PresentationSettingsSource,
                                            ProjectorSettingsSource,
                                            ShowPatternLabels,
                                            ShowPlacementGroups,
                                            _factoryCts.Token,
                                            Patterns.Selected);

            // Canvas_InitialRequested accepts only an InitialRequestedParameter, the type built
            // here.
            Canvas.RequestInitial(rebuildParameter);
        }


        /// <summary>
        /// When the References check between old and new value passes and the new value is not
        /// null, the visuals are simply rebuilt. Otherwise the editor cancels builds, empties the
        /// grid, clears render descriptions when the new value is null, and disposes and clears the
        /// visuals. It then queues a rebuild only if there is a new definition.
        /// </summary>
        private void OnProjectDefinitionPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue.References(e.NewValue) && e.NewValue != null)
            {
                RebuildCanvas();

                return;
            }

            ResetVisualBuildingCancellationTokenSource();

            SpatialGrid = new SpatialGrid<Pattern>();

            if (e.NewValue == null)
                Canvas?.RemoveRenderDescriptions();

            Canvas?.RequestChanges(new BuildSpatialGridVisualParameter<Pattern>());

            Canvas?.RequestChanges(new LocalFunctionParameter(() =>
            {
                WordGeometryDictionary.Cleanup();

                Patterns.Dispose();

                Patterns.Clear();
            }));

            // The rebuild goes through the canvas dispatch queue instead of being called directly,
            // after the teardown requests above have been posted.
            if (e.NewValue != null)
                Canvas?.QueueDispatch(RebuildCanvas);
        }

        /// <summary>
        /// Static WPF callback; it casts the sender and forwards to the instance handler.
        /// </summary>
        private static void OnProjectDefinitionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProjectEditor)d).OnProjectDefinitionPropertyChanged(e);
        }

        public Core.Editors.ProjectDefinition ProjectDefinition
        {
            get => (Core.Editors.ProjectDefinition)GetValue(ProjectDefinitionProperty);
            set => SetValue(ProjectDefinitionProperty, value);
        }

        #endregion

        /// <summary>
        /// Six units per axis scaled by the current DPI. At a 1.5 scale on both axes this gives 9 x
        /// 9.
        /// </summary>
        public Size CentermarkSize => new Size(6.0 * WindowScaleManager.CurrentDpiScale.DpiScaleX, 6.0 * WindowScaleManager.CurrentDpiScale.DpiScaleY);

        public PatternHitTester HitTester { get; }

        /// <summary>
        /// Set to the first added pattern when a selected add completes, and set to null after any
        /// removal.
        /// </summary>
        public Pattern SelectedPattern { get; set; }

        /// <summary>
        /// Created anew in each OnApplyTemplate: collapsed, fully transparent and not hit-testable.
        /// It is collapsed again on mouse leave and on resize.
        /// </summary>
        public PatternInfoTipView PatternInfoTipView { get; private set; }

        /// <summary>
        /// A fixed offset of (16, 18).
        /// </summary>
        public System.Windows.Point PatternInfoTipOffset => new System.Windows.Point(16.0, 18.0);

        #region ShowPatternInfoTip Dependency Property

        /// <summary>
        /// Defaults to true. It has no change callback, so changes take effect only where the value
        /// is read.
        /// </summary>
        public static readonly DependencyProperty ShowPatternInfoTipProperty = DependencyProperty.Register(
            "ShowPatternInfoTip",
            typeof(bool),
            typeof(ProjectEditor),
            new PropertyMetadata(true));

        public bool ShowPatternInfoTip
        {
            get => (bool)GetValue(ShowPatternInfoTipProperty);
            set => SetValue(ShowPatternInfoTipProperty, value);
        }

        #endregion

        /// <summary>
        /// Rebuilt from the project each time visuals are generated, whether by initial build,
        /// pattern add or pattern replacement.
        /// </summary>
        public PlacementGroups PlacementGroups { get; private set; }

        #region ShowPatternLabels Dependency Property

        /// <summary>
        /// Adds or removes the Labels rendering group live. Its value is also captured in
        /// InitialRequestedParameter, which adds the group at rebuild time.
        /// </summary>
        public static readonly DependencyProperty ShowPatternLabelsProperty = DependencyProperty.Register(
            "ShowPatternLabels",
            typeof(bool),
            typeof(ProjectEditor),
            new PropertyMetadata(false, OnShowPatternLabelChanged));

        /// <summary>
        /// With no canvas yet, nothing happens here; the value reaches the canvas later through
        /// GetRenderingGroups during the initial build.
        /// </summary>
        private void OnShowPatternLabelChanged(bool newValue)
        {
            if (newValue)
                Canvas?.AddRenderingGroup(ProjectRenderingGroups.Labels);
            else
                Canvas?.RemoveRenderingGroup(ProjectRenderingGroups.Labels);
        }

        /// <summary>
        /// Uses an "as" cast, so a sender of another type is ignored instead of throwing.
        /// </summary>
        private static void OnShowPatternLabelChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            (d as ProjectEditor)?.OnShowPatternLabelChanged((bool)e.NewValue);
        }

        public bool ShowPatternLabels
        {
            get => (bool)GetValue(ShowPatternLabelsProperty);
            set => SetValue(ShowPatternLabelsProperty, value);
        }

        #endregion

        #region ShowPlacementGroups Dependency Property

        /// <summary>
        /// Toggles the PlacementGroups rendering group live, the same way labels are handled, and
        /// is also read when a rebuild starts.
        /// </summary>
        public static readonly DependencyProperty ShowPlacementGroupsProperty = DependencyProperty.Register(
            "ShowPlacementGroups",
            typeof(bool),
            typeof(ProjectEditor),
            new PropertyMetadata(false, OnShowPlacementGroupsChanged));

        /// <summary>
        /// Without a canvas the change is deferred to GetRenderingGroups at the next initial build.
        /// </summary>
        private void OnShowPlacementGroupsChanged(bool newValue)
        {
            if (newValue)
                Canvas?.AddRenderingGroup(ProjectRenderingGroups.PlacementGroups);
            else
                Canvas?.RemoveRenderingGroup(ProjectRenderingGroups.PlacementGroups);
        }

        private static void OnShowPlacementGroupsChanged(DependencyObject d, 
            DependencyPropertyChangedEventArgs e)
        {
            (d as ProjectEditor)?.OnShowPlacementGroupsChanged((bool)e.NewValue);
        }

        public bool ShowPlacementGroups
        {
            get => (bool)GetValue(ShowPlacementGroupsProperty);
            set => SetValue(ShowPlacementGroupsProperty, value);
        }

        #endregion

        #region EditPatternCommand Dependency Property

        public static readonly DependencyProperty EditPatternCommandProperty = DependencyProperty.Register(
            "EditPatternCommand",
            typeof(ICommand),
            typeof(ProjectEditor),
            new PropertyMetadata(null));

        public ICommand EditPatternCommand
        {
            get => (ICommand)GetValue(EditPatternCommandProperty);
            set => SetValue(EditPatternCommandProperty, value);
        }

        #endregion

        #region CanEditPatterns Dependency Property

        /// <summary>
        /// ReplacePatterns refuses only when both this and CanChangePatternLocation are false, so
        /// either one alone allows a replacement.
        /// </summary>
        public static readonly DependencyProperty CanEditPatternsProperty = DependencyProperty.Register(
            "CanEditPatterns",
            typeof(bool),
            typeof(ProjectEditor),
            new PropertyMetadata(true));

        public bool CanEditPatterns
        {
            get => (bool)GetValue(CanEditPatternsProperty);
            set => SetValue(CanEditPatternsProperty, value);
        }

        #endregion

        #region CanAddPatterns Dependency Property

        /// <summary>
        /// Checked by AddPatterns before anything is recorded in the undo history.
        /// </summary>
        public static readonly DependencyProperty CanAddPatternsProperty = DependencyProperty.Register(
            "CanAddPatterns",
            typeof(bool),
            typeof(ProjectEditor),
            new PropertyMetadata(true));

        public bool CanAddPatterns
        {
            get => (bool)GetValue(CanAddPatternsProperty);
            set => SetValue(CanAddPatternsProperty, value);
        }

        #endregion

        #region CanRemovePatterns

        /// <summary>
        /// Checked by RemovePatterns, which then returns false without changing anything.
        /// </summary>
        public static readonly DependencyProperty CanRemovePatternsProperty = DependencyProperty.Register(
            "CanRemovePatterns",
            typeof(bool),
            typeof(ProjectEditor),
            new PropertyMetadata(true));

        public bool CanRemovePatterns
        {
            get => (bool)GetValue(CanRemovePatternsProperty);
            set => SetValue(CanRemovePatternsProperty, value);
        }

        #endregion

        #region CanChangePatternLocation Dependency Property

        /// <summary>
        /// Lets pattern replacement go ahead even when CanEditPatterns is false.
        /// </summary>
        public static readonly DependencyProperty CanChangePatternLocationProperty = DependencyProperty.Register(
            "CanChangePatternLocation",
            typeof(bool),
            typeof(ProjectEditor),
            new PropertyMetadata(true));

        public bool CanChangePatternLocation
        {
            get => (bool)GetValue(CanChangePatternLocationProperty);
            set => SetValue(CanChangePatternLocationProperty, value);
        }

        #endregion

        #region OperationContainer Dependency Property

        /// <summary>
        /// RemovePatterns asks this container which patterns and copy visuals to remove, possibly
        /// prompting, so it must be set before any removal.
        /// </summary>
        public static readonly DependencyProperty OperationContainerProperty = DependencyProperty.Register(
            "OperationContainer",
            typeof(IPatternOperationContainer),
            typeof(ProjectEditor),
            new PropertyMetadata(null));

        public IPatternOperationContainer OperationContainer
        {
            get => (IPatternOperationContainer)GetValue(OperationContainerProperty);
            set => SetValue(OperationContainerProperty, value);
        }

        #endregion

        #region ZoomFactor Dependency Property

        /// <summary>
        /// Defaults to 1.5. It is pushed to the canvas ZoomFactorConstant on change and again in
        /// OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register(
            "ZoomFactor",
            typeof(float),
            typeof(ProjectEditor),
            new PropertyMetadata(1.5f, OnZoomFactorPropertyChanged));

        /// <summary>
        /// With no canvas yet the value is not lost, because OnApplyTemplate copies the current
        /// value once the canvas exists.
        /// </summary>
        private void OnZoomFactorPropertyChanged(float zoomFactor)
        {
            if (Canvas != null)
                Canvas.ZoomFactorConstant = zoomFactor;
        }

        private static void OnZoomFactorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProjectEditor)d).OnZoomFactorPropertyChanged((float)e.NewValue);
        }

        public float ZoomFactor
        {
            get => (float)GetValue(ZoomFactorProperty);
            set => SetValue(ZoomFactorProperty, value);
        }

        #endregion

        #region InvertZoomDirection Dependency Property

        /// <summary>
        /// Pushed to the canvas on change and copied again in OnApplyTemplate, like ZoomFactor.
        /// </summary>
        public static readonly DependencyProperty InvertZoomDirectionProperty = DependencyProperty.Register(
            "InvertZoomDirection",
            typeof(bool),
            typeof(ProjectEditor),
            new PropertyMetadata(false, OnInvertZoomDirectionPropertyChanged));

        private void OnInvertZoomDirectionPropertyChanged(bool invertZoomDirection)
        {
            if (Canvas != null)
                Canvas.InvertZoomDirection = invertZoomDirection;
        }

        private static void OnInvertZoomDirectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProjectEditor)d).OnInvertZoomDirectionPropertyChanged((bool)e.NewValue);
        }

        public bool InvertZoomDirection
        {
            get => (bool)GetValue(InvertZoomDirectionProperty);
            set => SetValue(InvertZoomDirectionProperty, value);
        }

        #endregion

        #region UndoRedoManager

        /// <summary>
        /// Created lazily by the UndoRedoManager getter, with its task events already hooked.
        /// </summary>
        private Manager _undoRedoManager;

        #region CurrentState

        /// <summary>
        /// Starts as None and can never become null through the setter.
        /// </summary>
        private State _currentState = new Core.Editors.States.None();

        /// <summary>
        /// The setter throws on null. Setting None while already None is ignored, and any other
        /// repeat of the same state type throws. On a real change it swaps the field, raises
        /// CurrentStateChanged with both states, cleans up the prior state, updates mouse capture
        /// and toggles continuous rendering.
        /// </summary>
        public State CurrentState
        {
            get => _currentState;
            set
            {
                if (value == null)
                    throw new NullReferenceException("Current state can not be null, use States.None instead.");

                if (value is Core.Editors.States.None && _currentState is Core.Editors.States.None)
                    return;

                // Types are compared exactly. For example, setting ContextMenuActive while
                // ContextMenuActive is current throws, which is why the context-menu handlers
                // check the state first.
                if (value.GetType() == _currentState.GetType())
                    throw new InvalidOperationException("The state is already set to " + value.GetType().FullName + ", why is it being set again? If capturing mouse, make sure it happens after setting the current state.");

                var prior = _currentState;
                _currentState = value;

                CurrentStateChanged?.Invoke(this, new StateEventArgs(prior, value));

                // Cleanup runs after CurrentStateChanged, so listeners still see the prior state
                // before it is cleaned up.
                prior?.Cleanup();

                // A state that captures the mouse gets its RecaptureCursor. Any other state
                // releases capture with an empty string, which SetCursor turns into a null cursor.
                if (_currentState.IgnoreMouseCaptureInterface == false)
                {
                    if (_currentState is IMouseCapturedState mouseState)
                        CaptureMouse(mouseState.RecaptureCursor);
                    else
                        ReleaseMouseCapture(string.Empty);
                }

                // Continuous rendering changes only when moving between continuous and
                // non-continuous states. Going from one continuous state to another leaves it on.
                if (_currentState is not IContinuousRenderState && prior is IContinuousRenderState)
                    Canvas.EnableContinuousRendering(false);
                if (_currentState is IContinuousRenderState && prior is not IContinuousRenderState)
                    Canvas.EnableContinuousRendering();
            }
        }

        public event EventHandler<StateEventArgs> CurrentStateChanged;

        #endregion

        /// <summary>
        /// The editor counts as idle in None and also while a context menu is open.
        /// </summary>
        public bool IsIdle => _currentState is Core.Editors.States.None or Core.Editors.States.ContextMenuActive;

        public bool IsBusy => !IsIdle;

        /// <summary>
        /// Reports false before the template has supplied View.
        /// </summary>
        public bool HasFocus => View?.IsFocused ?? false;

        /// <summary>
        /// Its Path is added to the Overlay children in OnApplyTemplate and removed in
        /// ClearTemplateParts.
        /// </summary>
        public ISelectionMarquee SelectionMarquee { get; }

        /// <summary>
        /// The root report for a freshly created undo/redo manager.
        /// </summary>
        private static PrimeReport GetPrimeUndoReport() => new PrimeReport(Properties.Resources.ProjectEditor, "", "New", "");

        /// <summary>
        /// While the manager runs a selected report task the editor is in UndoingChanges.
        /// Completion below returns it to None, which the setter ignores if the state is already
        /// None.
        /// </summary>
        private void _undoRedoManager_SelectedReportTaskStarted(object sender, EventArgs e)
        {
            CurrentState = new Core.Editors.States.UndoingChanges();
        }

        private void _undoRedoManager_SelectedReportTaskCompleted(object sender, EventArgs e)
        {
            CurrentState = new Core.Editors.States.None();
        }

        /// <summary>
        /// Every manager built here already has both task events wired to the state handlers.
        /// </summary>
        private Manager GetUndoRedoManager()
        {
            var manager = new Manager(GetPrimeUndoReport());

            manager.SelectedReportTaskStarted += _undoRedoManager_SelectedReportTaskStarted;
            manager.SelectedReportTaskCompleted += _undoRedoManager_SelectedReportTaskCompleted;

            return manager;
        }

        /// <summary>
        /// The setter unhooks the previous manager's events before hooking the new one's, so
        /// replaced managers stop driving CurrentState.
        /// </summary>
        public Manager UndoRedoManager
        {
            get => _undoRedoManager ??= GetUndoRedoManager();
            set
            {
                if (_undoRedoManager != null)
                {
                    _undoRedoManager.SelectedReportTaskStarted -= _undoRedoManager_SelectedReportTaskStarted;
                    _undoRedoManager.SelectedReportTaskCompleted -= _undoRedoManager_SelectedReportTaskCompleted;
                }

                _undoRedoManager = value;
                _undoRedoManager.SelectedReportTaskStarted += _undoRedoManager_SelectedReportTaskStarted;
                _undoRedoManager.SelectedReportTaskCompleted += _undoRedoManager_SelectedReportTaskCompleted;
            }
        }

        #endregion

        #region CanvasStatistics Dependency Property

        /// <summary>
        /// Changes are pushed to the canvas. BuildSpatialGrid reads this value through the
        /// dispatcher because WPF dependency properties are read on the owning thread.
        /// </summary>
        public static readonly DependencyProperty CanvasStatisticsProperty = DependencyProperty.Register(
                "CanvasStatistics",
                typeof(CanvasStatistics),
                typeof(ProjectEditor),
                new PropertyMetadata(null, OnCanvasStatisticsChanged));

        private void OnCanvasStatisticsChanged()
        {
            if (Canvas != null)
                Canvas.Statistics = CanvasStatistics;
        }

        private static void OnCanvasStatisticsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProjectEditor)d).OnCanvasStatisticsChanged();
        }

        public CanvasStatistics CanvasStatistics
        {
            get => (CanvasStatistics)GetValue(CanvasStatisticsProperty);
            set => SetValue(CanvasStatisticsProperty, value);
        }

        #endregion

        #region PresentationSettingsSource Dependency Property

        /// <summary>
        /// Bundled into the visual dependency container and the rebuild parameter. ReplaceGroups
        /// also reads ProjectSettings from it.
        /// </summary>
        public static readonly DependencyProperty PresentationSettingsSourceProperty = DependencyProperty.Register(
            nameof(PresentationSettingsSource),
            typeof(IPresentationSettingsSource),
            typeof(ProjectEditor),
            new PropertyMetadata(null));

        public IPresentationSettingsSource PresentationSettingsSource
        {
            get => (IPresentationSettingsSource)GetValue(PresentationSettingsSourceProperty);
            set => SetValue(PresentationSettingsSourceProperty, value);
        }

        #endregion

        #region ProjectorSettingsSource Dependency Property

        /// <summary>
        /// Bundled with the project definition and presentation settings for every visual build.
        /// </summary>
        public static readonly DependencyProperty ProjectorSettingsSourceProperty = DependencyProperty.Register(
            nameof(ProjectorSettingsSource),
            typeof(IProjectorSettings),
            typeof(ProjectEditor),
            new PropertyMetadata(null));

        public IProjectorSettings ProjectorSettingsSource
        {
            get => (IProjectorSettings)GetValue(ProjectorSettingsSourceProperty);
            set => SetValue(ProjectorSettingsSourceProperty, value);
        }

        #endregion

        #region RendererOption Dependency Property

        public static readonly DependencyProperty RendererOptionProperty = DependencyProperty.Register(
                "RendererOption",
                typeof(RendererOption),
                typeof(ProjectEditor),
                new PropertyMetadata(RendererOption.Surface));

        public RendererOption RendererOption
        {
            get => (RendererOption)GetValue(RendererOptionProperty);
            set => SetValue(RendererOptionProperty, value);
        }

        #endregion

        #region EnableGeometrySmoothing Dependency Property

        public static readonly DependencyProperty EnableGeometrySmoothingProperty = DependencyProperty.Register("EnableGeometrySmoothing",
            typeof(bool),
            typeof(ProjectEditor),
            new PropertyMetadata(true));

        public bool EnableGeometrySmoothing
        {
            get => (bool)GetValue(EnableGeometrySmoothingProperty);
            set => SetValue(EnableGeometrySmoothingProperty, value);
        }

        #endregion

        #region EnableFillOutlining Dependency Property

        public static readonly DependencyProperty EnableFillOutliningProperty = DependencyProperty.Register("EnableFillOutlining",
            typeof(bool),
            typeof(ProjectEditor),
            new PropertyMetadata(true));

        public bool EnableFillOutlining
        {
            get => (bool)GetValue(EnableFillOutliningProperty);
            set => SetValue(EnableFillOutliningProperty, value);
        }

        #endregion

        #region CutCopyRestrictionCondition Dependency Property

        /// <summary>
        /// Defaults to Always. A change re-brushes every pattern perimeter, but only once a canvas
        /// exists.
        /// </summary>
        public static readonly DependencyProperty CutCopyRestrictionConditionProperty = DependencyProperty.Register("CutCopyRestrictionCondition",
            typeof(CutCopyRestrictionCondition),
            typeof(ProjectEditor),
            new PropertyMetadata(CutCopyRestrictionCondition.Always, OnCutCopyRestrictionConditionChanged));

        /// <summary>
        /// Before the template is applied there are no visuals to update, so the change is skipped.
        /// </summary>
        private static void OnCutCopyRestrictionConditionChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var editor = (ProjectEditor)d;

            if (editor.Canvas != null)
                editor.UpdatePatternPerimeterFills();
        }

        public CutCopyRestrictionCondition CutCopyRestrictionCondition
        {
            get => (CutCopyRestrictionCondition)GetValue(CutCopyRestrictionConditionProperty);
            set => SetValue(CutCopyRestrictionConditionProperty, value);
        }

        #endregion

        #endregion

        /// <summary>
        /// Bundles the current definition and both settings sources at call time; each build
        /// request captures one of these.
        /// </summary>
        public VisualDependencyContainer GetVisualDependencyContainer() => new VisualDependencyContainer(ProjectDefinition, PresentationSettingsSource, ProjectorSettingsSource);

        /// <summary>
        /// Returns null instead of throwing when the pattern has no visual.
        /// </summary>
        public VisualResource GetVisualResource(Pattern pattern)
        {
            return Patterns.ContainsKey(pattern) ? Patterns[pattern] : null;
        }

        #region Brushes

        private ProjectBrushes _brushes = null;

        /// <summary>
        /// Assigned by the canvas handlers (Canvas_InitialRequested, RebuildBrushes) and read
        /// inside dispatcher blocks. The volatile read and write make the latest brush set visible
        /// across threads.
        /// </summary>
        public ProjectBrushes Brushes
        {
            get => Volatile.Read(ref _brushes);
            set => Volatile.Write(ref _brushes, value);
        }

        #endregion

        /// <summary>
        /// Reads the statistics through Dispatcher.Invoke, which runs inline when already on the UI
        /// thread; stats stay null without a dispatcher. With no patterns or empty bounds it
        /// returns an empty grid and records nothing. Otherwise it builds the grid over each
        /// pattern's presentation bounds with fixed size and depth arguments, timing the build and
        /// recording the depth and grid count.
        /// </summary>
        private SpatialGrid<Pattern> BuildSpatialGrid(PatternVisualDictionary visuals, RectangularBounds bounds)
        {
            var stats = Dispatcher?.Invoke(() => CanvasStatistics);

            var patterns = visuals.Patterns.ToList();

            if (patterns.Count == 0 || bounds.IsEmpty)
                return new SpatialGrid<Pattern>();

            stats?.SpatialGridConstruction.Start();

            var grid = new SpatialGrid<Pattern>(bounds, patterns, p => p.GetPresentationBounds(), new Size(0.0195,
                0.0195), 5);

            stats?.SpatialGridConstruction.Stop();

            if (stats != null)
            {
                stats.MaximumSpatialGridDepth = grid.MaximumDepth;
                stats.SpatialGridCount = grid.AllGrids.Count();
            }

            return grid;
        }

        /// <summary>
        /// Nothing is drawn when the project bounds are empty. Otherwise the current grid is sent
        /// to the canvas to draw.
        /// </summary>
        private void RequestBuildingSpatialGridVisual()
        {
            if (ProjectDefinition.Project.GetBounds().IsEmpty)
                return;

            Canvas.RequestChanges(new BuildSpatialGridVisualParameter<Pattern>(SpatialGrid));
        }

        /// <summary>
        /// Null bounds fall back to the project's bounds. The overlay is redrawn only when it is
        /// already shown, so toggled-off grids stay hidden after rebuilds.
        /// </summary>
        public void BuildSpatialGrid(RectangularBounds bounds)
        {
            SpatialGrid = BuildSpatialGrid(Patterns, bounds ?? ProjectDefinition.Project.GetBounds());

            if (_spatialGridVisual != null)
                RequestBuildingSpatialGridVisual();
        }

        /// <summary>
        /// A non-null _spatialGridVisual means the overlay is shown. This call removes it if
        /// present and otherwise requests it.
        /// </summary>
        public void ToggleSpatialGridRendering()
        {
            if (_spatialGridVisual != null)
                Canvas.RequestChanges(new BuildSpatialGridVisualParameter<Pattern>());
            else
                RequestBuildingSpatialGridVisual();
        }

        /// <summary>
        /// Flips each listed pattern, renders, then raises the cleared-virtual-selection and
        /// selection events. A toggle is its own inverse: applying it twice to the same list
        /// restores the original selection.
        /// </summary>
        private void ToggleSelection(ReadOnlyCollection<Pattern> patterns)
        {
            foreach (var pattern in patterns)
                Patterns[pattern].ToggleSelectionState();

            Canvas.Render();

            OnVirtuallySelectedCleared();
            OnSelectedChanged();
            OnSelectedLocationsChanged();
            OnSelectedRotationChanged();
        }

        /// <summary>
        /// Projects the pattern's presentation bounds into view coordinates and tests for overlap
        /// with the marquee. Any exception counts as no overlap.
        /// </summary>
        private bool IsInViewRectangle(PatternVisual visual, Rect rect)
        {
            try
            {
                var bounds = visual.Pattern.GetPresentationBounds().ToRectangleF();
                var viewRectangle = Canvas.Viewer.GetViewRectangle(bounds).ToRect();
                return viewRectangle.IntersectsWith(rect);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Skips drags under one pixel in both width and height; a 0.5 x 3 rectangle still
        /// proceeds. In non-toggling mode the hits are concatenated with the old selection and
        /// everything is toggled. With A selected and a marquee over B, the list [B, A] gives the
        /// selection {B}. A marquee over A and B gives [A, B, A], where A flips twice and stays
        /// selected, giving {A, B}.
        /// </summary>
        public void SelectPatterns(Rect rect, OperationReport report, bool isTogglingSelection)
        {
            if (rect.Width < 1 && rect.Height < 1)
                return;

            var originalSelectedPatterns = Patterns.Selected.ToList();

            var affectedPatterns = Patterns.Where(c => IsInViewRectangle(c.Value, rect)).Select(p => p.Value.Pattern).ToList();

            var patternsToSelect = isTogglingSelection ? affectedPatterns : affectedPatterns.Concat(originalSelectedPatterns).ToList();

            // Ends here when the marquee hit nothing and nothing was selected.
            if (patternsToSelect.Count == 0)
                return;

            // if nothing is being added, this must be a deselect operation
            if (affectedPatterns.Count == 0 && !isTogglingSelection)
                report = new DeselectAllPatternsReport(patternsToSelect);
            // Alter the report to note which patterns were changed
            else
                report = report.WithDetails(affectedPatterns);

            // Each hit list goes to the manager as a Transition, with ToggleSelection as the
            // callback.
            UndoRedoManager.Transition(patternsToSelect.AsReadOnly(), ToggleSelection, report);
        }

        public void TogglePatternSelectionState(IEnumerable<Pattern> patterns, OperationReport report)
        {
            var patternsToToggle = patterns.ToReadOnly();

            UndoRedoManager.Transition(patternsToToggle, ToggleSelection, report);
        }

        /// <summary>
        /// Visuals are looked up by PersistentId and missing ones are skipped. Deselection runs
        /// first, so a pattern in both lists ends up selected.
        /// </summary>
        private void ChangeSelectedPatterns(ReadOnlyCollection<Pattern> deselectPatterns, ReadOnlyCollection<Pattern> selectPatterns)
        {
            foreach (var deselectPattern in deselectPatterns)
            {
                if (Patterns.TryGetValue(deselectPattern.PersistentId, out var visual))
                    visual.SetSelectionState(false);
            }

            foreach (var selectPattern in selectPatterns)
            {
                if (Patterns.TryGetValue(selectPattern.PersistentId, out var visual))
                    visual.SetSelectionState(true);
            }

            Canvas.Render();

            OnVirtuallySelectedCleared();
            OnSelectedChanged();
            OnSelectedLocationsChanged();
            OnSelectedRotationChanged();
        }

        /// <summary>
        /// Replaces the whole selection with the given patterns. The current selection is captured
        /// as the deselect list before the action runs.
        /// </summary>
        public void SelectPatterns(IEnumerable<Pattern> patterns, OperationReport report)
        {
            var deselectPatterns = Patterns.Selected.ToReadOnly();
            var selectPatterns = patterns.ToReadOnly();

            UndoRedoManager.SingleAction(deselectPatterns, selectPatterns, ChangeSelectedPatterns, report);
        }

        /// <summary>
        /// A real selection is cleared through the undo/redo manager. A virtual-only selection is
        /// cleared directly, with no undo record and no selection events.
        /// </summary>
        public void DeselectAllPatterns()
        {
            if (Patterns.Selected.Any())
            {
                TogglePatternSelectionState(Patterns.Selected,
                    new DeselectAllPatternsReport(Patterns.Selected));
            }
            else if (Patterns.VirtuallySelected.Any())
            {
                // Clear the application of virtual selection
                Patterns.VirtuallySelected.ForEach(p => Patterns[p].IsVirtuallySelected = false);
            }
        }

        /// <summary>
        /// Toggling every pattern inverts the selection. An empty project does nothing.
        /// </summary>
        public void InvertPatternSelection()
        {
            var patterns = Patterns.Patterns.ToList();

            if (!patterns.Any())
                return;

            TogglePatternSelectionState(patterns,
                new InvertPatternSelectionReport(patterns));
        }

        #region Selection Changes

        /// <summary>
        /// This event, SelectedLocationChanged and SelectedRotationChanged are raised together
        /// after selection changes and after structural pattern edits.
        /// </summary>
        public event EventHandler SelectedChanged;

        public void OnSelectedChanged()
        {
            SelectedChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler SelectedLocationChanged;

        public void OnSelectedLocationsChanged()
        {
            SelectedLocationChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler SelectedRotationChanged;

        public void OnSelectedRotationChanged()
        {
            SelectedRotationChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Has the same render-target gate as RebuildCanvas. Undo/redo stays blocked until the
        /// RebuildBrushes handler permits it, and the nest editor rebuilds its own brushes.
        /// </summary>
        public void RebuildBrushes()
        {
            if (Canvas?.RenderTarget == null)
                return;

            UndoRedoManager.PreventExecutionFrom(this);

            Canvas.RequestChanges(new RebuildBrushesParameter(ProjectDefinition));

            NestEditor?.RebuildBrushes();
        }

        #region Event Handlers

        /// <summary>
        /// Regaining focus re-captures the mouse for states that need capture. If Shift is already
        /// held when focus arrives and the editor is idle in None, it enters multi-select.
        /// </summary>
        private void View_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (CurrentState is IMouseCapturedState captureState)
                CaptureMouse(captureState.RecaptureCursor);

            if ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) && CurrentState is Core.Editors.States.None)
                CurrentState = new States.SelectingMultiplePatterns();
        }

        /// <summary>
        /// A cancelable state cancels itself. Other states drop to None only if they allow a state
        /// change on lost focus.
        /// </summary>
        private void View_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (CurrentState is CancelableState state)
            {
                state.Cancel();
            }
            else if (CurrentState.AllowStateToChangeOnLostKeyboardFocus)
            {
                CurrentState = new Core.Editors.States.None();
            }
        }

        private void View_MouseLeave(object sender, MouseEventArgs e)
        {
            PatternInfoTipView.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Skipped in the designer. The handler detaches itself so the render thread starts only
        /// once, using the view's current size. Unlike RebuildCanvas, no selected patterns are
        /// passed.
        /// </summary>
        private void Canvas_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return;

            var canvas = (Canvas)sender;
            canvas.Loaded -= Canvas_Loaded;

            UndoRedoManager.PreventExecutionFrom(this);

            ResetVisualBuildingCancellationTokenSource();

            var initialParameter = new InitialRequestedParameter(ProjectDefinition,
                                                                 PresentationSettingsSource,
                                                                 ProjectorSettingsSource,
                                                                 ShowPatternLabels,
                                                                 ShowPlacementGroups,
                                                                 _factoryCts.Token);

            canvas.StartRenderThread(View.ActualWidth,
                                     View.ActualHeight,
                                     initialParameter);
        }

        /// <summary>
        /// Adds the new visuals without removing any existing ones.
        /// </summary>
        private void AddPatternVisuals(PatternVisualDictionary visuals)
        {
            Patterns.AddRange(visuals);
        }

        /// <summary>
        /// Removes the old keys before adding the new visuals, so replacement pairs do not clash.
        /// </summary>
        private void ReplacePatternVisuals(IEnumerable<Pattern> oldPatterns, PatternVisualDictionary visuals)
        {
            Patterns.RemoveRange(oldPatterns);
            Patterns.AddRange(visuals);
        }

        /// <summary>
        /// A thread-safe bag, because visuals are built inside Parallel.ForEach and each
        /// PatternVisual receives this editor.
        /// </summary>
        private ConcurrentBag<string> _visualBuildErrors = new ConcurrentBag<string>();

        public void QueueVisualBuildError(string error)
        {
            _visualBuildErrors.Add(error);
        }

        /// <summary>
        /// Does nothing when no errors are queued. The log is named after the file name plus
        /// ".log", for example "shirt.prj" gives "shirt.prj.log" in the Logs folder. The bag is
        /// then replaced, so each error is written only once.
        /// </summary>
        public void WriteVisualBuildErrorsToLogFile(string fileName)
        {
            if (!_visualBuildErrors.Any())
                return;

            var fileInfo = new FileInfo(fileName);
            Logger.LogNonVolatileErrors(Path.Combine(Path.Combine(Constants.QuanerenPatternSmithDataPath, "Logs"), $"{fileInfo.Name}.log"), _visualBuildErrors.ToArray());

            _visualBuildErrors = new ConcurrentBag<string>();
        }

        public VisualSnapshot GetVisualSnapshot()
        {
            return new ProjectEditorVisualSnapshot(this);
        }

        /// <summary>
        /// The build paths raise this through Dispatcher.Invoke. Removal paths and refused
        /// operations raise it directly.
        /// </summary>
        public event EventHandler<ChangesCompletedEventArgs> ChangesCompleted;

        /// <summary>
        /// The Labels and PlacementGroups groups follow the captured flags; FlipIcons is always
        /// included.
        /// </summary>
        private static IEnumerable<object> GetRenderingGroups(InitialRequestedParameter parameter)
        {
            if (parameter.ShowPatternLabels)
                yield return ProjectRenderingGroups.Labels;

            if (parameter.ShowPlacementGroups)
                yield return ProjectRenderingGroups.PlacementGroups;

            yield return ProjectRenderingGroups.FlipIcons;
        }

        /// <summary>
        /// Builds visuals in parallel, each with the same selection flag. Cancellation is checked
        /// per item and through ParallelOptions. The resulting OperationCanceledException is
        /// swallowed, so a partial dictionary is returned; callers check the token and dispose it.
        /// </summary>
        private PatternVisualDictionary GenerateVisuals(VisualDependencyContainer dependencyContainer, IEnumerable<Pattern> patterns, CancellationToken cancellationToken, bool isSelected = false)
        {
            var parallelOptions = new ParallelOptions
            {
                CancellationToken = cancellationToken
            };

            var visuals = new ConcurrentBag<PatternVisual>();

            try
            {
                Parallel.ForEach(patterns, parallelOptions, p =>
                {
                    if (cancellationToken.IsCancellationRequested)
                        return;

                    var visual = new PatternVisual(this, this, dependencyContainer, p, isSelected, false);

                    visuals.Add(visual);
                });
            }
            catch (OperationCanceledException) { }

            return new PatternVisualDictionary(visuals);
        }

        /// <summary>
        /// Re-permits undo/redo on the UI thread when an initial build ends early.
        /// </summary>
        private void CleanupInitialRequested()
        {
            Dispatcher?.Invoke(() =>
            {
                UndoRedoManager.PermitExecutionFrom(this);
            });
        }

        /// <summary>
        /// Builds brushes, placement groups, rendering groups and the three 32 x 32 flip images
        /// before generating visuals. Cancellation is checked before generation, after it and after
        /// the grid is built; each exit re-permits undo/redo, and the later exits also dispose the
        /// new visuals. The final swap of visuals, grid and bounds happens on the UI thread.
        /// </summary>
        private void Canvas_InitialRequested(object sender, InitialRequestedEventArgs e)
        {
            if (e.Parameter is not InitialRequestedParameter parameter)
                return;

            Brushes = ProjectBrushes.Build(Canvas, parameter.ProjectDefinition);

            PlacementGroups = new PlacementGroups(parameter.ProjectDefinition.Project);

            Canvas.AddRenderingGroups(GetRenderingGroups(parameter));
            Canvas.ClearBitmapImages();
            Canvas.AddBitmapImage("FlipH", BindImageExtension.Get("FlipH", 32, 32, null) as BitmapImage);
            Canvas.AddBitmapImage("FlipV", BindImageExtension.Get("FlipV", 32, 32, null) as BitmapImage);
            Canvas.AddBitmapImage("FlipHV", BindImageExtension.Get("FlipHV", 32, 32, null) as BitmapImage);

            if (parameter.CancellationToken.IsCancellationRequested)
            {
                CleanupInitialRequested();
                return;
            }

            var visuals = GenerateVisuals(parameter.VisualDependencyContainer, parameter.ProjectDefinition.Project.Patterns, parameter.CancellationToken);

            if (parameter.CancellationToken.IsCancellationRequested)
            {
                visuals.Dispose();
                CleanupInitialRequested();
                return;
            }

            // Reapplies the carried selection by matching PersistentId. A pattern with no new
            // visual yields a null Value and is skipped.
            foreach (var pattern in parameter.SelectedPatterns)
            {
                var value = visuals.FirstOrDefault(p => p.Key == pattern.PersistentId).Value;

                value?.SetSelectionState(true, currentNest: parameter.ProjectDefinition.Project.CurrentNest);
            }

            var bounds = parameter.ProjectDefinition.Project.GetBounds();

            var spatialGrid = BuildSpatialGrid(visuals, bounds);

            if (parameter.CancellationToken.IsCancellationRequested)
            {
                visuals.Dispose();
                CleanupInitialRequested();
                return;
            }

            // Render descriptions are added before the UI swap, so the canvas holds the new
            // visuals by the time Patterns points to them.
            Canvas.AddRenderDescriptions(visuals.AllRenderDescriptions);

            PatternVisualDictionary oldPatterns = null;

            // Canvas bounds are set before ZoomAll so the zoom fits the new project.
            // ChangesCompleted is raised with a null parameter, so ProjectEditor_ChangesCompleted
            // takes no action for it.
            Dispatcher?.Invoke(() =>
            {
                Canvas.Bounds = bounds.ToRectangleF();
                Canvas.ZoomAll();

                oldPatterns = Patterns;

                Patterns = visuals;

                SpatialGrid = spatialGrid;

                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(null, true));

                UndoRedoManager.PermitExecutionFrom(this);
            });

            // The replaced visuals are released here, on the render thread, where render
            // descriptions must be disposed.
            oldPatterns?.Dispose();

            // Errors queued during the build are written under the project's file name.
            WriteVisualBuildErrorsToLogFile(parameter.ProjectDefinition.FileSource.FileName);
        }

        /// <summary>
        /// Skips colors already in the existing map or in this batch, so two patterns with the same
        /// custom color share one brush. Striped colors get a gradient stripe brush; solid colors
        /// get a plain color brush.
        /// </summary>
        private void AddBrushToCanvasAndMap(HSLColor color, BrushMap<HSLColor> sourceMap, Dictionary<HSLColor, int> map, bool isStriped)
        {
            if (sourceMap.ContainsKey(color) || map.ContainsKey(color))
                return;

            var index = isStriped ?
                Canvas.AddBrush(ProjectBrushes.MakeLinearGradientStripeBrush(Canvas.RenderTarget, color), true) :
                Canvas.AddBrush(color.Color);

            map.Add(color, index);
        }

        /// <summary>
        /// Existing keys in the destination win, and only new colors are copied in.
        /// </summary>
        private static void AppendToBrushMap<T>(BrushMap<T> sourceMap, BrushMap<T> destinationMap)
        {
            foreach (var element in sourceMap)
            {
                if (!destinationMap.ContainsKey(element.Key))
                    destinationMap.Add(element.Key, element.Value);
            }
        }

        /// <summary>
        /// Only colors whose style is Custom get brushes. Pattern and quota fills each get a solid
        /// brush, plus a striped one when their striped flag is set. The new maps are merged into
        /// Brushes on the UI thread, then undo/redo is re-permitted, pairing with the public
        /// AddCustomBrushes.
        /// </summary>
        private void AddCustomBrushes(AddCustomBrushesParameter parameter)
        {
            var mapSolid = new BrushMap<HSLColor>();
            var mapStriped = new BrushMap<HSLColor>();

            foreach (var pattern in parameter.Patterns)
            {
                if (pattern.PatternFillColorStyle == PatternFillColorStyle.Custom)
                {
                    AddBrushToCanvasAndMap(pattern.PatternFillColor, parameter.SolidMap, mapSolid, false);

                    if (pattern.PatternFillStriped)
                        AddBrushToCanvasAndMap(pattern.PatternFillColor, parameter.StripedMap, mapStriped, true);
                }

                if (pattern.QuotaFillColorStyle == PatternFillColorStyle.Custom)
                {
                    AddBrushToCanvasAndMap(pattern.QuotaFillColor, parameter.SolidMap, mapSolid, false);

                    if (pattern.QuotaFillStriped)
                        AddBrushToCanvasAndMap(pattern.QuotaFillColor, parameter.StripedMap, mapStriped, true);
                }
            }

            Dispatcher?.Invoke(() =>
            {
                AppendToBrushMap(mapSolid, Brushes.Custom);
                AppendToBrushMap(mapStriped, Brushes.StripedCustom);
            });

            UndoRedoManager.PermitExecutionFrom(this);
        }

        /// <summary>
        /// Unlike custom fills, every group color gets both a solid and a striped brush.
        /// </summary>
        private void AddGroupBrushes(AddGroupBrushesParameter parameter)
        {
            var mapSolid = new BrushMap<HSLColor>();
            var mapStriped = new BrushMap<HSLColor>();

            foreach (var group in parameter.Groups)
            {
                AddBrushToCanvasAndMap(group.Color, parameter.SolidMap, mapSolid, false);
                AddBrushToCanvasAndMap(group.Color, parameter.StripedMap, mapStriped, true);
            }

            Dispatcher?.Invoke(() =>
            {
                AppendToBrushMap(mapSolid, Brushes.Groups);
                AppendToBrushMap(mapStriped, Brushes.StripedGroups);
            });

            UndoRedoManager.PermitExecutionFrom(this);
        }

        /// <summary>
        /// Builds a new brush set, then re-brushes every perimeter on the UI thread so visuals pick
        /// up the new brushes.
        /// </summary>
        private void RebuildBrushes(RebuildBrushesParameter parameter)
        {
            Brushes = ProjectBrushes.Build(Canvas, parameter.ProjectDefinition);

            Dispatcher?.Invoke(() =>
            {
                Patterns.ForEach(p => p.Value.BrushPerimeterWithCurrentState());
            });

            UndoRedoManager.PermitExecutionFrom(this);
        }

        private void RemoveSpatialGridVisual()
        {
            if (_spatialGridVisual == null)
                return;

            Canvas.RemoveRenderDescriptions(_spatialGridVisual, true);

            _spatialGridVisual = null;
        }

        /// <summary>
        /// Non-null exactly while the grid overlay is on the canvas; the toggle and refresh methods
        /// rely on this.
        /// </summary>
        private SpatialGridVisual<Pattern> _spatialGridVisual = null;

        /// <summary>
        /// The grid is drawn with the common SpatialGridLine and Background brushes.
        /// </summary>
        private void BuildSpatialGridVisual(BuildSpatialGridVisualParameter<Pattern> parameter)
        {
            RemoveSpatialGridVisual();

            if (parameter.SpatialGrid == null)
                return;

            _spatialGridVisual = new SpatialGridVisual<Pattern>(Canvas, parameter.SpatialGrid, Brushes.Common[ProjectBrush.SpatialGridLine], Brushes.Common[ProjectBrush.Background]);

            Canvas.AddRenderDescriptions(_spatialGridVisual.RenderDescriptions, RenderDescriptionFlags.None, _spatialGridVisual);
        }

        /// <summary>
        /// This method replaces _factoryCts without cancelling the previous source. Undo and redo
        /// are re-permitted here only when the build is cancelled. Otherwise that happens in
        /// ProjectEditor_ChangesCompleted, which the dispatched event below triggers.
        /// </summary>
        private void NewPatternVisuals(NewPatternsParameter parameter)
        {
            // The new source is kept in a local, so the cancellation checks below use this build's
            // token even if the field is replaced meanwhile.
            if (parameter.DependencyContainer.ProjectDefinition == null)
                return;

            var factoryCts = new CancellationTokenSource(ResourceFactory.ResourceWaitTimeout);
            _factoryCts = factoryCts;

            PlacementGroups = new PlacementGroups(parameter.DependencyContainer.Project);

            var visuals = GenerateVisuals(parameter.DependencyContainer, parameter.Patterns, factoryCts.Token, parameter.IsSelected);

            if (factoryCts.Token.IsCancellationRequested)
            {
                visuals.Dispose();

                UndoRedoManager.PermitExecutionFrom(this);

                return;
            }

            // The descriptions are materialized once, so the same list is added to the canvas and
            // optionally copied into the parameter for the caller.
            var descriptions = visuals.Values.SelectMany(v => v.RenderDescriptions).ToList();

            Canvas.AddRenderDescriptions(descriptions);

            if (parameter.CollectDescriptions)
                parameter.Descriptions.AddRange(descriptions);

            // The visuals are added and ChangesCompleted is raised on the UI thread.
            // ProjectEditor_ChangesCompleted then sets bounds, grid and selection, and re-permits
            // undo/redo.
            Dispatcher?.Invoke(() =>
            {
                AddPatternVisuals(visuals);

                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter));
            });

            WriteVisualBuildErrorsToLogFile(parameter.DependencyContainer.ProjectDefinition.FileSource.FileName);
        }

        /// <summary>
        /// Iterates the parameter as old-to-new pairs. Each old visual is found by the old
        /// pattern's PersistentId and its descriptions are removed. The new visual keeps the old
        /// visual's selected state, or is unselected when no old visual exists.
        /// </summary>
        private PatternVisualDictionary GenerateVisuals(ReplacePatternsParameter parameter)
        {
            var parallelOptions = new ParallelOptions
            {
                CancellationToken = parameter.CancellationToken
            };

            var visuals = new ConcurrentBag<PatternVisual>();

            try
            {
                Parallel.ForEach(parameter, parallelOptions, p =>
                {
                    if (parameter.CancellationToken.IsCancellationRequested)
                        return;

                    var oldVisual = parameter.Visuals.TryGetValue(p.Key.PersistentId, out var v) ? v : null;

                    if (oldVisual != null)
                        Canvas.RemoveRenderDescriptions(oldVisual.RenderDescriptions, true);

                    var visual = new PatternVisual(this, this, parameter.DependencyContainer, p.Value, oldVisual?.IsSelected ?? false, false);

                    visuals.Add(visual);
                });
            }
            catch (OperationCanceledException) { }

            return new PatternVisualDictionary(visuals);
        }

        /// <summary>
        /// Without a definition it only re-permits undo/redo. A cancelled build disposes its
        /// visuals and re-permits. Otherwise it swaps visuals, bounds and grid on the UI thread,
        /// raises the selection events and ChangesCompleted, then logs errors and re-permits.
        /// </summary>
        private void ReplacePatternVisuals(ReplacePatternsParameter parameter)
        {
            if (parameter.DependencyContainer.ProjectDefinition == null)
            {
                UndoRedoManager.PermitExecutionFrom(this);
                return;
            }

            PlacementGroups = new PlacementGroups(parameter.DependencyContainer.Project);

            var visuals = GenerateVisuals(parameter);

            if (parameter.CancellationToken.IsCancellationRequested)
            {
                visuals.Dispose();

                UndoRedoManager.PermitExecutionFrom(this);

                return;
            }

            Canvas.AddRenderDescriptions(visuals.Values.SelectMany(v => v.RenderDescriptions));

            Dispatcher?.Invoke(() =>
            {
                ReplacePatternVisuals(parameter.Keys, visuals);

                Canvas.Bounds = parameter.Bounds.ToRectangleF();

                BuildSpatialGrid(parameter.Bounds);

                OnSelectedChanged();
                OnSelectedLocationsChanged();
                OnSelectedRotationChanged();

                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter));
            });

            WriteVisualBuildErrorsToLogFile(parameter.DependencyContainer.ProjectDefinition.FileSource.FileName);

            UndoRedoManager.PermitExecutionFrom(this);
        }

        /// <summary>
        /// Routes each request to its handler by parameter type. Types not listed here are ignored
        /// by this handler.
        /// </summary>
        private void Canvas_ChangesRequested(object sender, ChangesRequested e)
        {
            switch (e.Parameter)
            {
                case AddCustomBrushesParameter addBrushesParameter:
                    AddCustomBrushes(addBrushesParameter);
                    break;
                case AddGroupBrushesParameter addBrushesParameter:
                    AddGroupBrushes(addBrushesParameter);
                    break;
                case RebuildBrushesParameter rebuildBrushesParameter:
                    RebuildBrushes(rebuildBrushesParameter);
                    break;
                case NewPatternsParameter newPatternVisualsParameter:
                    NewPatternVisuals(newPatternVisualsParameter);
                    break;
                case ReplacePatternsParameter replacePatternVisualsParameter:
                    ReplacePatternVisuals(replacePatternVisualsParameter);
                    break;
                case BuildSpatialGridVisualParameter<Pattern> spatialGridVisualParameter:
                    BuildSpatialGridVisual(spatialGridVisualParameter);
                    break;
            }
        }

        /// <summary>
        /// Hides a visible info tip whenever the control is resized.
        /// </summary>
        private void ProjectEditor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (PatternInfoTipView.Visibility == Visibility.Visible)
            {
                PatternInfoTipView.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region IEditor Implementation

        /// <summary>
        /// Keyed by runtime type, so at most one action instance per type can be installed.
        /// </summary>
        private readonly Dictionary<Type, Action> _actions = new Dictionary<Type, Action>();

        private readonly Dictionary<Type, Feature> _features = new Dictionary<Type, Feature>();

        /// <summary>
        /// A duplicate type throws. Actions earlier in the same call stay installed. Each action's
        /// profiles are bound to its Execute method.
        /// </summary>
        public void AddActions(params Action[] actions)
        {
            foreach (var action in actions)
            {
                var type = action.GetType();

                if (_actions.ContainsKey(type))
                    throw new InvalidOperationException("Action has already been installed.");

                _actions.Add(type, action);

                InputEventManager.ProfileManager.AddProfiles(action.Profiles, action.Execute);
            }
        }

        /// <summary>
        /// Removal is by type, so any instance of the same type removes the installed one. The
        /// profiles removed are those of the instance passed in.
        /// </summary>
        public void RemoveActions(params Action[] actions)
        {
            foreach (var action in actions)
            {
                var type = action.GetType();
                _actions.Remove(type);
                InputEventManager.ProfileManager.RemoveProfiles(action.Profiles);
            }
        }

        /// <summary>
        /// Clears every input profile, including any not registered through AddActions.
        /// </summary>
        public void RemoveAllActions()
        {
            _actions.Clear();
            InputEventManager.ProfileManager.Clear();
        }

        /// <summary>
        /// Uses Dictionary.Add, so adding a second feature of the same type throws.
        /// </summary>
        public void AddFeatures(params Feature[] features)
        {
            foreach (var feature in features)
                _features.Add(feature.GetType(), feature);
        }

        public void RemoveFeatures(params Feature[] features)
        {
            foreach (var feature in features)
                _features.Remove(feature.GetType());
        }

        public void RemoveAllFeatures()
        {
            _features.Clear();
        }

        /// <summary>
        /// Returns null when the looked-up resource is not a Cursor.
        /// </summary>
        public Cursor GetCursor(string name) => BindCursorExtension.Get(name) as Cursor;

        /// <summary>
        /// A Cursor is applied as is, and a blank string resets to the default (null) cursor.
        /// Values of any other type are ignored.
        /// </summary>
        public void SetCursor(object cursor)
        {
            if (View == null)
                return;

            switch (cursor)
            {
                case Cursor cursorType:
                    View.Cursor = cursorType;
                    break;
                case string cursorName:
                    View.Cursor = string.IsNullOrWhiteSpace(cursorName) ? null : GetCursor(cursorName);
                    break;
            }
        }

        /// <summary>
        /// Sets the cursor first, and captures only if the view does not hold capture already.
        /// </summary>
        public void CaptureMouse(object cursor)
        {
            if (View == null)
                return;

            SetCursor(cursor);

            if (!View.IsMouseCaptured)
                View.CaptureMouse();
        }

        /// <summary>
        /// Releases capture before the cursor is changed.
        /// </summary>
        public void ReleaseMouseCapture(object cursor)
        {
            if (View == null)
                return;

            if (View.IsMouseCaptured)
                View.ReleaseMouseCapture();

            SetCursor(cursor);
        }

        /// <summary>
        /// T must be the exact runtime type the action was installed under; with no match, nothing
        /// runs.
        /// </summary>
        public void Run<T>(ProfileData data) where T : class
        {
            var type = typeof(T);

            if (_actions.TryGetValue(type, out var action))
                action.Execute(data);
        }

        /// <summary>
        /// Returns null when no feature of exactly type T is installed.
        /// </summary>
        public T GetFeature<T>() where T : class
        {
            var type = typeof(T);

            return _features.TryGetValue(type, out var feature) ? feature as T : null;
        }

        #endregion

        #region ViewContext

        public void ZoomAll()
        {
            if (!CanZoomAll())
                return;
            Canvas.ZoomAll();
        }

        public bool CanZoomAll()
        {
            return Canvas != null;
        }

        /// <summary>
        /// Combines the presentation bounds of the real or virtual selection. Aggregate needs at
        /// least one item, which CanZoomSelected guarantees.
        /// </summary>
        public void ZoomSelected()
        {
            if (!CanZoomSelected())
                return;

            var projected = Patterns.GetRealOrVirtualSelected().Select(p => p.GetPresentationBounds()).Aggregate((b1, b2) => b1.Combine(b2));
            var bounds = projected.ToRectangleF();

            Canvas.ZoomTo(bounds);
        }

        public bool CanZoomSelected()
        {
            return Patterns.GetRealOrVirtualSelected().Any();
        }

        public void ZoomToCopies()
        {
            if (!CanZoomToCopies())
                return;

            NestEditor.ZoomToCopiesOf(Patterns.Selected[0]);
        }

        /// <summary>
        /// Requires a canvas, a nest editor, exactly one selected pattern, and a copy of that
        /// pattern in the current nest.
        /// </summary>
        public bool CanZoomToCopies()
        {
            return Canvas != null && NestEditor != null && Patterns.Selected.Count == 1 && ProjectDefinition.Project.CurrentNest.Copies.Any(c => c.Source == Patterns.Selected[0]);
        }

        /// <summary>
        /// If any pattern has no visual, nothing happens, not even the zoom. After zooming, only
        /// the not-yet-selected patterns are toggled, so they become selected and the existing
        /// selection stays.
        /// </summary>
        public void ZoomTo(IReadOnlyList<Pattern> patterns)
        {
            if (patterns.Any(p => !Patterns.ContainsKey(p)))
                return;

            var bounds = new RectangularBounds(patterns.Select(p => p.GetPresentationBounds()));

            Canvas.ZoomTo(bounds.ToRectangleF());

            var patternsToSelect = patterns.Where(p => !Patterns[p].IsSelected).ToList();

            if (patternsToSelect.Count == 0)
                return;

            var report = new SelectPatternsReport(patternsToSelect);

            TogglePatternSelectionState(patternsToSelect, report);
        }

        #endregion

        #region NestEditor

        #region NestEditor Dependency Property

        public static readonly DependencyProperty NestEditor2Property = DependencyProperty.Register(
            "NestEditor",
            typeof(INestEditor),
            typeof(ProjectEditor),
            new PropertyMetadata(null));

        /// <summary>
        /// Optional. Every use here is null-checked, except ZoomToCopies, which CanZoomToCopies
        /// guards.
        /// </summary>
        public INestEditor NestEditor
        {
            get => (INestEditor)GetValue(NestEditor2Property);
            set => SetValue(NestEditor2Property, value);
        }

        #endregion

        #endregion

        #region Pattern Changing

        /// <summary>
        /// Acts only for NewPatternsParameter completions and finishes NewPatternVisuals on the UI
        /// thread. It updates bounds and grid, sets SelectedPattern to the first pattern when the
        /// batch was selected, raises the selection events, re-permits undo/redo and optionally
        /// zooms to all.
        /// </summary>
        private void ProjectEditor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            if (e.Parameter is NewPatternsParameter newPatternsParameter)
            {
                var bounds = newPatternsParameter.DependencyContainer.Project.GetBounds();

                Canvas.Bounds = bounds.ToRectangleF();
                BuildSpatialGrid(bounds);

                SelectedPattern = newPatternsParameter.IsSelected ? newPatternsParameter.Patterns[0] : null;

                OnSelectedChanged();
                OnSelectedLocationsChanged();
                OnSelectedRotationChanged();

                UndoRedoManager.PermitExecutionFrom(this);

                if (newPatternsParameter.ZoomAll)
                    ZoomAll();
            }
        }

        /// <summary>
        /// The settings' project values are captured in the data when it is created, so redo reuses
        /// them.
        /// </summary>
        public void ReplaceGroups(ReadOnlyCollection<Group> oldGroups, ReadOnlyCollection<Group> newGroups, OperationReport report)
        {
            var data = new ReplaceGroupData(oldGroups, newGroups, PresentationSettingsSource.ProjectSettings);

            UndoRedoManager.DualAction(data, UndoReplaceGroupsAction, ReplaceGroupsAction, report);
        }

        /// <summary>
        /// Applies the reversed changes and reversed pattern pairs to the model first. It then
        /// rebuilds the affected visuals with a five-minute token and syncs the nest editor and its
        /// alignment layers.
        /// </summary>
        private void UndoReplaceGroupsAction(ReplaceGroupData data)
        {
            var reversedChanges = data.Changes.ReverseChanges();
            var reversedPatternPair = data.ReversePatternChanges();

            _factoryCts = new CancellationTokenSource(TimeSpan.FromMinutes(5.0));
            ProjectDefinition.Project.ReplacePatternGroups(data.NewGroups, data.OldGroups, reversedPatternPair, reversedChanges);
            var parameter = new ReplacePatternsParameter(_factoryCts.Token, GetVisualDependencyContainer(), Patterns, reversedPatternPair, ProjectDefinition.Project.GetBounds(), GeometryResourceGeneration.New);

            Patterns.UpdateSelectionReferences(parameter.Keys);

            UndoRedoManager.PreventExecutionFrom(this);

            if (NestEditor != null)
            {
                NestEditor.SynchronizePatternChanges(reversedChanges);
                NestEditor.AlignmentManager.RefreshAlignmentLayers();
            }

            Canvas.RequestChanges(parameter);
        }

        /// <summary>
        /// The first run computes the changed patterns and changes and stores them on the data.
        /// Redo replays the stored ones, so the same pattern instances come back each time.
        /// </summary>
        private void ReplaceGroupsAction(ReplaceGroupData data)
        {
            if (data.Changes == null)
            {
                var (patterns, changes) = ProjectDefinition.Project.ReplacePatternGroups(data.OldGroups, data.NewGroups, data.Settings.SetGroupColorAutomatically);

                data.Changes = changes;
                data.Patterns = patterns;
            }
            else
            {
                ProjectDefinition.Project.ReplacePatternGroups(data.OldGroups, data.NewGroups, data.Patterns, data.Changes);
            }

            _factoryCts = new CancellationTokenSource(TimeSpan.FromMinutes(5.0));
            var parameter = new ReplacePatternsParameter(_factoryCts.Token, GetVisualDependencyContainer(), Patterns, data.Patterns, ProjectDefinition.Project.GetBounds(), GeometryResourceGeneration.New);

            Patterns.UpdateSelectionReferences(parameter.Keys);

            UndoRedoManager.PreventExecutionFrom(this);

            Patterns.PrepareRemoval(parameter.Keys);

            if (NestEditor != null)
            {
                NestEditor.SynchronizePatternChanges(data.Changes);
                NestEditor.AlignmentManager.RefreshAlignmentLayers();
            }

            Canvas.RequestChanges(parameter);
        }

        /// <summary>
        /// For header "Move" and an unnamed pattern with Id 3, this gives: Move: "No Name" (3)
        /// (Persistent: followed by the persistent id, then "), ". The trailing comma and space are
        /// kept.
        /// </summary>
        public string GetPatternsUndoHeader(string header, IEnumerable<Pattern> patterns)
        {
            var builder = new StringBuilder();

            foreach (var pattern in patterns)
            {
                builder.Append("\"");
                builder.Append(string.IsNullOrWhiteSpace(pattern.Name) ? "No Name" : pattern.Name);
                builder.Append("\" (");
                builder.Append(pattern.Id);
                builder.Append(") (Persistent: ");
                builder.Append(pattern.PersistentId);
                builder.Append("), ");
            }

            return $"{header}: {builder}";
        }

        /// <summary>
        /// Undo/redo stays blocked until the AddCustomBrushes handler merges the new brushes. The
        /// nest editor gets the same patterns.
        /// </summary>
        public void AddCustomBrushes(ReadOnlyCollection<Pattern> patterns)
        {
            UndoRedoManager.PreventExecutionFrom(this);

            var parameter = new AddCustomBrushesParameter(patterns, Brushes.Custom, Brushes.StripedCustom);

            Canvas.RequestChanges(parameter);

            NestEditor?.AddCustomBrushes(patterns);
        }

        /// <summary>
        /// Blocks undo/redo until the group-brush handler finishes; the nest editor is given the
        /// same groups.
        /// </summary>
        public void AddGroupBrushes(ReadOnlyCollection<Group> groups)
        {
            UndoRedoManager.PreventExecutionFrom(this);

            var parameter = new AddGroupBrushesParameter(groups, Brushes.Groups, Brushes.StripedGroups);

            Canvas.RequestChanges(parameter);

            NestEditor?.AddGroupBrushes(groups);
        }
        /// <summary>
        /// Maps old patterns to new ones. The first run records the model changes so redo replays
        /// them. The old keys are marked for removal before the visual rebuild request is posted.
        /// </summary>
        private void ReplacePatternsAction(ReplacePatternsData data)
        {
            _factoryCts = new CancellationTokenSource(TimeSpan.FromMinutes(5.0));

            var patterns = DictionaryExtensions.GetDictionary(data.OldPatterns, data.NewPatterns);

            if (data.Changes == null)
            {
                data.Changes = ProjectDefinition.Project.ReplacePatterns(patterns);
            }
            else
            {
                ProjectDefinition.Project.ReplacePatterns(patterns, data.Changes);
            }

            var parameter = new ReplacePatternsParameter(_factoryCts.Token, GetVisualDependencyContainer(), Patterns, patterns, ProjectDefinition.Project.GetBounds(), data.ResourceGeneration);

            Patterns.UpdateSelectionReferences(parameter.Keys);

            UndoRedoManager.PreventExecutionFrom(this);

            Patterns.PrepareRemoval(parameter.Keys);
            Canvas.RequestChanges(parameter);

            NestEditor?.SynchronizePatternChanges(data.Changes);
            NestEditor?.AlignmentManager.RefreshAlignmentLayers();
        }

        /// <summary>
        /// Builds the map in reverse, new to old, and applies reversed changes to the model and the
        /// nest editor.
        /// </summary>
        private void UndoReplacePatternsAction(ReplacePatternsData data)
        {
            _factoryCts = new CancellationTokenSource(TimeSpan.FromMinutes(5.0));

            var patterns = DictionaryExtensions.GetDictionary(data.NewPatterns, data.OldPatterns);

            var reversedChanges = data.Changes.ReverseChanges();

            ProjectDefinition.Project.ReplacePatterns(patterns, reversedChanges);

            var parameter = new ReplacePatternsParameter(_factoryCts.Token, GetVisualDependencyContainer(), Patterns, patterns, ProjectDefinition.Project.GetBounds(), data.ResourceGeneration);

            Patterns.UpdateSelectionReferences(parameter.Keys);

            UndoRedoManager.PreventExecutionFrom(this);

            Canvas.RequestChanges(parameter);

            NestEditor?.SynchronizePatternChanges(reversedChanges);
            NestEditor?.AlignmentManager.RefreshAlignmentLayers();
        }

        /// <summary>
        /// Unless the caller supplied groups, the groups of the new and old patterns are gathered
        /// so both directions can restore them. Old patterns leave the project and visual
        /// dictionary at once, along with their render descriptions. The new patterns are then
        /// added and a visual build is requested.
        /// </summary>
        public void ReplacePatternsWithDiversity(ReplacePatternsData data)
        {
            var descriptions = new List<RenderDescription>();

            var overrideGroups = data.OldPatternGroups.Any() || data.NewPatternGroups.Any();

            if (!overrideGroups)
            {

                foreach (var pattern in data.NewPatterns)
                {
                    // Guid.Empty means the pattern has no group, so there is nothing to collect.
                    if (pattern.Group == Guid.Empty)
                        continue;

                    if (ProjectDefinition.Project.PatternGroups.TryGetValue(pattern.Group, out var group) &&
                        !data.NewPatternGroups.Any(g => g.Id == group.Id))
                    {
                        data.NewPatternGroups.Add(group);
                    }
                }
            }

            foreach (var pattern in data.OldPatterns)
            {
                if (!overrideGroups && pattern.Group != Guid.Empty)
                {
                    if (ProjectDefinition.Project.PatternGroups.TryGetValue(pattern.Group, out var group) &&
                        !data.OldPatternGroups.Any(g => g.Id == group.Id))
                    {
                        data.OldPatternGroups.Add(group);
                    }
                }

                descriptions.AddRange(Patterns[pattern].RenderDescriptions);

                ProjectDefinition.Project.RemovePattern(pattern);
                Patterns.Remove(pattern);
            }

            Patterns.UpdateSelectionReferences(data.OldPatterns);

            ProjectDefinition.Project.AddPatterns(data.NewPatterns, data.NewPatternGroups);

            UndoRedoManager.PreventExecutionFrom(this);

            var parameter = new NewPatternsParameter(GetVisualDependencyContainer(), data.NewPatterns, null, true, false, false);

            Canvas.RemoveRenderDescriptions(descriptions);

            Canvas.RequestChanges(parameter);
        }

        /// <summary>
        /// Reversing the data swaps old and new, so the same routine performs the undo.
        /// </summary>
        public void UndoReplacePatternsWithDiversity(ReplacePatternsData data)
        {
            ReplacePatternsWithDiversity(data.ReverseChanges());
        }

        public event EventHandler VirtuallySelectedCleared;

        public void OnVirtuallySelectedCleared()
        {
            VirtuallySelectedCleared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The firstPattern flag is computed before the add, so it is true only when the project
        /// had no patterns. The brush requests are posted before the pattern request.
        /// </summary>
        private void AddPatternsAction(AddPatternsData data)
        {
            UndoRedoManager.PreventExecutionFrom(this);

            var firstPattern = !ProjectDefinition.Project.Patterns.Any();

            ProjectDefinition.Project.AddPatterns(data.Patterns, data.Groups);

            AddCustomBrushes(data.Patterns);
            AddGroupBrushes(data.Groups);

            var parameter = new NewPatternsParameter(GetVisualDependencyContainer(), data.Patterns, data.Groups, data.IsSelected, false, firstPattern);

            Canvas.RequestChanges(parameter);

            NestEditor?.AlignmentManager.RefreshAlignmentLayers();
        }

        /// <summary>
        /// Undoes an add synchronously: it removes model entries, render descriptions and visuals,
        /// then recomputes bounds and grid. It finishes by raising ChangesCompleted without a
        /// parameter.
        /// </summary>
        private void RemovePatternsAction(AddPatternsData data)
        {
            ProjectDefinition.Project.RemovePatterns(data.Patterns);

            var descriptions = data.Patterns.SelectMany(p => Patterns[p].RenderDescriptions);

            Canvas.RemoveRenderDescriptions(descriptions, true);

            Patterns.RemoveRange(data.Patterns);

            NestEditor?.AlignmentManager.RefreshAlignmentLayers();

            var bounds = ProjectDefinition.Project.GetBounds();

            Canvas.Bounds = bounds.ToRectangleF();

            BuildSpatialGrid(bounds);

            SelectedPattern = null;

            OnSelectedChanged();
            OnSelectedLocationsChanged();
            OnSelectedRotationChanged();

            ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs());
        }

        public void AddPattern(Pattern pattern, OperationReport report, NewItemSelectionAction selectionAction = NewItemSelectionAction.DoNothing)
        {
            AddPatterns(new List<Pattern> { pattern }.ToReadOnly(), report, selectionAction);
        }

        /// <summary>
        /// Passes null groups to the full overload.
        /// </summary>
        public void AddPatterns(ReadOnlyCollection<Pattern> patterns, OperationReport report, NewItemSelectionAction selectionAction = NewItemSelectionAction.DoNothing)
        {
            AddPatterns(patterns, null, report, selectionAction);
        }

        /// <summary>
        /// The SelectOnlyNew choice clears the current selection before the add. Both SelectOnlyNew
        /// and SelectNew mark the new visuals as selected.
        /// </summary>
        public void AddPatterns(ReadOnlyCollection<Pattern> patterns, ReadOnlyCollection<Group> groups, OperationReport report, NewItemSelectionAction selectionAction = NewItemSelectionAction.DoNothing)
        {
            // A refused add still raises ChangesCompleted, so listeners get a completion signal
            // even though nothing was added.
            if (!CanAddPatterns)
            {
                Debugger.Break();

                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs());

                return;
            }

            // Clearing the old selection first leaves only the new patterns selected once they are
            // added.
            if (selectionAction == NewItemSelectionAction.SelectOnlyNew)
                DeselectAllPatterns();

            var addPatternsAction = new AddPatternsData(patterns, groups,
                 selectionAction == NewItemSelectionAction.SelectOnlyNew ||
                 selectionAction == NewItemSelectionAction.SelectNew);

            UndoRedoManager.DualAction(addPatternsAction, RemovePatternsAction, AddPatternsAction, report);
        }

        /// <summary>
        /// Wraps the single pair in one-item lists for ReplacePatterns.
        /// </summary>
        public void ReplacePattern(Pattern oldPattern, Pattern newPattern, OperationReport report, GeometryResourceGeneration resourceGeneration = GeometryResourceGeneration.New)
        {
            var oldPatterns = new List<Pattern> { oldPattern }.ToReadOnly();
            var newPatterns = new List<Pattern> { newPattern }.ToReadOnly();

            ReplacePatterns(oldPatterns, newPatterns, report, resourceGeneration);
        }

        /// <summary>
        /// Refused only when both editing and location changes are disallowed; a refusal still
        /// raises ChangesCompleted.
        /// </summary>
        public void ReplacePatterns(ReadOnlyCollection<Pattern> oldPatterns, ReadOnlyCollection<Pattern> newPatterns, OperationReport report, GeometryResourceGeneration resourceGeneration = GeometryResourceGeneration.New)
        {
            if (!CanEditPatterns && !CanChangePatternLocation)
            {
                Debugger.Break();

                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs());

                return;
            }

            var replacePatternsAction = new ReplacePatternsData(oldPatterns, newPatterns, resourceGeneration);

            UndoRedoManager.DualAction(
                replacePatternsAction,
                UndoReplacePatternsAction,
                ReplacePatternsAction,
                report);
        }

        /// <summary>
        /// Prompts by default, through RemovePatterns.
        /// </summary>
        public bool RemovePattern(Pattern pattern)
        {
            var removePatterns = new List<Pattern> { pattern }.ToReadOnly();
            var report = new RemovePatternsReport(removePatterns);

            return RemovePatterns(removePatterns, report);
        }

        /// <summary>
        /// Restores patterns and groups and rebuilds their visuals. Each trimmed nest (Value) is
        /// then replaced by its original (Key), the reverse of the removal action.
        /// </summary>
        private void UndoRemovePatternsAction(RemovePatternsData data)
        {
            UndoRedoManager.PreventExecutionFrom(this);

            ProjectDefinition.Project.AddPatterns(data.Container.Patterns, data.Container.Groups);

            var parameter = new NewPatternsParameter(GetVisualDependencyContainer(), data.Container.Patterns, null, true, false, false);

            Canvas.RequestChanges(parameter);

            foreach (var pair in data.Nests)
                ProjectDefinition.Project.ReplaceNest(pair.Value, pair.Key);

            NestEditor?.RebuildCanvas();
        }

        /// <summary>
        /// Acts only on patterns that still have visuals. The first run groups copies by material
        /// template and then by nest index, removes them from each nest, and records
        /// original-to-trimmed pairs; redo replays those pairs. For example, copies in nests 0 and
        /// 1 of one template give two recorded replacements.
        /// </summary>
        private void RemovePatternsAction(RemovePatternsData data)
        {
            var patterns = data.Container.Patterns.Where(Patterns.ContainsKey).ToList();

            if (patterns.Count == 0)
                return;

            if (data.Nests.Any() == false)
            {
                foreach (var materialGroup in data.Container.CopyContainers.GroupBy(i => i.MaterialTemplate))
                {
                    var nestSelector = materialGroup.GroupBy(i => i.NestIndex);
                    var template     = materialGroup.Key;

                    foreach (var nestIndex in nestSelector)
                    {
                        var index = nestIndex.Key;
                        var copies = nestIndex.Select(i => i.Copy).ToList();

                        var from = ProjectDefinition.Project.GetNest(template, index);
                        var to = from.With(null, from.Copies.Except(copies));

                        ProjectDefinition.Project.ReplaceNest(from, to);

                        data.Nests.Add(from, to);
                    }
                }
            }
            else
            {
                foreach (var pair in data.Nests)
                    ProjectDefinition.Project.ReplaceNest(pair.Key, pair.Value);
            }

            var descriptions = patterns.SelectMany(p => Patterns[p].RenderDescriptions);

            Canvas.RemoveRenderDescriptions(descriptions);

            // Patterns are marked for removal before they leave the dictionary and the project.
            Patterns.PrepareRemoval(patterns);

            foreach (var pattern in patterns)
            {
                Patterns.Remove(pattern);
                ProjectDefinition.Project.RemovePattern(pattern);
            }

            var bounds = ProjectDefinition.Project.GetBounds();

            Canvas.Bounds = bounds.ToRectangleF();

            BuildSpatialGrid(bounds);

            SelectedPattern = null;

            OnSelectedChanged();
            OnSelectedLocationsChanged();
            OnSelectedRotationChanged();

            ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs());

            NestEditor?.RebuildCanvas();
        }

        /// <summary>
        /// Keeps only patterns whose PersistentId is in the project. The operation container then
        /// decides the final list and the copy visuals, possibly by prompting. The result is false
        /// when any stage leaves nothing, or when removal is not allowed.
        /// </summary>
        public bool RemovePatterns(IReadOnlyList<Pattern> patterns, OperationReport report, bool promptForRemoval = true)
        {
            if (!CanRemovePatterns)
            {
                Debugger.Break();

                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs());

                return false;
            }

            var patternsToRemove = patterns.Where(p => ProjectDefinition.Project.Patterns.Any(p2 => p2.PersistentId == p.PersistentId)).ToList();

            if (patternsToRemove.Count == 0)
                return false;

            var (removePatterns, copyVisuals) =
                OperationContainer.GetPatternsToRemoveWithConfirmation(patternsToRemove, promptForRemoval);

            if (removePatterns.Count == 0)
                return false;

            // The container also stores every group used by a removed pattern, so undo can add
            // those groups back.
            var container = new PatternContainer(removePatterns.AsReadOnly(), copyVisuals.AsReadOnly(),
                    ProjectDefinition.Project.PatternGroups.Values.Where(g => removePatterns.Any(p => p.Group == g.Id)).ToList().AsReadOnly());
            var removePatternsAction = new RemovePatternsData(container);

            UndoRedoManager.DualAction(
                    removePatternsAction,
                    UndoRemovePatternsAction,
                    RemovePatternsAction,
                    report);

            return true;
        }
        #endregion

        #region Tooling

        public void AddPlottingTool(Tool tool, IToolCollectionSource collectionSource)
        {
            var report = new AddPlottingToolReport(tool);

            var data = new AddPlottingToolData(tool, collectionSource);

            UndoRedoManager.DualAction(data, d => { }, AddToolAction, report);
        }

        /// <summary>
        /// The tool's index is looked up in the collection at run time, then tooling is refreshed
        /// and both canvases are rebuilt.
        /// </summary>
        private void AddToolAction(AddPlottingToolData data)
        {
            var toolIndex = data.ToolCollectionSource.GetToolCollection().GetToolIndex(data.Tool);

            ProjectDefinition.Project.AddToolReference(data.Tool, toolIndex);
            ProjectDefinition.RefreshTooling();

            RebuildCanvas();

            NestEditor?.RebuildCanvas();
        }

        public void RemovePlottingTool(Tool tool, Tool replacementTool, IToolCollectionSource collectionSource)
        {
            var report = new RemovePlottingToolReport(tool);

            var data = new RemovePlottingToolData(tool, replacementTool, collectionSource);

            UndoRedoManager.DualAction(data, d => { }, RemoveToolAction, report);
        }

        /// <summary>
        /// Does nothing when the tool has no layer. An existing layer for the replacement tool is
        /// reused; otherwise a new layer named after that tool is made.
        /// </summary>
        private void RemoveToolAction(RemovePlottingToolData data)
        {
            var layer = ProjectDefinition.ToolMap.GetLayer(data.Tool);

            if (layer == null)
                return;

            var replacementLayer = ProjectDefinition.ToolMap.GetLayer(data.ReplacementTool) ?? new Layer(data.ReplacementTool.Name);

            ProjectDefinition.Project.ReplaceLayer(layer, replacementLayer);
            ProjectDefinition.Project.ReplaceToolReference(replacementLayer, data.ToolCollectionSource.GetToolCollection().GetToolReference(data.ReplacementTool));
            ProjectDefinition.RefreshTooling();

            RebuildCanvas();

            NestEditor?.RebuildCanvas();
        }

        public void ReplacePlottingTool(Tool oldTool, Tool newTool, IToolCollectionSource toolCollectionSource)
        {
            var data = new ReplacePlottingToolData(oldTool, newTool, toolCollectionSource);
            var report = new ReplacePlottingToolReport(oldTool, newTool);

            UndoRedoManager.DualAction(data, d => { }, ReplacePlottingToolAction, report);
        }

        /// <summary>
        /// Refreshes tooling from the project definition and rebuilds both canvases.
        /// </summary>
        private void ReplacePlottingToolAction(ReplacePlottingToolData data)
        {
            ProjectDefinition.RefreshTooling();

            RebuildCanvas();

            NestEditor?.RebuildCanvas();
        }

        #endregion

        #region Mouse Only Events

        /// <summary>
        /// The edges count as inside: with a width of 800, x = 800 is inside and x = 800.5 is
        /// outside.
        /// </summary>
        public bool IsOutsideView(System.Windows.Point point)
        {
            return point.X < 0 || point.X > View.ActualWidth ||
                   point.Y < 0 || point.Y > View.ActualHeight;
        }

        #endregion

        public void UpdatePatternPerimeterFills()
        {
            UpdatePatternPerimeterFills(Patterns.Patterns);
        }

        /// <summary>
        /// Every pattern passed in must have a visual, since the indexer is used without a check.
        /// </summary>
        public void UpdatePatternPerimeterFills(IEnumerable<Pattern> patterns)
        {
            var visuals = patterns.Select(p => Patterns[p]);

            foreach (var visual in visuals)
                visual.BrushPerimeterWithCurrentState();

            Canvas.Render();
        }

        /// <summary>
        /// A null list means every pattern. Each visual's flip icon is updated against the current
        /// nest and its own selected state.
        /// </summary>
        public void UpdatePatternFlipIcon(IEnumerable<Pattern> patterns = null)
        {
            (patterns ?? Patterns.Patterns).ForEach(p => Patterns[p].UpdateFlipIconState(ProjectDefinition.Project.CurrentNest, p, Patterns[p].IsSelected));
            
            Canvas.Render();
        }

        /// <summary>
        /// Enters ContextMenuActive only from None, which avoids the same-type throw in the
        /// CurrentState setter.
        /// </summary>
        private void ContextMenuOpened()
        {
            if (CurrentState is not Core.Editors.States.None)
                return;

            CurrentState = new Core.Editors.States.ContextMenuActive();
        }

        private RelayCommand _contextMenuOpenedCommand;
        public RelayCommand ContextMenuOpenedCommand => _contextMenuOpenedCommand ?? 
            (_contextMenuOpenedCommand = new RelayCommand(ContextMenuOpened, false));

        /// <summary>
        /// Returns to None only if the menu state is still current.
        /// </summary>
        private void ContextMenuClosed()
        {
            if (CurrentState is not Core.Editors.States.ContextMenuActive)
                return;

            CurrentState = new Core.Editors.States.None();
        }

        private RelayCommand _contextMenuClosedCommand;
        public RelayCommand ContextMenuClosedCommand => _contextMenuClosedCommand ??
                                                        (_contextMenuClosedCommand = new RelayCommand(ContextMenuClosed, false));

        /// <summary>
        /// CancelContextMenuOpeningOnce suppresses exactly one opening and then returns the editor
        /// to None. Any other state except None also suppresses the menu, leaving the state
        /// unchanged.
        /// </summary>
        private void Canvas_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var hasCanceledInputAndContextMenuOpening = CurrentState is Core.Editors.States.CancelContextMenuOpeningOnce;

            // Cancel if the state is not 'None
            if (hasCanceledInputAndContextMenuOpening || CurrentState is not Core.Editors.States.None)
            {
                if(hasCanceledInputAndContextMenuOpening)
                    CurrentState = new Core.Editors.States.None();

                e.Handled = true;
                return;
            }

            CurrentState = new Core.Editors.States.ContextMenuActive();
        }

        /// <summary>
        /// Leaves non-menu states alone, since another state may already have replaced
        /// ContextMenuActive.
        /// </summary>
        private void Canvas_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            if (CurrentState is not Core.Editors.States.ContextMenuActive)
                return;

            CurrentState = new Core.Editors.States.None();
        }

        /// <summary>
        /// A one-shot handler attached by OpenContextMenu; it detaches itself on first use.
        /// </summary>
        private void Canvas_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ((ContextMenu)sender).Opened -= Canvas_ContextMenu_Opened;

            CurrentState = new Core.Editors.States.ContextMenuActive();
        }

        /// <summary>
        /// Detaches itself like the Opened handler, then restores None only from the menu state.
        /// </summary>
        private void Canvas_ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            ((ContextMenu)sender).Closed -= Canvas_ContextMenu_Closed;

            if (CurrentState is not Core.Editors.States.ContextMenuActive)
                return;

            CurrentState = new Core.Editors.States.None();
        }

        public void OpenContextMenu()
        {
            // The pattern match is true when there is no canvas or menu, or when the menu is
            // already open.
            if(Canvas?.ContextMenu is not { IsOpen: false } || CurrentState is Core.Editors.States.ContextMenuActive)
                return;

            // Usually the above condition alone would suffice in determining if a right click is active.
            // However, if the user opens the menu via the mouse and then uses the keyboard to navigate
            // around while the menu is open then this will result in issues with handling the state.
            // To alleviate the issues, we add event handlers for when the menu is opened or closed
            // so that we can update the escape state accordingly.
            Canvas.ContextMenu.Opened += Canvas_ContextMenu_Opened;
            Canvas.ContextMenu.Closed += Canvas_ContextMenu_Closed;

            Canvas.ContextMenu.IsOpen = true;
        }

        #region TemplatePart Methods

        /// <summary>
        /// A missing or wrongly typed part throws, so a template without these parts fails at apply
        /// time.
        /// </summary>
        private T GetTemplatePart<T>(string partName) where T : class
        {
            if (GetTemplateChild(partName) is not T templatePart)
                throw new NotImplementedException("Required template part not implemented.");

            return templatePart;
        }

        /// <summary>
        /// Detaches the handlers OnApplyTemplate attached. Canvas.Loaded is not detached here
        /// because Canvas_Loaded removes itself. The marquee path and info tip are taken out of the
        /// overlay.
        /// </summary>
        private void ClearTemplateParts()
        {
            if (View != null)
            {
                View.GotKeyboardFocus -= View_GotKeyboardFocus;
                View.LostKeyboardFocus -= View_LostKeyboardFocus;
                View.MouseLeave -= View_MouseLeave;
            }

            if (Canvas != null)
            {
                Canvas.InitialRequested -= Canvas_InitialRequested;
                Canvas.ChangesRequested -= Canvas_ChangesRequested;
                Canvas.ContextMenuOpening -= Canvas_ContextMenuOpening;
                Canvas.ContextMenuClosing -= Canvas_ContextMenuClosing;

            }

            if (Overlay != null)
            {
                Overlay.Children.Remove(SelectionMarquee.Path);
                Overlay.Children.Remove(PatternInfoTipView);
            }
        }

        /// <summary>
        /// Clears the previous parts first, so applying a template again does not add handlers
        /// twice. Zoom settings and statistics are copied to the canvas because their change
        /// callbacks skip while Canvas is null. InputEventManager is initialized last, once View
        /// and Canvas both exist.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ClearTemplateParts();

            View = GetTemplatePart<Border>("PART_View");
            View.GotKeyboardFocus += View_GotKeyboardFocus;
            View.LostKeyboardFocus += View_LostKeyboardFocus;
            View.MouseLeave += View_MouseLeave;

            Canvas = GetTemplatePart<Canvas>("PART_Canvas");
            Canvas.DebugIdentifier = this;
            Canvas.Statistics = CanvasStatistics;
            Canvas.Loaded += Canvas_Loaded;
            Canvas.InitialRequested += Canvas_InitialRequested;
            Canvas.ChangesRequested += Canvas_ChangesRequested;
            Canvas.ContextMenuOpening += Canvas_ContextMenuOpening;
            Canvas.ContextMenuClosing += Canvas_ContextMenuClosing;
            Canvas.ZoomFactorConstant = ZoomFactor;
            Canvas.InvertZoomDirection = InvertZoomDirection;

            Overlay = GetTemplatePart<System.Windows.Controls.Canvas>("PART_Overlay");
            Overlay.Children.Add(SelectionMarquee.Path);

            PatternInfoTipView = new PatternInfoTipView
            {
                IsHitTestVisible = false,
                Visibility = Visibility.Collapsed,
                Opacity = 0.0
            };
            Overlay.Children.Add(PatternInfoTipView);

            InputEventManager.Initialize(View, Canvas);
        }

        #endregion
    }
}
