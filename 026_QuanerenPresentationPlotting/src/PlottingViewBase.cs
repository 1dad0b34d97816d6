/*
 * Hosts a render canvas inside a WPF control and feeds it the project being plotted, through a
 * background render thread. Dependency properties hold the project definition, the renderer flags
 * and the settings sources. The Loaded handler starts the canvas render thread once View, Canvas
 * and ProjectDefinition are all set, and hands it a snapshot from GetInitialRequestedParameter.
 * Later project changes either start the thread at that point or send it a fresh snapshot.
 * Placement-group visibility and statistics are passed straight to the canvas. View, Canvas,
 * Visuals and PlacementGroups have protected setters, so derived classes supply them.
 */
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Plotting.Parameters;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Quaneren.Presentation.Core;
using Canvas = Quaneren.Presentation.Core.Rendering.Canvas;

namespace Quaneren.Presentation.Plotting
{
    public abstract class PlottingViewBase : Control
    {
        /// <summary>
        /// Backing field for Brushes, touched only through Volatile reads and writes, so a value
        /// set on one thread is seen by readers on another without a lock.
        /// </summary>
        private ProjectBrushes _brushes;

        /// <summary>
        /// Set once, just before the render thread starts, so OnProjectDefinitionPropertyChanged
        /// cannot start it a second time.
        /// </summary>
        private bool _renderThreadStarted;

        public PlottingVisualDictionary Visuals { get; protected set; } = new PlottingVisualDictionary();

        public Border View { get; protected set; }

        /// <summary>
        /// Reports false rather than throwing while no View has been assigned.
        /// </summary>
        public bool HasFocus => View?.IsFocused ?? false;

        public Canvas Canvas { get; protected set; }

        public ProjectBrushes Brushes
        {
            get => Volatile.Read(ref _brushes);
            set => Volatile.Write(ref _brushes, value);
        }

        public PlacementGroups PlacementGroups { get; protected set; }

        /// <summary>
        /// Does nothing while Canvas is unassigned. Visibility set that early still reaches the
        /// renderer, because IsPlacementGroupsVisible is part of the initial parameter snapshot.
        /// </summary>
        private void OnIsPlacementGroupsVisibleChanged(bool newValue)
        {
            if (newValue)
            {
                Canvas?.AddRenderingGroup(ProjectRenderingGroups.PlacementGroups);
            }
            else
            {
                Canvas?.RemoveRenderingGroup(ProjectRenderingGroups.PlacementGroups);
            }
        }

