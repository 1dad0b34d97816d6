/*
 * Collects points reported by a plotter in digitize mode and turns them, live, into a preview
 * pattern of line and polyline entities. ShowDialog connects to the plotter behind a progress
 * dialog, shows the modal window with this object as its data context, and returns the final
 * pattern. Each reported coordinate goes through AddPoint, which groups points into finished
 * segments plus one open segment, and RegeneratePattern then rebuilds the whole pattern from them.
 * Tool, seam and closing options are read from project settings on construction and written back
 * when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Common.UI.Progress;
using Quaneren.Common.UI.Properties;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Logging;
using Quaneren.Core.Plotting;
using Quaneren.Core.Geometry;
using Quaneren.Plotting;
using Quaneren.Plotting.Drivers;
using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.UI;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.PatternSmith.Composition;
using Plotling_UI_Resources = Quaneren.Plotting.UI.Properties.Resources;

namespace Quaneren.PatternSmith.ProjectEditing.Digitizing
{
    /// <summary>
    /// Acts as the window's view model and as the image data source for the pattern preview,
    /// supplying the fixed 500 by 500 image size and the image cache dictionary.
    /// </summary>
    public class DigitizePatternDialog : ObservableObject, IUniformPatternImageDataSource
    {
        public static readonly object DigitizePatternValidationKey = new object();

        /// <summary>
        /// One digitized segment, keeping the closing choice that was in force when the segment was
        /// finished.
        /// </summary>
        private class PatternPoints
        {
            public IReadOnlyList<Point2d> Points;
            public bool ClosePolylines;
        }

        private readonly Plotter _plotter;
        /// <summary>
        /// Finished segments in the order they were completed; only AddPoint appends to it.
        /// </summary>
        private readonly List<PatternPoints> _patternCoordinates = new List<PatternPoints>();
        private readonly ProjectDefinition _projectDefinition;

        private PlotterDigitizeTask
            _digitizeTask;
        /// <summary>
        /// The open segment, still receiving points; RegeneratePattern includes it after the
        /// finished ones.
        /// </summary>
        private List<Point2d> _currentCoordinates = new List<Point2d>();
        private Layer _patternLayer;
        private Layer _seamLayer;

        /// <summary>
        /// Stays null until at least one segment has two points, which is what CanAccept and
        /// PatternImageConfiguration test.
        /// </summary>
        private Pattern _currentPattern;

        public Dictionary<Pattern, List<UniformPatternImageCache>> PatternImageDictionary { get; } =
            new Dictionary<Pattern, List<UniformPatternImageCache>>();

        public DigitizePatternDialog(
            Plotter plotter,
            ProjectDefinition projectDefinition,
            IPresentationSettingsSource settingsSource)
        {
            _plotter = plotter;
            _projectDefinition = projectDefinition;
            SettingsSource = settingsSource;

            var settings
                = settingsSource.ProjectSettings.GetChildSettings<DigitizePatternSettings>();

            // Without stored settings the constructor stops here, so Tools, the selected tools and
            // both layers stay null.
            if (settings == null)
            {
                return;
            }

            Tools = settings.Tools;
            _patternName = settings.PatternName;
            _addSeam = settings.AddSeam;
            _seamWidth = settings.SeamWidth;
            _closePolylines = settings.ClosePolylines;
            _keepElementsConnected = settings.KeepElementsConnected;

            if (settings.PatternTool != null)
            {
                _selectedPatternTool = ToolCollection.GetTool(settings.PatternTool);
                _patternLayer = ToolMap.GetLayer(_selectedPatternTool);
            }

            if (settings.SeamTool != null)
            {
                _selectedSeamTool = ToolCollection.GetTool(settings.SeamTool);
                _seamLayer = ToolMap.GetLayer(_selectedSeamTool);
            }
        }

        public IPresentationSettingsSource SettingsSource { get; }

        #region Properties

        public IReadOnlyCollection<Tool> Tools { get; }

        private Tool _selectedPatternTool;
        public Tool SelectedPatternTool
        {
            get
            {
                return _selectedPatternTool;
            }
            set
            {
                Set(() => SelectedPatternTool, ref _selectedPatternTool, value);

                // Assigning null keeps the previous layer and skips regeneration.
                if (value != null)
                {
                    _patternLayer = ToolMap.GetLayer(value);
                    RegeneratePattern();
                }
            }
        }

        private string _patternName;
        public string PatternName
        {
            get
            {
                return _patternName;
            }
            set
            {
                // Renames the existing pattern through With instead of rebuilding it; before any
                // pattern exists only the field changes.
                _patternName = value;
                _currentPattern = _currentPattern?.With(
                    name: value);
            }
        }

        private bool _addSeam;
        public bool AddSeam
        {
            get
            {
                return _addSeam;
            }
            set
            {
                Set(() => AddSeam, ref _addSeam, value);

                // Turning the seam on while the chosen tool's process type is not a marking
                // process switches the pattern tool to the first Cut tool, and that setter then
                // regenerates; if no Cut tool exists, null is assigned and nothing is rebuilt.
                if (value && _selectedPatternTool != null && !_selectedPatternTool.ProcessType.IsMarkingProcess())
                {
                    SelectedPatternTool
                        = Tools.FirstOrDefault(
                            t => t.ProcessType == ProcessType.Cut);
                }
                else
                {
                    RegeneratePattern();
                }
            }
        }

        private double _seamWidth;
        public double SeamWidth
        {
            get
            {
                return _seamWidth;
            }
            set
            {
                Set(() => SeamWidth, ref _seamWidth, value);

                RegeneratePattern();
            }
        }

        private Tool _selectedSeamTool;
        public Tool SelectedSeamTool
        {
            get
            {
                return _selectedSeamTool;
            }
            set
            {
                Set(() => SelectedSeamTool, ref _selectedSeamTool, value);

                if (value != null)
                {
                    _seamLayer = ToolMap.GetLayer(value);
                    RegeneratePattern();
                }
            }
        }

        private bool _closePolylines;

        public bool ClosePolylines
        {
            get
            {
                return _closePolylines;
            }
            set
            {
                Set(() => ClosePolylines, ref _closePolylines, value);

                // Closing and staying connected exclude each other: enabling closing clears
                // KeepElementsConnected, whose setter regenerates, so both branches end with a
                // rebuilt pattern.
                if (_closePolylines)
                {
                    KeepElementsConnected = false;
                }
                else
                {
                    RegeneratePattern();
                }
            }
        }

        private bool _keepElementsConnected;

        public bool KeepElementsConnected
        {
            get
            {
                return _keepElementsConnected;
            }
            set
            {
                Set(() => KeepElementsConnected, ref _keepElementsConnected, value);

                RegeneratePattern();
            }
        }

        /// <summary>
        /// Last point accepted, used to drop an immediate repeat of the same coordinate.
        /// </summary>
        Point2d _lastPoint;

        /// <summary>
        /// A seam is added only when enabled with a positive width; zero or negative widths give no
        /// seam.
        /// </summary>
        private bool CanApplySeam => _addSeam && _seamWidth > 0;

        #endregion

        #region Private Methods

        /// <summary>
        /// A point already in the open segment ends that segment. For example, with [A,B,C] open,
        /// receiving B stores [A,B,C] and starts a new list. When closing is off and
        /// KeepElementsConnected is on, the new list begins with B so the next element starts where
        /// the last one ended.
        /// </summary>
        private void AddPoint(Point2d point)
        {
            if (_currentCoordinates.Contains(point))
            {
                // A repeat in a segment with fewer than two points is ignored.
                if (_currentCoordinates.Count >= 2)
                {
                    _patternCoordinates.Add(new PatternPoints { Points = _currentCoordinates, ClosePolylines = ClosePolylines });
                    // A fresh list is required because the stored segment holds the same list
                    // object; further Adds would otherwise change it.
                    _currentCoordinates = new List<Point2d>();

                    // In the other cases the preview is not rebuilt here; the stored segment
                    // appears on the next accepted point.
                    if (!_closePolylines && _keepElementsConnected)
                    {
                        _currentCoordinates.Add(point);
                        _lastPoint = point;
                        RegeneratePattern();
                        return;
                    }
                }
            }
            else
            {
                // In these modes a new segment does not inherit its start point, so a point equal
                // to the last accepted one, such as the point that just closed a segment, is
                // dropped.
                if (_closePolylines || !_keepElementsConnected)
                {
                    if (_lastPoint == point)
                    {
                        return;
                    }
                }

                _currentCoordinates.Add(point);

                _lastPoint = point;

                RegeneratePattern();
            }
        }

        /// <summary>
        /// Rebuilds all entities from scratch on every change rather than editing the previous
        /// pattern, so layer, seam and closing changes apply to all segments at once.
        /// </summary>
        private void RegeneratePattern()
        {
            // The open segment uses the current ClosePolylines value, while finished segments keep
            // the value they stored.
            var points = new PatternPoints { Points = _currentCoordinates, ClosePolylines = ClosePolylines };

            var entities = new EntityCollection();

            foreach (var patternCoordinate in _patternCoordinates.Concat(new [] { points }))
            {
                // Single-point or empty segments produce no entity.
                if (patternCoordinate.Points.Count < 2)
                {
                    continue;
                }

                ContinuousEntity entity;

                // Two points become a LineEntity, which never gets a seam; three or more become a
                // PolyEntity.
                if (patternCoordinate.Points.Count == 2)
                {
                    entity = new LineEntity(
                        _patternLayer,
                        ContinuousEntity.EmptySecondaryLayerCollection,
                        patternCoordinate.Points[0],
                        patternCoordinate.Points[1],
                        Seam.EmptySeam,
                        ContinuousEntity.EmptyDynamicEntityCollection,
                        null,
                        -1);
                }
                else
                {
                    var pointsList = new List<Point2d>(patternCoordinate.Points);

                    // Closing repeats the first point at the end, so [A,B,C] becomes [A,B,C,A].
                    if (patternCoordinate.ClosePolylines)
                    {
                        pointsList.Add(patternCoordinate.Points[0]);
                    }
                    entity = new PolyEntity(
                        _patternLayer,
                        ContinuousEntity.EmptySecondaryLayerCollection,
                        pointsList,
                        CanApplySeam
                            ? new Seam(_seamLayer, _seamWidth)
                            : Seam.EmptySeam,
                        ContinuousEntity.EmptyDynamicEntityCollection,
                        null,
                        -1);
                }

                entities.Add(entity);
            }

            // With no drawable segment the previous pattern and bindings are left unchanged.
            if (!entities.Any())
            {
                return;
            }

            // The pattern is centred on the origin and given a counter-clockwise perimeter before
            // the preview and CanAccept are notified.
            _currentPattern = new Pattern(entities, PerimeterType.Derived, Point2d.Zero, 0, _patternName)
                .CenterEntities()
                .WithCounterClockwisePerimeter();

            RaisePropertyChanged(() => PatternImageConfiguration);
            RaisePropertyChanged(() => CanAccept);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns false with a null pattern when the connection is cancelled or the window is not
        /// accepted; a null window result counts as not accepted.
        /// </summary>
        public static bool ShowDialog(
            Plotter plotter,
            ProjectDefinition projectDefinition,
            IPresentationSettingsSource settingsSource,
            out Pattern pattern)
        {
            var dialog
                = new DigitizePatternDialog(plotter, projectDefinition, settingsSource);

            // On a cancelled connection the method returns before the settings are saved.
            if (dialog.ConnectToPlotter() == false)
            {
                dialog.Cleanup();
                pattern = null;
                return false;
            }

            bool result
                = new DigitizePatternWindow
                {
                    DataContext = @dialog,
                    Owner = ApplicationContainer.MainWindow
                }
                .ShowDialog() ?? false;

            // Digitize mode is stopped before the pattern is read, so no further coordinates
            // change it.
            dialog.Cleanup();

            if (result)
            {
                pattern = @dialog._currentPattern;

                // If the derived perimeter is invalid, the pattern falls back to a box perimeter.
                if (pattern.HasInvalidDerivedPerimeter(out EntityGroupResult perimResult))
                {
                    pattern = pattern.With(perimeterType: PerimeterType.Box);
                }
            }
            else
            {
                pattern = null;
            }

            // Settings are saved after any completed window session, accepted or cancelled, so the
            // next dialog starts with the same options.
            var settings
                = settingsSource.ProjectSettings.GetChildSettings<DigitizePatternSettings>();

            if (settings == null)
            {
                return result;
            }

            settings.PatternName = dialog._patternName;
            settings.PatternTool = projectDefinition.ToolCollection.GetToolReference(dialog._selectedPatternTool);
            settings.AddSeam = dialog.AddSeam;
            settings.SeamWidth = dialog.SeamWidth;
            settings.SeamTool = projectDefinition.ToolCollection.GetToolReference(dialog._selectedSeamTool);
            settings.ClosePolylines = dialog._closePolylines;
            settings.KeepElementsConnected = dialog._keepElementsConnected;

            return result;
        }

        /// <summary>
        /// Runs after the digitize task ends; it logs and shows only a task exception.
        /// </summary>
        void DigitizeCompleted(object arg)
        {
            if (_digitizeTask?.OperationException != null)
            {
                Logger.LogException(_digitizeTask.OperationException);

                UniformMessageBox.ShowError(_digitizeTask.OperationException.Message);
            }
        }

        public int GeneratePatternImageWidth => 500;

        public int GeneratePatternImageHeight => 500;

        public ToolCollection ToolCollection => _projectDefinition.ToolCollection;

        public ToolMap ToolMap => _projectDefinition.ToolMap;

        /// <summary>
        /// A new configuration is built on each read, so raising the property change after
        /// regeneration refreshes the preview.
        /// </summary>
        public UniformPatternImageConfiguration PatternImageConfiguration
        {
            get
            {
                if (_currentPattern == null)
                {
                    return null;
                }

                return new UniformPatternImageConfiguration(this, _currentPattern);
            }
        }

        public bool CanAccept => _currentPattern != null;

        /// <summary>
        /// Opens a progress dialog while a background task waits for either the plotter's connected
        /// event or cancellation. Returns true unless cancellation was requested on the digitize
        /// task's token.
        /// </summary>
        private bool ConnectToPlotter()
        {
            var progressWindow = ProgressDialog.Create(ApplicationContainer.MainWindow, string.Format(Resources.ConnectingTo, _plotter.ConnectionInfo.Name));
            progressWindow.ProgressDialog.CancellationToken = new CancellationTokenSource();
            var cancelToken = progressWindow.ProgressDialog.CancellationToken.Token;
            if (_digitizeTask != null)
            {
                CleanupDigitizeTask();
            }
            _digitizeTask = PlotterDigitizeTask.Create(_plotter);
            // Continuing on the current synchronization context runs DigitizeCompleted on the UI
            // thread, where it can show a message box.
            _digitizeTask.DigitizeTask.ContinueWith(this.DigitizeCompleted, TaskScheduler.FromCurrentSynchronizationContext());
            _digitizeTask.FaultReported += DigitizeTask_FaultReported;
            _digitizeTask.CoordinatesReported += DigitizeTask_CoordinatesReported;

            // The progress dialog is given the digitize task's own token source, so cancelling the
            // dialog cancels the digitizing task.
            progressWindow.ProgressDialog.CancellationToken = _digitizeTask.CancelToken;
            cancelToken = _digitizeTask.CancelToken.Token;

            Task task = Task.Factory.StartNew(() =>
                {
                    // Waits only if the task is still running and not yet connected; otherwise the
                    // background task finishes at once.
                    if (_digitizeTask != null && !_digitizeTask.DigitizeTask.IsCompleted && !_digitizeTask.IsConnected)
                    {
                        WaitHandle.WaitAny(new [] { _digitizeTask.ConnectedEvent, cancelToken.WaitHandle });
                    }
                }, cancelToken);
            progressWindow.ShowDialog(task);
            return !_digitizeTask.CancelToken.IsCancellationRequested;
        }

        /// <summary>
        /// Maps the reported status value to a message. Values 1000 and 2 show information
        /// messages. Values 3 and 4 show the emergency stop and limit messages. Other values of 3
        /// or more except 7, such as 5 or 9, show the general fault message. Values below 3,
        /// including negatives, and 7 show nothing.
        /// </summary>
        private void DigitizeTask_FaultReported(
            object sender,
            EventArgs<int> e)
        {
            if (e.Value == 1000)
            {
                UniformMessageBox.ShowInformation(
                    Plotling_UI_Resources.PlotterDoesNotSupportDigitizing);
                return;
            }

            if (e.Value == 2)
            {
                UniformMessageBox.ShowInformation(
                    Plotling_UI_Resources.PleaseFindHome);
                return;
            }
            // UMKV-407: Data Available and status all bits are in start up mode are not an error
            if (e.Value != 1 &&
                e.Value != 7 &&
                e.Value != 0 &&
                e.Value >= 3)
            {
                string faultString;
                if (e.Value == 3)
                {
                    faultString = Plotling_UI_Resources.EmergencyStop;
                }
                else if (e.Value == 4)
                {
                    faultString = Plotling_UI_Resources.LimitDetected;
                }
                else
                {
                    faultString = Plotling_UI_Resources.MachineFaulted;
                }

                // Every error text gets a second line pointing to the device interface.
                faultString = faultString + "\r" + Plotling_UI_Resources.DetailsAvailableOnDeviceInterface;
                UniformMessageBox.ShowError(faultString, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Only X and Y of the reported coordinate are used.
        /// </summary>
        private void DigitizeTask_CoordinatesReported(object sender, EventArgs<Coordinate> e)
        {
            AddPoint(new Point2d(e.Value.X, e.Value.Y));
        }

        /// <summary>
        /// Called by ShowDialog on both the failure and the normal path.
        /// </summary>
        public override void Cleanup()
        {
            CleanupDigitizeTask();
        }

        /// <summary>
        /// Detaching the handlers first stops later reports from reaching this dialog. Digitize
        /// mode is cancelled only on a connected plotter, and the field is cleared so a new task
        /// can be created.
        /// </summary>
        private void CleanupDigitizeTask()
        {
            _digitizeTask.CoordinatesReported -= DigitizeTask_CoordinatesReported;
            _digitizeTask.FaultReported -= DigitizeTask_FaultReported;
            if (_digitizeTask.IsConnected)
            {
                _digitizeTask.CancelDigitizeMode();
            }
            _digitizeTask = null;
        }

        #endregion
    }
}
