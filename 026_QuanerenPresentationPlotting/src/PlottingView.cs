/*
 * A WPF templated control that draws the copies of a nest on a render canvas, shows them either
 * zoomable or horizontally scrollable, moves a frame line across them, keeps a spatial grid over
 * the copies and tracks a recut state for each copy. OnApplyTemplate wires the canvas events. The
 * canvas then calls back through InitialRequested or ChangesRequested, where visuals, frame line
 * and grid are built. The results are published to the control in one Dispatcher.Invoke. A change
 * of the project's current nest triggers a new initial request. Cleanup unhooks everything and
 * queues the template-part teardown before the render thread stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Parameters;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Plotting.Parameters;
using Quaneren.Presentation.Plotting.Recuts;
using Quaneren.Presentation.Plotting.Visuals;
using Quaneren.Plotting;
using SharpDX;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Plotting
{
    /// <summary>
    /// OnApplyTemplate fetches these three parts by name and wires canvas and scroll bar events on
    /// them.
    /// </summary>
    [TemplatePart(Name = "PART_View", Type = typeof (Border))]
    [TemplatePart(Name = "PART_Canvas", Type = typeof (Core.Rendering.Canvas))]
    [TemplatePart(Name = "PART_ScrollBar", Type = typeof (ScrollBar))]
    public class PlottingView : PlottingViewBase, IPlottingView
    {
        /// <summary>
        /// Defaults to Zoomable and binds two-way. A change zooms all again and resets the scroll
        /// bar.
        /// </summary>
        public static readonly DependencyProperty ViewModeProperty =
            DependencyProperty.Register(
                nameof(ViewMode),
                typeof (PlottingViewMode),
                typeof (PlottingView),
                new FrameworkPropertyMetadata(PlottingViewMode.Zoomable, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnViewModeChanged));

        /// <summary>
        /// Registered in the static constructor with a default of true. Turning it on builds one
        /// CopyRecut per visual, and turning it off drops them.
        /// </summary>
        public static readonly DependencyProperty EnableRecutsProperty;

        /// <summary>
        /// Actions register their input profiles in its ProfileManager. It is initialized with the
        /// view and canvas in OnApplyTemplate and unregistered in Cleanup.
        /// </summary>
        public InputEventManager InputEventManager { get; } = new InputEventManager();

        /// <summary>
        /// Non-null only while the grid overlay is drawn. ToggleSpatialGridRendering uses this to
        /// decide between removing and building the overlay.
        /// </summary>
        private SpatialGridVisual<Copy>? _spatialGridVisual;

        /// <summary>
        /// Kept even while no frame line graphic exists, so the next initial build places the line
        /// here. ZoomTo also keeps this x in view.
        /// </summary>
        private float _currentFrameLinePosition;

        /// <summary>
        /// Replaced after every nest build, created lazily through SpatialGrid, and dropped in
        /// Cleanup.
        /// </summary>
        private SpatialGrid<Copy>? _spatialGrid;

        /// <summary>
        /// Holds one CopyRecut per visual key, each subscribed to Copy_RecutChanged, filled by
        /// AddOverlays.
        /// </summary>
        public Dictionary<Copy, CopyRecut> RecutMap { get; } = new Dictionary<Copy, CopyRecut>();

        public PlottingView()
        {
            // The control acts as its own resource lifetime manager. Later ReferenceEquals checks
            // against it decide whether visuals are disposed or only cleared.
            ResourceLifetimeManager = this;
            HitTester = new PlottingHitTester(this);
        }

        public PlottingHitTester HitTester { get; }

        public ScrollBar? ScrollBar { get; private set; }

        /// <summary>
        /// Stores the x position and shifts the frame line element by a pure x translation. For
        /// example, 120 gives Matrix3x2.Translation(120, 0). It then renders the canvas again.
        /// </summary>
        public void SetFrameLinePosition(float position)
        {
            _currentFrameLinePosition = position;

            // Before the first initial build there is no description, so only the stored value
            // changes.
            if (FrameLineRenderDescription == null)
                return;

            if (!FrameLineRenderDescription.IsVisible)
                FrameLineRenderDescription.IsVisible = true;

            FrameLineRenderDescription.ElementAs<GeometryElement>(e => e.SetTransform(Matrix3x2.Translation(position, 0)));

            Canvas.Render();
        }

        private RenderDescription? FrameLineRenderDescription { get; set; }

        private void Project_CurrentNestChanged(PresentationProject project, Nest previousNest, Nest currentNest)
        {
            // The parameter is built on the dispatcher thread, and the canvas then runs a full
            // initial build for the new nest.
            Canvas?.RequestInitial(Dispatcher?.Invoke(GetInitialRequestedParameter));
        }

        protected override void OnProjectDefinitionPropertyChanged(ProjectDefinition? oldDefinition, ProjectDefinition? newDefinition)
        {
            // Unsubscribing from the old project before subscribing to the new one keeps exactly
            // one handler on the current project.
            if (oldDefinition != null)
                oldDefinition.Project.CurrentNestChanged -= Project_CurrentNestChanged;

            if (newDefinition != null)
                newDefinition.Project.CurrentNestChanged += Project_CurrentNestChanged;

            base.OnProjectDefinitionPropertyChanged(oldDefinition, newDefinition);
        }

        /// <summary>
        /// Zooms all for the new mode, then moves the scroll bar back to its start.
        /// </summary>
        private void OnViewModeChanged()
        {
            ZoomAll();

            if (ScrollBar != null)
                ScrollBar.Value = 0;
        }

        private static void OnViewModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((PlottingView) sender).OnViewModeChanged();
        }

        public PlottingViewMode ViewMode
        {
            get => (PlottingViewMode) GetValue(ViewModeProperty);
            set => SetValue(ViewModeProperty, value);
        }

        static PlottingView()
        {
            EnableRecutsProperty =
                DependencyProperty.Register(
                    nameof(EnableRecuts),
                    typeof (bool),
                    typeof (PlottingView),
                    new PropertyMetadata(true, OnEnableRecutsPropertyChanged));

            // Lets the theme style keyed by PlottingView supply the control template that holds
            // the three parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (PlottingView), new FrameworkPropertyMetadata(typeof (PlottingView)));
        }

        /// <summary>
        /// Enabling rebuilds the map from the current visuals, and disabling unsubscribes and
        /// empties it.
        /// </summary>
        private void OnEnableRecutsPropertyChanged(bool newValue)
        {
            if (newValue)
                AddOverlays();
            else
                ClearOverlays();
        }

        private static void OnEnableRecutsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PlottingView view)
                view.OnEnableRecutsPropertyChanged((bool) e.NewValue);
        }

        public bool EnableRecuts
        {
            get => (bool) GetValue(EnableRecutsProperty);
            set => SetValue(EnableRecutsProperty, value);
        }

        public event EventHandler? RecutCountChanged;

        /// <summary>
        /// Never returns null: with no build yet, it creates and keeps an empty grid.
        /// </summary>
        public SpatialGrid<Copy> SpatialGrid => _spatialGrid ?? (_spatialGrid = new SpatialGrid<Copy>());

        /// <summary>
        /// Each action's profiles are registered with its Execute as callback. RemoveActions takes
        /// them off again by their profiles alone.
        /// </summary>
        public void AddActions(params Action[] actions)
        {
            foreach (var action in actions)
                InputEventManager.ProfileManager.AddProfiles(action.Profiles, action.Execute);
        }

        public void RemoveActions(params Action[] actions)
        {
            foreach (var action in actions)
                InputEventManager.ProfileManager.RemoveProfiles(action.Profiles);
        }

        public void RemoveAllActions()
        {
            InputEventManager.ProfileManager.Clear();
        }

        /// <summary>
        /// Picks the zoom orientation from ViewMode and then zooms the canvas to its bounds. Does
        /// nothing until the template has supplied a canvas.
        /// </summary>
        private void ZoomAll()
        {
            if (Canvas == null)
                return;

            switch (ViewMode)
            {
                case PlottingViewMode.Zoomable:
                    if (Canvas.ZoomOrientation != ZoomOrientation.Center)
                        Canvas.ZoomOrientation = ZoomOrientation.Center;
                    break;
                // When the orientation is already FitToHeight, the scroll range is recomputed here
                // directly. Otherwise only the orientation is switched before Canvas.ZoomAll.
                case PlottingViewMode.Scrollable:
                    // If a workpiece width is initially too wide for the viewer area
                    // then we must open the viewer using a FillHorizontal zoom to make
                    // place for the Scrollbar.
                    if (Canvas.ZoomOrientation == ZoomOrientation.FitToHeight)
                        CalculateScrollBarRange();
                    else
                        Canvas.ZoomOrientation = ZoomOrientation.FitToHeight;
                    break;
                default:
                    // Any ViewMode value outside the two cases throws.
                    throw new ArgumentOutOfRangeException();
            }

            Canvas.ZoomAll();
        }

        public void ZoomTo(Copy copy)
        {
            Dispatcher?.Invoke(() =>
            {
                var copyBounds = copy.GetBounds();
                var tMin = copyBounds.Min.X * Canvas.Viewer.ScaleFactor;
                // The right target covers whichever lies further right, the copy or the frame
                // line, plus a 15 pixel margin.
                var tMax = Math.Max(_currentFrameLinePosition, copyBounds.Max.X) * Canvas.Viewer.ScaleFactor + 15;
                if (ScrollBar.Value < tMax)
                {
                    // Value never goes below the view width, which is also the scroll bar's
                    // minimum.
                    ScrollBar.Value = Math.Max(View.ActualWidth, tMax);
                }
                else if (ScrollBar.Value - View.ActualWidth > tMin)
                {
                    ScrollBar.Value = View.ActualWidth + tMin;
                }
            });
        }

        /// <summary>
        /// Returns an empty grid when there are no visuals or the bounds are empty. Otherwise it
        /// builds a grid over the visual keys using each copy's bounds, and times the build and
        /// records its maximum depth in the canvas statistics when they exist.
        /// </summary>
        private SpatialGrid<Copy> BuildSpatialGrid(PlottingVisualDictionary visuals, RectangularBounds bounds)
        {
            // Canvas statistics are read on the dispatcher thread.
            var canvasStatistics = Dispatcher?.Invoke(() => CanvasStatistics);
            var keys = visuals.Keys.ToList();

            if (keys.Count == 0 || bounds.IsEmpty)
                return new SpatialGrid<Copy>();

            canvasStatistics?.SpatialGridConstruction.Start();

            var spatialGrid = new SpatialGrid<Copy>(
                bounds,
                keys,
                c => c.GetBounds(),
                new System.Windows.Size(1.95E-2, 1.95E-2),
                5);

            canvasStatistics?.SpatialGridConstruction.Stop();

            if (canvasStatistics != null)
                canvasStatistics.MaximumSpatialGridDepth = spatialGrid.MaximumDepth;

            return spatialGrid;
        }

        /// <summary>
        /// The sender must be a CopyRecut. Copies without a visual are ignored and raise no
        /// RecutCountChanged.
        /// </summary>
        private void Copy_RecutChanged(object? sender, EventArgs e)
        {
            var recut = (CopyRecut) sender;
            if (!Visuals.TryGetValue(recut.Copy, out var visual))
                return;

            // Recut shows the copy as Recut, and anything else shows it as Finished.
            visual.VisualState = recut.Recut ? PlottingVisualState.Recut : PlottingVisualState.Finished;
            RecutCountChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unsubscribes every recut before emptying the map, so removed entries stop driving visual
        /// states.
        /// </summary>
        private void ClearOverlays()
        {
            RecutMap.ForEach(i => {
                i.Value.RecutChanged -= Copy_RecutChanged;
            });
            RecutMap.Clear();
        }

        /// <summary>
        /// Clears first, so rebuilding after a nest change neither double-subscribes nor adds a key
        /// twice.
        /// </summary>
        private void AddOverlays()
        {
            ClearOverlays();

            foreach (var pair in Visuals)
            {
                var recut = new CopyRecut(pair.Key);
                recut.RecutChanged += Copy_RecutChanged;
                RecutMap.Add(pair.Key, recut);
            }
        }

        /// <summary>
        /// The minimum corner comes from the material alone, and the maximum is the larger of nest
        /// and material on each axis. For example, material (0,0)-(3000,1500) with nest maximum
        /// (3200,1400) gives (0,0)-(3200,1500).
        /// </summary>
        public RectangularBounds GetBounds(Nest currentNest)
        {
            var materialBounds = currentNest.Material.GetBounds();
            var nestBounds = currentNest.GetBounds();
            return new RectangularBounds(new[]
            {
                materialBounds.Min,
                new Point2d(nestBounds.Max.X > materialBounds.Max.X ? nestBounds.Max.X : materialBounds.Max.X,
                    nestBounds.Max.Y > materialBounds.Max.Y ? nestBounds.Max.Y : materialBounds.Max.Y)
            });
        }

        /// <summary>
        /// Raised on the dispatcher only at the end of an initial build that was neither cancelled
        /// nor skipped. ChangeNest does not raise it.
        /// </summary>
        public event EventHandler? Completed;

        /// <summary>
        /// Builds everything for the current nest, in this order: brushes, placement groups, copy
        /// visuals and a new frame line. It then swaps them into the canvas, builds the grid and
        /// publishes the state on the dispatcher. A missing parameter, a missing nest or a nest
        /// without copies leaves the view unchanged.
        /// </summary>
        private void Canvas_InitialRequested(object? sender, InitialRequestedEventArgs e)
        {
            if (!(e.Parameter is InitialRequestedParameter parameter))
                return;

            var currentNest = parameter.ProjectDefinition.Project.CurrentNest;
            if (currentNest == null || currentNest.Copies.Count == 0)
                return;

            Brushes = ProjectBrushes.Build(Canvas, parameter.ProjectDefinition);

            PlacementGroups = new PlacementGroups(parameter.ProjectDefinition.Project);

            if (parameter.IsPlacementGroupsVisible)
                Canvas.AddRenderingGroup(ProjectRenderingGroups.PlacementGroups);

            var visuals = GenerateVisuals(
                parameter.VisualDependencyContainer,
                parameter.ResourceLifetimeManager,
                currentNest.Copies.Select(c => new NumberedCopy(c)),
                e.CancellationToken);

            var newFrameLineDescription = FrameLineGraphic.Build(
                _currentFrameLinePosition,
                parameter.ProjectDefinition,
                Brushes);

            // On cancellation, what was built here is released: visuals only when this control
            // owns their resources, and the frame line always. The canvas and state stay
            // untouched.
            if (e.CancellationToken.IsCancellationRequested)
            {
                if (ReferenceEquals(parameter.ResourceLifetimeManager, this))
                    visuals.Dispose();

                newFrameLineDescription.Dispose();
                return;
            }

            Canvas?.ReplaceRenderDescription(FrameLineRenderDescription, newFrameLineDescription, true);
            Canvas?.ReplaceRenderDescriptions(parameter.OldVisuals.AllRenderDescriptions, visuals.AllRenderDescriptions, ReferenceEquals(parameter.ResourceLifetimeManager, this));

            // The grid here uses the nest's own bounds. ChangeNest uses the material-inclusive
            // bounds from GetBounds instead.
            var spatialGrid = BuildSpatialGrid(visuals, currentNest.GetBounds());

            // Visuals, frame line, recut map, canvas bounds and grid are switched together in one
            // dispatcher call, so UI-thread code sees one consistent build.
            Dispatcher?.Invoke(() =>
            {
                Visuals = visuals;
                FrameLineRenderDescription = newFrameLineDescription;

                if (EnableRecuts)
                    AddOverlays();

                if (Canvas != null)
                {
                    Canvas.Bounds = GetBounds(currentNest).ToRectangleF();
                    Canvas.ZoomAll();
                }

                _spatialGrid = spatialGrid;

                Completed?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Removes the overlay's render descriptions by the visual used as their collection key.
        /// </summary>
        private void RemoveSpatialGridVisual()
        {
            if (_spatialGridVisual == null)
                return;

            Canvas.RemoveRenderDescriptions(_spatialGridVisual);
            _spatialGridVisual = null;
        }

        /// <summary>
        /// Any existing overlay is removed first. A parameter without a grid therefore just removes
        /// the overlay, which is how the toggle and Cleanup turn it off.
        /// </summary>
        private void BuildSpatialGridVisual(BuildSpatialGridVisualParameter<Copy> parameter)
        {
            RemoveSpatialGridVisual();

            if (parameter.SpatialGrid == null)
                return;

            _spatialGridVisual = new SpatialGridVisual<Copy>(
                Canvas,
                parameter.SpatialGrid,
                Brushes.Common[ProjectBrush.SpatialGridLine],
                Brushes.Common[ProjectBrush.Background]);

            Canvas.AddRenderDescriptions(_spatialGridVisual.RenderDescriptions, collectionKey: _spatialGridVisual);
        }

        /// <summary>
        /// Like the initial build but lighter. It creates no brushes or frame line, does no zoom
        /// and raises no Completed. It sets canvas bounds from GetBounds. Nests without copies are
        /// ignored.
        /// </summary>
        private void ChangeNest(ChangeNestParameter parameter)
        {
            if (parameter.Nest.Copies.Count == 0)
                return;

            var visuals = GenerateVisuals(parameter.VisualDependencyContainer, parameter.ResourceLifetimeManager, parameter.Nest.Copies.Select(c => new NumberedCopy(c)), parameter.CancellationToken);

            // When cancelled, owned visuals are disposed and nothing else changes.
            if (parameter.CancellationToken.IsCancellationRequested)
            {
                if (ReferenceEquals(parameter.ResourceLifetimeManager, this))
                    visuals.Dispose();

                return;
            }

            var bounds = GetBounds(parameter.Nest);
            var grid = BuildSpatialGrid(visuals, bounds);

            Canvas?.ReplaceRenderDescriptions(parameter.OldVisuals.AllRenderDescriptions, visuals.AllRenderDescriptions, ReferenceEquals(parameter.ResourceLifetimeManager, this));

            Dispatcher?.Invoke(() => {
                Visuals = visuals;

                if (EnableRecuts)
                    AddOverlays();

                if (Canvas != null)
                    Canvas.Bounds = bounds.ToRectangleF();

                _spatialGrid = grid;
            });
        }

        /// <summary>
        /// Dispatches queued canvas work by parameter type. Other parameter types are ignored here.
        /// </summary>
        private void Canvas_ChangesRequested(object? sender, Core.Rendering.Actions.ChangesRequested e)
        {
            switch (e.Parameter)
            {
                case BuildSpatialGridVisualParameter<Copy> buildSpatialGridVisualParameter:
                    BuildSpatialGridVisual(buildSpatialGridVisualParameter);
                    break;
                case ChangeNestParameter changeNestParameter:
                    ChangeNest(changeNestParameter);
                    break;
            }
        }

        /// <summary>
        /// Packages the current visuals, settings and lifetime manager with CancellationToken.None.
        /// The canvas later runs the private ChangeNest with this parameter.
        /// </summary>
        public void ChangeNest(Nest nest)
        {
            var changeParameter = new ChangeNestParameter(
                ProjectDefinition,
                Visuals,
                ResourceLifetimeManager,
                PresentationSettingsSource,
                ProjectorSettingsSource,
                nest,
                CancellationToken.None);

            Canvas.RequestChanges(changeParameter);
        }

        /// <summary>
        /// Draws the copies of the project's current nest again, as the view's first build does.
        /// </summary>
        public void DrawPatterns() => Canvas?.RequestInitial(GetInitialRequestedParameter());

        /// <summary>
        /// Builds the overlay from the current grid, which is an empty grid before any build.
        /// </summary>
        private void RequestBuildingSpatialGridVisual()
            => Canvas?.RequestChanges(new BuildSpatialGridVisualParameter<Copy>(SpatialGrid));

        /// <summary>
        /// Toggles by whether an overlay currently exists. Removal goes through the canvas queue
        /// with a parameter that holds no grid.
        /// </summary>
        public void ToggleSpatialGridRendering()
        {
            if (_spatialGridVisual != null)
                Canvas.RequestChanges(new BuildSpatialGridVisualParameter<Copy>());
            else
                RequestBuildingSpatialGridVisual();
        }

        /// <summary>
        /// Pans by the value change in pixels. For example, going from 400 to 460 pans by (-60, 0),
        /// moving the content left.
        /// </summary>
        private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var translation = new Vector2((float)(e.OldValue - e.NewValue), 0.0f);
            Canvas.PanImmediate(translation);
        }

        /// <summary>
        /// Skipped until a project exists and the canvas has finite bounds. In zoomable mode the
        /// scroll bar is hidden; otherwise its range is recomputed for the new scale.
        /// </summary>
        private void Canvas_ViewerReset(object? sender, EventArgs e)
        {
            if (ProjectDefinition == null || Canvas.Bounds == RectangleF.Infinite)
                return;

            if (ViewMode == PlottingViewMode.Zoomable)
            {
                ScrollBar.Visibility = Visibility.Collapsed;
                return;
            }

            CalculateScrollBarRange();
        }

        /// <summary>
        /// Deferred at Background priority, so the zoom runs after the pending size change has been
        /// processed.
        /// </summary>
        private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
            => Dispatcher.BeginInvoke(new System.Action(ZoomAll), DispatcherPriority.Background);

        /// <summary>
        /// Sets the range from the view width to the content width in pixels plus 10. For example,
        /// view width 800 with bounds width 1000 at scale 1.2 gives a range of 800 to 1210, a small
        /// step of 12.3 and a large step of 24.6.
        /// </summary>
        private void CalculateScrollBarRange()
        {
            if (ViewMode != PlottingViewMode.Scrollable)
                return;

            var width = View.ActualWidth;
            var maxWidth = Canvas.Bounds.Width * Canvas.Viewer.ScaleFactor + 10.0;
            // position at end = maxWidth - width
            // increment with 3% of the total travel
            var diff = maxWidth - width;
            var smallChange = Math.Abs(diff * 0.03);
            var largeChange = Math.Abs(diff * 0.06);

            // NaN or infinite sizes leave the scroll bar as it was.
            if (double.IsNaN(maxWidth) || double.IsInfinity(maxWidth) || double.IsNaN(width) || double.IsInfinity(width))
                return;

            // The handler is detached while Value is reset, so the reset does not pan the canvas.
            // Re-adding it afterwards keeps a single subscription.
            ScrollBar.ValueChanged -= ScrollBar_ValueChanged;
            ScrollBar.Minimum = width;
            ScrollBar.Maximum = maxWidth;
            ScrollBar.Value = width;
            ScrollBar.SmallChange = smallChange;
            ScrollBar.LargeChange = largeChange;
            ScrollBar.ViewportSize = View.ActualWidth;
            ScrollBar.ValueChanged += ScrollBar_ValueChanged;
            ScrollBar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Steps Value up by LargeChange, clamped at Maximum. Only works in scrollable mode.
        /// </summary>
        public void ScrollCanvasLeft()
        {
            if (ViewMode != PlottingViewMode.Scrollable)
                return;

            var large = ScrollBar.Value + ScrollBar.LargeChange;
            ScrollBar.Value = Math.Min(large, ScrollBar.Maximum);
        }

        /// <summary>
        /// Steps Value down by LargeChange, clamped at Minimum. Only works in scrollable mode.
        /// </summary>
        public void ScrollCanvasRight()
        {
            if (ViewMode != PlottingViewMode.Scrollable)
                return;

            var large = ScrollBar.Value - ScrollBar.LargeChange;
            ScrollBar.Value = Math.Max(ScrollBar.Minimum, large);
        }

        /// <summary>
        /// Unsubscribes every entry before clearing the map.
        /// </summary>
        private void CleanupRecutMap()
        {
            foreach (var recut in RecutMap)
                recut.Value.RecutChanged -= Copy_RecutChanged;

            RecutMap.Clear();
        }

        /// <summary>
        /// Tears down in order: input, project subscription, bindings, recut map, grid and frame
        /// line. Grid overlay removal and visual release are queued as canvas requests, and the
        /// template-part teardown is queued last before the render thread stops. ProjectDefinition
        /// must be set.
        /// </summary>
        public void Cleanup()
        {
            InputEventManager.Register(false);
            ProjectDefinition.Project.CurrentNestChanged -= Project_CurrentNestChanged;
            BindingOperations.ClearAllBindings(this);
            CleanupRecutMap();
            _spatialGrid = null;

            if (FrameLineRenderDescription != null)
                Canvas.RemoveRenderDescription(FrameLineRenderDescription);

            Canvas.RequestChanges(new BuildSpatialGridVisualParameter<Copy>());

            // Owned visuals are disposed, and borrowed ones are only cleared.
            Canvas.RequestChanges(new LocalFunctionParameter<IResourceLifetimeManager>(manager =>
            {
                if (ReferenceEquals(manager, this))
                    Visuals.Dispose();
                else
                    Visuals.Clear();
            },
            ResourceLifetimeManager));

            Canvas.QueueDispatch(ClearTemplateParts);
            Canvas.StopRenderThread();
        }

        /// <summary>
        /// Unhooks every event wired in OnApplyTemplate and drops the parts, so an old template's
        /// parts no longer call into this control.
        /// </summary>
        private void ClearTemplateParts()
        {
            if (View != null)
                View = null;

            if (Canvas != null)
            {
                Canvas.InitialRequested -= Canvas_InitialRequested;
                Canvas.ChangesRequested -= Canvas_ChangesRequested;
                Canvas.ViewerReset -= Canvas_ViewerReset;
                Canvas.SizeChanged -= Canvas_SizeChanged;
            }

            if (ScrollBar != null)
            {
                ScrollBar.ValueChanged -= ScrollBar_ValueChanged;
                ScrollBar = null;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Clearing first prevents double subscriptions when the template is applied again.
            ClearTemplateParts();

            View = GetTemplatePart<Border>("PART_View");
            Canvas = GetTemplatePart<Core.Rendering.Canvas>("PART_Canvas");
            Canvas.DebugIdentifier = this;
            Canvas.InitialRequested += Canvas_InitialRequested;
            Canvas.ChangesRequested += Canvas_ChangesRequested;
            Canvas.ViewerReset += Canvas_ViewerReset;
            Canvas.SizeChanged += Canvas_SizeChanged;

            ScrollBar = GetTemplatePart<ScrollBar>("PART_ScrollBar");
            // Stays hidden until a viewer reset in scrollable mode computes its range.
            ScrollBar.Visibility = Visibility.Collapsed;

            InputEventManager.Initialize(View, Canvas);
        }
    }
}