        /// <summary>
        /// Ignores owners that are not a PlottingViewBase instead of throwing.
        /// </summary>
        private static void OnIsPlacementGroupsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PlottingViewBase)?.OnIsPlacementGroupsVisibleChanged((bool)e.NewValue);
        }

        /// <summary>
        /// Defaults to false, so the placement groups rendering group is not added until the
        /// property is set to true.
        /// </summary>
        public static readonly DependencyProperty IsPlacementGroupsVisibleProperty = DependencyProperty.Register(
            nameof(IsPlacementGroupsVisible),
            typeof(bool),
            typeof(PlottingViewBase),
            new PropertyMetadata(
                false,
                OnIsPlacementGroupsVisibleChanged));

        public bool IsPlacementGroupsVisible
        {
            get => (bool)GetValue(IsPlacementGroupsVisibleProperty);
            set => SetValue(IsPlacementGroupsVisibleProperty, value);
        }

        protected virtual void OnProjectDefinitionPropertyChanged(ProjectDefinition oldDefinition, ProjectDefinition newDefinition)
        {
            // A null RenderTarget means the render thread has not started yet; View_Loaded sends
            // the initial parameters then, and is run here when Loaded has already fired.
            if (Canvas?.RenderTarget == null)
            {
                // Before Loaded fires, the still-attached View_Loaded handler does the start.
                // After the thread has started, RenderTarget is expected to be set, so this branch
                // only covers a start that Loaded could not yet perform.
                if (IsLoaded && !_renderThreadStarted)
                {
                    View_Loaded(this, new RoutedEventArgs());
                }
            }
            else
            {
                // The snapshot reads dependency properties, so it is built synchronously on the
                // control's dispatcher thread even when the change is raised elsewhere.
                Func<InitialRequestedParameter> func = GetInitialRequestedParameter;
                Canvas.RequestInitial(Dispatcher?.Invoke(func));
            }
        }

        private static void OnProjectDefinitionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (PlottingViewBase)d;
            view.OnProjectDefinitionPropertyChanged(e.OldValue as ProjectDefinition, e.NewValue as ProjectDefinition);
        }

        public static readonly DependencyProperty ProjectDefinitionProperty = DependencyProperty.Register(
            nameof(ProjectDefinition),
            typeof(ProjectDefinition),
            typeof(PlottingViewBase),
            new PropertyMetadata(
                null,
                OnProjectDefinitionPropertyChanged));

        public ProjectDefinition ProjectDefinition
        {
            get => (ProjectDefinition)GetValue(ProjectDefinitionProperty);
            set => SetValue(ProjectDefinitionProperty, value);
        }

        /// <summary>
        /// Surface is the default renderer; smoothing and fill outlining below both default to
        /// true.
        /// </summary>
        public static readonly DependencyProperty RendererOptionProperty = DependencyProperty.Register(
             nameof(RendererOption),
             typeof(RendererOption),
             typeof(PlottingViewBase),
             new PropertyMetadata(RendererOption.Surface));

        public RendererOption RendererOption
        {
            get => (RendererOption)GetValue(RendererOptionProperty);
            set => SetValue(RendererOptionProperty, value);
        }

        public static readonly DependencyProperty EnableGeometrySmoothingProperty = DependencyProperty.Register(
            nameof(EnableGeometrySmoothing),
            typeof(bool),
            typeof(PlottingViewBase),
            new PropertyMetadata(true));

        public bool EnableGeometrySmoothing
        {
            get => (bool)GetValue(EnableGeometrySmoothingProperty);
            set => SetValue(EnableGeometrySmoothingProperty, value);
        }

        public static readonly DependencyProperty EnableFillOutliningProperty = DependencyProperty.Register(
            nameof(EnableFillOutlining),
            typeof(bool),
            typeof(PlottingViewBase),
            new PropertyMetadata(true));

        public bool EnableFillOutlining
        {
            get => (bool)GetValue(EnableFillOutliningProperty);
            set => SetValue(EnableFillOutliningProperty, value);
        }

        private void OnCanvasStatisticsChanged()
        {
            // A statistics object set while Canvas is null is not copied over by this method.
            if (Canvas is null)
            {
                return;
            }

            Canvas.Statistics = CanvasStatistics;
        }

        private static void OnCanvasStatisticsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PlottingViewBase)d).OnCanvasStatisticsChanged();
        }

        public static readonly DependencyProperty CanvasStatisticsProperty = DependencyProperty.Register(
             nameof(CanvasStatistics),
             typeof(CanvasStatistics),
             typeof(PlottingViewBase),
             new PropertyMetadata(
                 null,
                 OnCanvasStatisticsChanged));

        public CanvasStatistics CanvasStatistics
        {
            get => (CanvasStatistics)GetValue(CanvasStatisticsProperty);
            set => SetValue(CanvasStatisticsProperty, value);
        }

        /// <summary>
        /// Registered without metadata, so it defaults to null; the settings sources below behave
        /// the same and go into the snapshot as they stand.
        /// </summary>
        public static readonly DependencyProperty ResourceLifetimeManagerProperty = DependencyProperty.Register(
             nameof(ResourceLifetimeManager),
             typeof(IResourceLifetimeManager),
             typeof(PlottingViewBase));

        public IResourceLifetimeManager ResourceLifetimeManager
        {
            get => (IResourceLifetimeManager)GetValue(ResourceLifetimeManagerProperty);
            set => SetValue(ResourceLifetimeManagerProperty, value);
        }

        public static readonly DependencyProperty PresentationSettingsSourceProperty = DependencyProperty.Register(
             nameof(PresentationSettingsSource),
             typeof(IPresentationSettingsSource),
             typeof(PlottingViewBase));

        public IPresentationSettingsSource PresentationSettingsSource
        {
            get => (IPresentationSettingsSource)GetValue(PresentationSettingsSourceProperty);
            set => SetValue(PresentationSettingsSourceProperty, value);
        }

        public static readonly DependencyProperty ProjectorSettingsSourceProperty = DependencyProperty.Register(
             nameof(ProjectorSettingsSource),
             typeof(IProjectorSettings),
             typeof(PlottingViewBase));

        public IProjectorSettings ProjectorSettingsSource
        {
            get => (IProjectorSettings)GetValue(ProjectorSettingsSourceProperty);
            set => SetValue(ProjectorSettingsSourceProperty, value);
        }

        protected PlottingViewBase()
        {
            // Subscribing here means the first Loaded after construction attempts the
            // render-thread start.
            Loaded += View_Loaded;
        }

        private void View_Loaded(object sender, RoutedEventArgs e)
        {
            // Returns while still subscribed, so each later Loaded event retries until View,
            // Canvas and ProjectDefinition are all present.
            if (View is null || Canvas is null || ProjectDefinition is null)
            {
                return;
            }

            // Unsubscribing together with the flag makes the start happen at most once per control
            // instance.
            Loaded -= View_Loaded;
            _renderThreadStarted = true;

            // The starting size is the View's laid-out size at this moment; a border measured at
            // 800 by 600 starts the renderer at 800 by 600.
            Canvas.StartRenderThread(View.ActualWidth, View.ActualHeight, GetInitialRequestedParameter(), null);
        }

        /// <summary>
        /// Builds one PlottingVisual per copy, in the order given, each tied back to this view. It
        /// does not assign the Visuals property; callers store the result themselves.
        /// </summary>
        protected PlottingVisualDictionary GenerateVisuals(VisualDependencyContainer dependencyContainer,
            IResourceLifetimeManager resourceLifetimeManager,
            IEnumerable<NumberedCopy> copies,
            CancellationToken cancellationToken)
        {
            var results = new List<PlottingVisual>();

            foreach (var part in copies)
            {
                // Checked before each copy and exits without throwing. A token cancelled after
                // three copies yields a dictionary of those three, and one cancelled up front
                // yields an empty dictionary.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                results.Add(new PlottingVisual(this, resourceLifetimeManager, dependencyContainer, part));
            }

            return new PlottingVisualDictionary(results);
        }

        protected virtual InitialRequestedParameter GetInitialRequestedParameter()
        {
            // Takes the current property values at call time, including the current Visuals
            // instance. Later property changes need a new call, as
            // OnProjectDefinitionPropertyChanged does.
            var initial = new InitialRequestedParameter(
                ProjectDefinition,
                Visuals,
                ResourceLifetimeManager,
                PresentationSettingsSource,
                ProjectorSettingsSource,
                IsPlacementGroupsVisible,
                null);

            return initial;
        }

        protected T GetTemplatePart<T>(string partName) where T : class
        {
            // GetTemplateChild gives null both when the part is absent and when the template is
            // not yet applied; a part of the wrong type fails the pattern too, and every such case
            // throws.
            if (!(GetTemplateChild(partName) is T element))
            {
                throw new NotImplementedException($"Required template part not implemented.");
            }

            return element;
        }
    }
}
