/*
 * Wizard step where the table coordinates of the four location markers are entered or captured for
 * the current device. The view binds to this object for the four marker images (swapped and turned
 * when the mat is rotated), the live plotter position, and commands that copy that position into a
 * corner. When a plotter is configured, showing the screen starts a coordinate query and waits
 * behind a progress dialog until it connects. Hiding the screen cancels the query and detaches its
 * handler. Forward goes on to calibration only when all four points are present and their relative
 * positions pass validation.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight.CommandWpf;
using System.Globalization;
using System.Threading;
using Quaneren.Common.UI.Progress;
using Quaneren.Common.UI.WizardFramework;
using Quaneren.Common.UI.Properties;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Plotting.Drivers;
using Quaneren.Plotting;
using Quaneren.Plotting.Drivers;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Vision.Calibration.Screens
{
    public sealed class LocationMappingScreen : CalibrationScreenBase
    {
        private const string TopLeftImagePath = "pack://application:,,,/Quaneren.Vision;component/Calibration/Resources/topleft.png";
        private const string TopRightImagePath = "pack://application:,,,/Quaneren.Vision;component/Calibration/Resources/topright.png";
        private const string BottomLeftImagePath = "pack://application:,,,/Quaneren.Vision;component/Calibration/Resources/bottomleft.png";
        private const string BottomRightImagePath = "pack://application:,,,/Quaneren.Vision;component/Calibration/Resources/bottomright.png";

        public LocationMappingScreen(CalibrationDataSource dataSource)
            : base(dataSource)
        {
            // Runs on each construction and replaces any converter the current device already held
            // with one for the table length units in the calibration settings.
            DataSource.CurrentDevice.TableLengthConverter = new Quaneren.Core.LengthConverter(DataSource.CalibrationSettings.TableLengthUnits);
        }

        /// <summary>
        /// Set when the first load starts and never cleared, so LoadLocations queries the device at
        /// most once per screen instance.
        /// </summary>
        bool _settingsLoaded;
        /// <summary>
        /// The live plotter query. ConnectToPlotter replaces it each time, and OnScreenHidden
        /// cancels it and removes the handler.
        /// </summary>
        QueryCoordinatesTask _queryCoordinatesTask;
        object _view;

        /// <summary>
        /// Created on first access and then reused, with this screen as DataContext so the view
        /// binds to the properties and commands below.
        /// </summary>
        public override object View => _view ?? (_view = new LocationMarkerView { DataContext = this });

        public override string Prompt => Resources.CalibrationMatLocating;

        public override bool NavigateForwardEnabled => DataSource.CurrentDevice.HasAllPoints();

        public override bool CanNavigateBack => true;

        protected override void Forward()
        {
            // Having all points is not enough: their relative placement is also checked, and an
            // invalid layout keeps the user on this screen with an error.
            if (!DataSource.CurrentDevice.CheckRelativePointLocations())
            {
                UniformMessageBox.ShowError(WizardWindow, Resources.CalibrationLocationMarkerLocationsInvalid);
                return;
            }
            NavigateToScreen(new CalibratingScreen(DataSource));
        }

        public override void OnScreenShown(bool newScreen)
        {
            base.OnScreenShown(newScreen);
            // Without a plotter nothing connects, and _plotterX and _plotterY stay at 0.
            if (HasPlotter)
            {
                ConnectToPlotter();
            }
        }

        public override void OnScreenHidden()
        {
            // Cancels the query and removes the handler but keeps the reference; the next
            // ConnectToPlotter replaces it.
            if (_queryCoordinatesTask != null)
            {
                _queryCoordinatesTask.CancelToken.Cancel();
                _queryCoordinatesTask.CoordinatesReported -= CoordinatesTask_CoordinatesReported;
            }
            base.OnScreenHidden();
        }

        string GetImagePath(string normalPath, string rotatedPath)
        {
            return DataSource.CalibrationSettings.IsMatRotated ? rotatedPath : normalPath;
        }

        /// <summary>
        /// When the mat is rotated, each slot takes another corner's image and the view turns it by
        /// -90 degrees: top-left shows topright.png, top-right shows bottomright.png, bottom-right
        /// shows bottomleft.png and bottom-left shows topleft.png. Each getter loads its image
        /// again on every read.
        /// </summary>
        public int ImageRotationAngle => DataSource.CalibrationSettings.IsMatRotated ? -90 : 0;
        public ImageSource TopLeftArucoMarkerImageSource => ImageExtensions.LoadAsImage(GetImagePath(TopLeftImagePath, TopRightImagePath), null, null, null, true).Image;
        public ImageSource TopRightArucoMarkerImageSource => ImageExtensions.LoadAsImage(GetImagePath(TopRightImagePath, BottomRightImagePath), null, null, null, true).Image;
        public ImageSource BottomLeftArucoMarkerImageSource => ImageExtensions.LoadAsImage(GetImagePath(BottomLeftImagePath, TopLeftImagePath), null, null, null, true).Image;
        public ImageSource BottomRightArucoMarkerImageSource => ImageExtensions.LoadAsImage(GetImagePath(BottomRightImagePath, BottomLeftImagePath), null, null, null, true).Image;

        RelayCommand _setTopLeftFromPlotterCommand;
        /// <summary>
        /// Each command is created on first read and cached in its backing field, so the view
        /// always gets the same instance.
        /// </summary>
        public RelayCommand SetTopLeftFromPlotterCommand => _setTopLeftFromPlotterCommand ?? (_setTopLeftFromPlotterCommand = new RelayCommand(SetTopLeftFromPlotter));
        void SetTopLeftFromPlotter()
        {
            // Copies the formatted plotter strings, not the raw doubles, into the corner fields.
            // The other three corner commands work the same way.
            DataSource.CurrentDevice.TopLeftX = PlotterX;
            DataSource.CurrentDevice.TopLeftY = PlotterY;
        }

        RelayCommand _setTopRightFromPlotterCommand;
        public RelayCommand SetTopRightFromPlotterCommand => _setTopRightFromPlotterCommand ?? (_setTopRightFromPlotterCommand = new RelayCommand(SetTopRightFromPlotter));
        void SetTopRightFromPlotter()
        {
            DataSource.CurrentDevice.TopRightX = PlotterX;
            DataSource.CurrentDevice.TopRightY = PlotterY;
        }

        RelayCommand _setBottomLeftFromPlotterCommand;
        public RelayCommand SetBottomLeftFromPlotterCommand => _setBottomLeftFromPlotterCommand ?? (_setBottomLeftFromPlotterCommand = new RelayCommand(SetBottomLeftFromPlotter));
        void SetBottomLeftFromPlotter()
        {
            DataSource.CurrentDevice.BottomLeftX = PlotterX;
            DataSource.CurrentDevice.BottomLeftY = PlotterY;
        }

        RelayCommand _setBottomRightFromPlotterCommand;
        public RelayCommand SetBottomRightFromPlotterCommand => _setBottomRightFromPlotterCommand ?? (_setBottomRightFromPlotterCommand = new RelayCommand(SetBottomRightFromPlotter));
        void SetBottomRightFromPlotter()
        {
            DataSource.CurrentDevice.BottomRightX = PlotterX;
            DataSource.CurrentDevice.BottomRightY = PlotterY;
        }

        public bool HasPlotter => DataSource.Plotter != null;

        double _plotterX, _plotterY;
        /// <summary>
        /// Raw values are kept as doubles and formatted on every read through the current device.
        /// </summary>
        public string PlotterX => DataSource.CurrentDevice.GetFormattedConvertedValue(_plotterX);
        public string PlotterY => DataSource.CurrentDevice.GetFormattedConvertedValue(_plotterY);
        private void CoordinatesTask_CoordinatesReported(object sender, EventArgs<Coordinate> e)
        {
            // Both axes are stored before either notification is raised, and both properties are
            // announced because each report carries X and Y together.
            _plotterX = e.Value.X;
            _plotterY = e.Value.Y;
            RaisePropertyChanged(() => PlotterX);
            RaisePropertyChanged(() => PlotterY);
        }

        private void ConnectToPlotter()
        {
            var progressDialog = ProgressDialog.Create(WizardWindow, string.Format(Resources.ConnectingTo, Quaneren.Plotting.Properties.Resources.Plotter));
            progressDialog.ProgressDialog.CancellationToken = new CancellationTokenSource();
            var cancelToken = progressDialog.ProgressDialog.CancellationToken.Token;
            // Only one query exists at a time. The old one is detached before it is cancelled so
            // no further reports reach this screen, and then it is dropped.
            if (_queryCoordinatesTask != null)
            {
                _queryCoordinatesTask.CoordinatesReported -= CoordinatesTask_CoordinatesReported;
                _queryCoordinatesTask.CancelToken.Cancel();
                _queryCoordinatesTask = null;
            }
            _queryCoordinatesTask = QueryCoordinatesTask.Create(DataSource.Plotter, true);
            _queryCoordinatesTask.CoordinatesReported += CoordinatesTask_CoordinatesReported;
            // The dialog takes over the query's own token so its Cancel button stops the plotter
            // query; cancelToken follows that same token source.
            progressDialog.ProgressDialog.CancellationToken = _queryCoordinatesTask.CancelToken;
            cancelToken = _queryCoordinatesTask.CancelToken.Token;

            var connectToPlotter = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // Skips the wait if the query has already ended or connected. Otherwise it blocks
                // until ConnectedEvent is set or the dialog's Cancel signals the token, whichever
                // happens first.
                if ((_queryCoordinatesTask != null) && !_queryCoordinatesTask.Task.IsCompleted && !_queryCoordinatesTask.IsConnected)
                    WaitHandle.WaitAny(new[] { _queryCoordinatesTask.ConnectedEvent, cancelToken.WaitHandle });
            }, cancelToken);

            progressDialog.ShowDialog(connectToPlotter);
        }

        /// <summary>
        /// Fills the corner fields from values stored on the device. It returns early when there is
        /// no current device, when the settings have no location markers, or after an earlier load.
        /// The flag is checked again inside the task.
        /// </summary>
        private void LoadLocations()
        {
            if (DataSource.CurrentDevice == null)
                return;
            if (!DataSource.CalibrationSettings.HasLocationMarkers)
                return;
            if (_settingsLoaded)
                return;

            var progressDialog = ProgressDialog.Create(WizardWindow, Resources.LoadingCalibrationSettings);
            progressDialog.ProgressDialog.CancellationToken = new CancellationTokenSource();
            var cancelToken = progressDialog.ProgressDialog.CancellationToken.Token;
            var loadLocations = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                if (_settingsLoaded)
                    return;

                // Set before the queries, so a later call skips them even if these fail or are
                // cancelled.
                _settingsLoaded = true;
                // Point2d.InvalidPoint is the default each query returns when no value is
                // obtained. Corners that get it keep their existing text.
                var topLeft = DataSource.CurrentDevice.Device.QueryPointFromDevice("CalibrationTableTopLeft", Point2d.InvalidPoint, cancelToken);
                var topRight = DataSource.CurrentDevice.Device.QueryPointFromDevice("CalibrationTableTopRight", Point2d.InvalidPoint, cancelToken);
                var bottomLeft = DataSource.CurrentDevice.Device.QueryPointFromDevice("CalibrationTableBottomLeft", Point2d.InvalidPoint, cancelToken);
                var bottomRight = DataSource.CurrentDevice.Device.QueryPointFromDevice("CalibrationTableBottomRight", Point2d.InvalidPoint, cancelToken);
                if (topLeft != Point2d.InvalidPoint)
                {
                    // Invariant culture always uses a period as the decimal separator, so 12.5
                    // becomes "12.5" even under a locale that writes "12,5".
                    DataSource.CurrentDevice.TopLeftX = topLeft.X.ToString(CultureInfo.InvariantCulture);
                    DataSource.CurrentDevice.TopLeftY = topLeft.Y.ToString(CultureInfo.InvariantCulture);
                }

                if (topRight != Point2d.InvalidPoint)
                {
                    DataSource.CurrentDevice.TopRightX = topRight.X.ToString(CultureInfo.InvariantCulture);
                    DataSource.CurrentDevice.TopRightY = topRight.Y.ToString(CultureInfo.InvariantCulture);
                }

                if (bottomLeft != Point2d.InvalidPoint)
                {
                    DataSource.CurrentDevice.BottomLeftX = bottomLeft.X.ToString(CultureInfo.InvariantCulture);
                    DataSource.CurrentDevice.BottomLeftY = bottomLeft.Y.ToString(CultureInfo.InvariantCulture);
                }

                if (bottomRight != Point2d.InvalidPoint)
                {
                    DataSource.CurrentDevice.BottomRightX = bottomRight.X.ToString(CultureInfo.InvariantCulture);
                    DataSource.CurrentDevice.BottomRightY = bottomRight.Y.ToString(CultureInfo.InvariantCulture);
                }
            }, cancelToken);

            progressDialog.ShowDialog(loadLocations);
        }

        /// <summary>
        /// Writes the four corners to the device under the same keys LoadLocations reads. With no
        /// current device, or no location markers, it returns success without writing anything.
        /// </summary>
        private int SaveLocations()
        {
            int result = CadShotEngineSuccess;
            if (DataSource.CurrentDevice == null)
                return result;
            if (!DataSource.CalibrationSettings.HasLocationMarkers)
                return result;

            var progressDialog = ProgressDialog.Create(WizardWindow, Resources.SavingCalibrationMatData);
            progressDialog.ProgressDialog.CancellationToken = new CancellationTokenSource();
            var cancelToken = progressDialog.ProgressDialog.CancellationToken.Token;
            var loadLocations = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // Each save runs even if an earlier one failed. Any failure sets the shared result
                // to CadShotEngineErrorUpdatingInfo, and the method returns that value once
                // ShowDialog returns.
                if (!DataSource.CurrentDevice.Device.SavePointToDevice("CalibrationTableTopLeft", DataSource.CurrentDevice.TopLeft, "F3", cancelToken))
                    result = CadShotEngineErrorUpdatingInfo;
                if (!DataSource.CurrentDevice.Device.SavePointToDevice("CalibrationTableTopRight", DataSource.CurrentDevice.TopRight, "F3", cancelToken))
                    result = CadShotEngineErrorUpdatingInfo;
                if (!DataSource.CurrentDevice.Device.SavePointToDevice("CalibrationTableBottomLeft", DataSource.CurrentDevice.BottomLeft, "F3", cancelToken))
                    result = CadShotEngineErrorUpdatingInfo;
                if (!DataSource.CurrentDevice.Device.SavePointToDevice("CalibrationTableBottomRight", DataSource.CurrentDevice.BottomRight, "F3", cancelToken))
                    result = CadShotEngineErrorUpdatingInfo;
            }, cancelToken);

            progressDialog.ShowDialog(loadLocations);
            return result;
        }
    }
}
