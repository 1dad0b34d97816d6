using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Core;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Spatial;
using Quaneren.Presentation.Core.Statistics;
using SharpDX;

namespace Quaneren.Presentation.Core.Rendering
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class CanvasStatistics : ObservableObject
    {
        /// <summary>
        /// Colons are escaped because custom TimeSpan format strings need literal characters
        /// escaped. For example, 1 min 2.345 s formats as "01:02:345".
        /// </summary>
        public static readonly string TimeFormat = "mm\\:ss\\:fff";
        /// <summary>
        /// This cap applies to ProcessedPrecedingActions. It is static and mutable, so changing it
        /// affects every instance.
        /// </summary>
        public static int MaximumProcessedPrecedingActions = 1000;
        /// <summary>
        /// This name is always the first entry in BreakOnPrecedingActionNames and is the default
        /// selection.
        /// </summary>
        public static readonly string NoPrecedingActionName = "None";

        // A timer to measure the time to initialize the rendering engine.
        private StatisticTimer _initialization = null;

        // A timer to measure the time it takes the canvas to finish binding to the ViewModelTarget.
        private StatisticTimer _targetBinding = null;

        // A timer to measure the time it takes to construct all view model elements.
        private StatisticTimer _elementConstruction = null;

        // A timer to measure the time it takes to construct the entire rendering grid / spatial tree.
        private StatisticTimer _spatialGridConstruction = null;

        // The total number of render descriptions.
        private long _numberOfRenderDescriptions = 0;

        // The number of view model geometries.
        private long _numberOfGeometries = 0;

        // The number of view model ellipses.
        private long _numberOfEllipses = 0;

        // The number of view model rectangles.
        private long _numberOfRectangles = 0;

        // The number of view model bitmaps.
        private long _numberOfBitmaps = 0;

        // The number of view model brushes.
        private long _numberOfBrushes = 0;

        // A timer to measure the time it takes to render a frame.
        private StatisticTimer _framePass = null;

        // Whether the rendering collection should be expanded.
        private bool _isRenderingCanvasStatisticsExpanded = false;

        // Whether the spatial grid stats should be expanded.
        private bool _isSpatialGridStatisticsExpanded = false;

        // Whether the process should be collecting the preceding actions that are being processed.
        private bool _isCollectingProcessedPrecedingActions = false;

        // Whether the preceding actions should be sent to the Visual Studio output window.
        private bool _isProcessedPrecedingActionsInOutputWindow = false;

        // Whether the rendering engine is generating an image dynamically in memory rather than to the screen.
        private bool _isInBitmapRenderingMode = false;

        // The current view scale factor.
        private double _currentViewScaleFactor = 0.0;

        // The maximum depth of the spatial grid.
        private int _maximumSpatialGridDepth = 0;

        // The total number of spatial grids.
        private int _spatialGridCount = 0;

        // The target spatial grid cell width.
        private double _spatialGridCellWidth = 0.0;

        // The target spatial grid cell height.
        private double _spatialGridCellHeight = 0.0;

        // The spatial grid cell count.
        private int _spatialGridCellCount = 0;

        // The name of the spatial grid for each row and column pair.
        private ReadOnlyCollection<SpatialGridCellName> _spatialGridCellNames = null;

        // The hit test timer.
        private StatisticTimer _hitTest = null;

        // Gets a collection of all the actions that were found on the message queue for processing.
        // (Not all actions are processed due to optimization.)
        public ObservableCollection<PrecedingActionItem> ProcessedPrecedingActions { get; } = new ObservableCollection<PrecedingActionItem>();

        // Gets the type name of a preceding action on which we should break.
        private string _selectedBreakOnPrecedingActionName = NoPrecedingActionName;

        // Constructs a statistics object with a given optional identifier for debugging purposes.
        public CanvasStatistics(string debugIdentifier = null)
        {
            // Settings stays null here, so the option setters below update only the backing fields
            // and persist nothing.
            DebugIdentifier = debugIdentifier;
        }

        // Constructs a statistics object with a given optional identifier for debugging purposes.
        public CanvasStatistics(string debugIdentifier, CanvasStatisticsSettings settings)
        {
            DebugIdentifier = debugIdentifier;
            Settings = settings;

            // Backing fields are assigned directly, so construction raises no change notifications
            // and writes nothing back to settings. Settings must not be null here.
            _isRenderingCanvasStatisticsExpanded = settings.IsRenderingCanvasStatisticsExpanded;
            _isSpatialGridStatisticsExpanded = settings.IsSpatialGridStatisticsExpanded;
            _isCollectingProcessedPrecedingActions = settings.IsCollectingProcessedPrecedingActions;
            _isProcessedPrecedingActionsInOutputWindow = settings.IsProcessedPrecedingActionsInOutputWindow;
            _selectedBreakOnPrecedingActionName = settings.SelectedBreakOnPrecedingActionName;
        }

        // Gets the debug identifier.
        public string DebugIdentifier { get; }

        public CanvasStatisticsSettings Settings { get; }

        // Gets the statistic timer to measure the time to initialize the rendering engine.
        public StatisticTimer Initialization => _initialization ?? (_initialization = new StatisticTimer());

        // Gets the statistic timer to measure the time it takes the canvas to finish binding to the ViewModelTarget.
        public StatisticTimer TargetBinding => _targetBinding ?? (_targetBinding = new StatisticTimer());

        // Gets the statistic timer to measure the time it takes to construct all view model elements.
        public StatisticTimer ElementConstruction => _elementConstruction ?? (_elementConstruction = new StatisticTimer());

        // Gets the statistic timer to measure the time it takes to construct the entire rendering grid.
        public StatisticTimer SpatialGridConstruction => _spatialGridConstruction ?? (_spatialGridConstruction = new StatisticTimer());

        // Gets or sets the total number of view model geometries, rectangles, ellipses, etc.
        public long NumberOfRenderDescriptions
        {
            get => _numberOfRenderDescriptions;
            // Counts go through DispatchSet, unlike the expander flags, which use plain Set.
            set => DispatchSet(() => NumberOfRenderDescriptions, ref _numberOfRenderDescriptions, value);
        }

        // Gets or sets the total number of view model geometries.
        public long NumberOfGeometries
        {
            get => _numberOfGeometries;
            set => DispatchSet(() => NumberOfGeometries, ref _numberOfGeometries, value);
        }

        // Gets or sets the total number of view model ellipses.
        public long NumberOfEllipses
        {
            get => _numberOfEllipses;
            set => DispatchSet(() => NumberOfEllipses, ref _numberOfEllipses, value);
        }

        // Gets or sets the total number of view model rectangles.
        public long NumberOfRectangles
        {
            get => _numberOfRectangles;
            set => DispatchSet(() => NumberOfRectangles, ref _numberOfRectangles, value);
        }

        // Gets or sets the total number of view model bitmaps.
        public long NumberOfBitmaps
        {
            get => _numberOfBitmaps;
            set => DispatchSet(() => NumberOfBitmaps, ref _numberOfBitmaps, value);
        }

        // Gets or sets the total number of view model brushes.
        public long NumberOfBrushes
        {
            get => _numberOfBrushes;
            set => DispatchSet(() => NumberOfBrushes, ref _numberOfBrushes, value);
        }

        // Gets the statistic timer to measure the time to render a frame.
        public StatisticTimer FramePass => _framePass ?? (_framePass = new StatisticTimer());

        // Gets or sets whether the rendering collection node in the tree view is expanded.
        public bool IsRenderingCanvasStatisticsExpanded
        {
            get => _isRenderingCanvasStatisticsExpanded;

            set
            {
                // The value is mirrored into Settings even when Set saw no change, so the settings
                // always match the current value.
                Set(() => IsRenderingCanvasStatisticsExpanded, ref _isRenderingCanvasStatisticsExpanded, value);

                if (Settings != null)
                    Settings.IsRenderingCanvasStatisticsExpanded = value;
            }
        }

        // Gets or sets whether the spatial grid statistics node in the tree view is expanded.
        public bool IsSpatialGridStatisticsExpanded
        {
            get => _isSpatialGridStatisticsExpanded;

            set
            {
                Set(() => IsSpatialGridStatisticsExpanded, ref _isSpatialGridStatisticsExpanded, value);

                if (Settings != null)
                    Settings.IsSpatialGridStatisticsExpanded = value;
            }
        }

        // Gets or sets whether to collect the processed preceding actions.
        public bool IsCollectingProcessedPrecedingActions
        {
            get => _isCollectingProcessedPrecedingActions;

            set
            {
                Set(() => IsCollectingProcessedPrecedingActions, ref _isCollectingProcessedPrecedingActions, value);

                if (Settings != null)
                    Settings.IsCollectingProcessedPrecedingActions = value;
            }
        }

        // Adds a processed preceding action.
        public void AddProcessedPrecedingAction(string name, TimeSpan duration, string details, string stackTrace)
        {
            // The item is built on the calling thread. Only the add is deferred, so the collection
            // is changed only inside the dispatcher callback. Queued adds run in the order they
            // were posted.
            var item = new PrecedingActionItem(this, name, duration, details, stackTrace);

            Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
            {
                // If at the point we can't add it without going over out maximum, remove the first item.
                if (ProcessedPrecedingActions.Count >= MaximumProcessedPrecedingActions)
                    ProcessedPrecedingActions.RemoveAt(0);

                // Drop-oldest order means the collection keeps at most
                // MaximumProcessedPrecedingActions of the most recent items.
                ProcessedPrecedingActions.Add(item);
            }));
        }

        // Gets or sets whether to write the processed preceding actions to the Visual Studio output window.
        public bool IsProcessedPrecedingActionsInOutputWindow
        {
            get => _isProcessedPrecedingActionsInOutputWindow;

            set
            {
                Set(() => IsProcessedPrecedingActionsInOutputWindow, ref _isProcessedPrecedingActionsInOutputWindow, value);

                if (Settings != null)
                    Settings.IsProcessedPrecedingActionsInOutputWindow = value;
            }
        }

        // Clears all processed preceding actions.
        public void ClearProcessedPrecedingActions()
        {
            // Unlike the add, this clears synchronously on the calling thread.
            ProcessedPrecedingActions.Clear();
        }

        // Gets an enumeration of the names of action queue item types at which we can break
        public IEnumerable<string> BreakOnPrecedingActionNames
        {
            get
            {
                // Only classes in the same namespace as AddRenderingGroups whose direct base type
                // is PrecedingAction are listed. Deeper subclasses are excluded, and the scan
                // reruns on every get.
                var ns = typeof(AddRenderingGroups).Namespace;
                var assembly = Assembly.GetExecutingAssembly();
                var actionTypes = assembly.GetTypes()
                    .Where(type => type.IsClass && type.Namespace == ns && type.BaseType == typeof(PrecedingAction))
                    .OrderBy(type => type.Name)
                    .Select(type => type.Name);

                // NoPrecedingActionName always comes first, followed by the action names in
                // alphabetical order.
                return new[] { NoPrecedingActionName }.Concat(actionTypes);
            }
        }

        // Gets or sets the type name of a rendering queue action at which we should break.
        public string SelectedBreakOnPrecedingActionName
        {
            get => _selectedBreakOnPrecedingActionName;

            set
            {
                // The selected name is persisted to Settings when Settings exists. A stored name
                // not present in BreakOnPrecedingActionNames is kept as is.
                Set(() => SelectedBreakOnPrecedingActionName, ref _selectedBreakOnPrecedingActionName, value);

                if (Settings != null)
                    Settings.SelectedBreakOnPrecedingActionName = value;
            }
        }

        // Gets or sets whether the rendering engine is generating an image dynamically in memory rather than to the screen.
        public bool IsInBitmapRenderingMode
        {
            get => _isInBitmapRenderingMode;
            set => DispatchSet(() => IsInBitmapRenderingMode, ref _isInBitmapRenderingMode, value);
        }
        // Gets or sets the current view scale factor.
        public double CurrentViewScaleFactor
        {
            get => _currentViewScaleFactor;
            set => DispatchSet(() => CurrentViewScaleFactor, ref _currentViewScaleFactor, value);
        }

        // Gets or sets the maximum depth of the spatial grid.
        public int MaximumSpatialGridDepth
        {
            get => _maximumSpatialGridDepth;
            set => DispatchSet(() => MaximumSpatialGridDepth, ref _maximumSpatialGridDepth, value);
        }

        // Gets or sets the total number of spatial grids.
        public int SpatialGridCount
        {
            get => _spatialGridCount;
            set => DispatchSet(() => SpatialGridCount, ref _spatialGridCount, value);
        }

        // Gets or sets the target spatial grid cell width.
        public double SpatialGridCellWidth
        {
            get => _spatialGridCellWidth;
            set => DispatchSet(() => SpatialGridCellWidth, ref _spatialGridCellWidth, value);
        }

        // Gets or sets the target spatial grid cell height.
        public double SpatialGridCellHeight
        {
            get => _spatialGridCellHeight;
            set => DispatchSet(() => SpatialGridCellHeight, ref _spatialGridCellHeight, value);
        }

        // Gets or sets the total number of spatial grid cells.
        public int SpatialGridCellCount
        {
            get => _spatialGridCellCount;
            set => DispatchSet(() => SpatialGridCellCount, ref _spatialGridCellCount, value);
        }

        // Gets or sets the name of the spatial grid cell for each row and column pair.
        public ReadOnlyCollection<SpatialGridCellName> SpatialGridCellNames
        {
            get => _spatialGridCellNames;
            set => DispatchSet(() => SpatialGridCellNames, ref _spatialGridCellNames, value);
        }

        // Gets the hit test timer.
        public StatisticTimer HitTest => _hitTest ?? (_hitTest = new StatisticTimer());
    }
}
