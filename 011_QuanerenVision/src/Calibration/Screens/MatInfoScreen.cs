/*
 * Wizard screen where the user enters the calibration mat's circle counts, size, units, color,
 * marker and rotation options. Each value is written straight into DataSource.CalibrationSettings.
 * The first time the screen is shown, it reads the current values from the vision device under a
 * cancellable progress dialog and passes them through the same string setters the view binds to.
 * Every mat-data setter sets _matInfoChanged, and Forward uploads the settings to the device only
 * while that flag is set. Forward first checks the entries against the chosen rotation, then moves
 * to device selection or to mat positioning.
 */
using Quaneren.Common.UI.WizardFramework;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using Quaneren.Common.UI;
using Quaneren.Common.UI.Progress;
using System.Threading;
using Quaneren.Presentation.Core;
using LengthConverter = Quaneren.Core.LengthConverter;

namespace Quaneren.Vision.Calibration.Screens
{
    public sealed class MatInfoScreen : CalibrationScreenBase
    {
        /// <summary>
        /// May be null; then no device is registered, no settings are loaded, and Forward finds no
        /// container.
        /// </summary>
        private readonly IVisionSystemDevice _visionSystem;

        /// <summary>
        /// Set before the first load, so LoadCalibrationSettings runs at most once per screen
        /// instance even when the screen is shown again.
        /// </summary>
        private bool _settingsLoaded;
        /// <summary>
        /// Dirty flag: set by every mat-data setter except the units, and cleared after a
        /// successful upload or after device values are loaded.
        /// </summary>
        private bool _matInfoChanged;

        private object _view;
        /// <summary>
        /// Cache for TableLengthConverter; cleared when the units change so the next read builds
        /// one for the new units.
        /// </summary>
        private LengthConverter _tableLengthConverter;
        public MatInfoScreen(IVisionSystemDevice visionSystem, CalibrationDataSource dataSource) : base(dataSource)
        {
            _visionSystem = visionSystem;
            // With a device, the data source is given exactly that one device to calibrate.
            if (visionSystem != null)
            {
                DataSource.SetDevices(new[] { new CalibratingDevice(_visionSystem) });
            }
            // Only the field is forced to white here, not MatColor, so IsMatWhite keeps its stored
            // value and _matInfoChanged stays false.
            if(DataSource.RequiresLocationMarkers)
            {
                // hard setting to white
                _matColor = SelectedMatColor.White;
            }
            else
            {
                _matColor = DataSource.CalibrationSettings.IsMatWhite ? SelectedMatColor.White : SelectedMatColor.Black;
            }
           
        }

        public override object View
        {
            get
            {
                // Built on first access and reused, so bindings stay on one view instance.
                return _view ?? (_view = new MatInfoView { DataContext = this });
            }
        }

        public override string Prompt
        {
            get { return Common.UI.Properties.Resources.CalibrationMatInstructions; }
        }

        public override bool NavigateForwardEnabled
        {
            get
            {
                // All four values must be positive; an empty entry is replaced with its default
                // rather than zero, so only a zero or negative number disables Forward.
                return DataSource.CalibrationSettings.CalibrationCirclesPerRow > 0
                       && DataSource.CalibrationSettings.CalibrationCirclesPerColumn > 0
                       && DataSource.CalibrationSettings.CalibrationMatWidth > 0
                       && DataSource.CalibrationSettings.CalibrationMatHeight > 0;
            }
        }

        public override bool CanNavigateBack { get { return false; } }

        protected override bool ClearHistoryOnNavigationForward
        {
            get
            {
                return false;
            }
        }

        protected override void Back()
        {
            // Inside a modal dialog, going back closes the dialog with a false result instead of
            // navigating.
            if (DataSource.InModalDialog)
            {
                OnCloseRequested(false);
                return;
            }

            base.Back();
        }

        protected override void Forward()
        {
            //check to see if the mat has to be rotated. 
            if (IsMatRotated)
            {
                // For a rotated mat, more circles per row than per column warns; for example, 8
                // per row and 6 per column asks for confirmation, while equal counts pass. Any
                // answer other than Yes stays on this screen.
                if (DataSource.CalibrationSettings.CalibrationCirclesPerRow >
                    DataSource.CalibrationSettings.CalibrationCirclesPerColumn)
                {
                    if (UniformMessageBox.ShowWarning(Common.UI.Properties.Resources.CalibrationMatRotatedCirclesWarning, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                // Likewise, a width greater than the height warns for a rotated mat.
                if (DataSource.CalibrationSettings.CalibrationMatWidth >
                    DataSource.CalibrationSettings.CalibrationMatHeight)
                {
                    if (UniformMessageBox.ShowWarning(Common.UI.Properties.Resources.CalibrationMatRotatedDimensionWarning, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
            }
            else
            {
                // For an unrotated mat the test is reversed: 6 per row and 8 per column warns.
                if (DataSource.CalibrationSettings.CalibrationCirclesPerRow <
                    DataSource.CalibrationSettings.CalibrationCirclesPerColumn)
                {
                    if (UniformMessageBox.ShowWarning(Common.UI.Properties.Resources.CalibrationMatCirclesWarning, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                // A width below the height warns for an unrotated mat.
                if (DataSource.CalibrationSettings.CalibrationMatWidth <
                    DataSource.CalibrationSettings.CalibrationMatHeight)
                {
                    if (UniformMessageBox.ShowWarning(Common.UI.Properties.Resources.CalibrationMatDimensionWarning, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
            }
            //check for changes
            if (_matInfoChanged)
            {
                //send the data to the vision system
                int result = CalibrationUtilities.UpdateVisionSystemSettings(WizardWindow,
                            new[] { _visionSystem },
                            DataSource.CalibrationSettings);
                // Only CadShotEngineErrorUpdatingInfo blocks navigation. Any other non-zero result keeps the changed flag set,
                // so the upload is retried on the next Forward, but the wizard still moves on.
                if (result == CadShotEngineErrorUpdatingInfo)
                {
                    UniformMessageBox.ShowError(Common.UI.Properties.Resources.CalibrationErrorUpdatingDeviceInfo, MessageBoxButton.OK);
                    return;
                }
                else if (result == CadShotEngineSuccess)
                {
                    _matInfoChanged = false;
                }
            }
            // The cast yields null when the device is null or is not a container, and then only
            // HasMultipleDevices decides.
            var container = _visionSystem as ICallabexUdpDeviceContainer;
            if ((container != null && container.GetDevices().Count > 1) || HasMultipleDevices)
            {
                // More than one device behind the container, or HasMultipleDevices set, sends the
                // user to pick devices; otherwise positioning follows directly.
                NavigateToScreen(new MultiDeviceSelectionScreen(DataSource));
            }
            else
            {
                NavigateToScreen(new MatPositioningScreen(DataSource));
            }
        }

        public override void OnScreenShown(bool newScreen)
        {
            base.OnScreenShown(newScreen);
            // Runs once per instance, so later returns to this screen keep what the user has
            // entered.
            if (!_settingsLoaded)
            {
                _settingsLoaded = true;
                LoadCalibrationSettings();
            }
        }

        private LengthConverter TableLengthConverter
        {
            // Created lazily for the current units and reused until SelectedLocationUnits clears
            // it.
            get { return _tableLengthConverter ?? (_tableLengthConverter = new LengthConverter(SelectedLocationUnits)); }
        }

        public LengthUnits SelectedLocationUnits
        {
            get
            {
                return DataSource.CalibrationSettings.TableLengthUnits;
            }
            set
            {
                // Stored sizes stay in native units; only their display changes, so width, height,
                // label and tooltip are re-raised. Changing units does not mark the mat info as
                // changed.
                DataSource.CalibrationSettings.TableLengthUnits = value;
                _tableLengthConverter = null;
                RaisePropertyChanged(() => CalibrationMatWidth);
                RaisePropertyChanged(() => CalibrationMatHeight);
                RaisePropertyChanged(() => LengthUnitsLabel);
                RaisePropertyChanged(() => LengthUnitsToolTip);
            }
        }

        public IEnumerable<LengthUnits> SelectableLengthUnits
        {
            get
            {
                // Only inches and millimetres are offered, as a new array on each read.
                return new[] { LengthUnits.Inches, LengthUnits.Millimeters };
            }
        }

        public string CirclesPerColumn { get { return CalibrationUtilities.GetSettingsValue(DataSource.CalibrationSettings.CalibrationCirclesPerColumn); }
            set
            {
                // An empty entry restores the default; other text goes through int.Parse, so
                // non-numeric input throws here. Forward availability is re-raised after each
                // edit.
                DataSource.CalibrationSettings.CalibrationCirclesPerColumn = string.IsNullOrEmpty(value) ? DataSource.CalibrationSettings.DefaultCalibrationCirclesPerColumn : int.Parse(value);
                RaisePropertyChanged(() => NavigateForwardEnabled);
                _matInfoChanged = true;
            }
        }

        public string CirclesPerRow
        {
            get { return CalibrationUtilities.GetSettingsValue(DataSource.CalibrationSettings.CalibrationCirclesPerRow); }
            set
            {
                // Same parsing, default and dirty-flag rules as CirclesPerColumn.
                DataSource.CalibrationSettings.CalibrationCirclesPerRow = string.IsNullOrEmpty(value) ? DataSource.CalibrationSettings.DefaultCalibrationCirclesPerRow : int.Parse(value);
                RaisePropertyChanged(() => NavigateForwardEnabled);
                _matInfoChanged = true;
            }
        }

        public string CalibrationMatWidth
        {
            // Shown in the selected units through TableLengthConverter, while the stored value
            // stays native.
            get { return CalibrationUtilities.GetConvertedSettingsValue(DataSource.CalibrationSettings.CalibrationMatWidth, TableLengthConverter); }
            set
            {
                // The text is parsed with the current culture, the one the getter shows it in, so
                // the user's decimal separator is accepted. It is then converted from the selected
                // units to native units before storing. An empty entry restores the default.
                DataSource.CalibrationSettings.CalibrationMatWidth = string.IsNullOrEmpty(value) ? DataSource.CalibrationSettings.DefaultCalibrationMatWidth : (double)TableLengthConverter.ToNative(Double.Parse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture));
                RaisePropertyChanged(() => NavigateForwardEnabled);
                _matInfoChanged = true;
            }
        }

        public string CalibrationMatHeight
        {
            get { return CalibrationUtilities.GetConvertedSettingsValue(DataSource.CalibrationSettings.CalibrationMatHeight, TableLengthConverter); }
            set
            {
                // Same parsing, default and unit conversion as CalibrationMatWidth.
                DataSource.CalibrationSettings.CalibrationMatHeight = string.IsNullOrEmpty(value) ? DataSource.CalibrationSettings.DefaultCalibrationMatHeight : (double)TableLengthConverter.ToNative(Double.Parse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture));
                RaisePropertyChanged(() => NavigateForwardEnabled);
                _matInfoChanged = true;
            }
        }

        private SelectedMatColor _matColor;
        public SelectedMatColor MatColor
        {
            get { return _matColor; }
            set
            {
                _matColor = value;
                // White and Black map onto IsMatWhite; any other value throws
                // ArgumentOutOfRangeException.
                switch (_matColor)
                {
                    case SelectedMatColor.White:
                        DataSource.CalibrationSettings.IsMatWhite = true;
                        break;
                    case SelectedMatColor.Black:
                        DataSource.CalibrationSettings.IsMatWhite = false;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                RaisePropertyChanged(() => MatColor);
                RaisePropertyChanged(() => CanNavigateForward);
                // The preview image depends on the color, so it is refreshed.
                RaisePropertyChanged(() => CalibrationMatImageSource);
                _matInfoChanged = true;

            }
        }
        
        public bool HasLocationMarkers
        {
            get { return DataSource.CalibrationSettings.HasLocationMarkers; }
            set
            {
                DataSource.CalibrationSettings.HasLocationMarkers = value;
                _matInfoChanged = true;
                // Markers decide which white preview is shown; RequiresLocationMarkers can still
                // show markers when this is false.
                RaisePropertyChanged(() => CalibrationMatImageSource);
            }
        }

        /// <summary>
        /// Read only by Forward, together with the container's device count, to decide whether
        /// device selection comes next.
        /// </summary>
        public bool HasMultipleDevices { get; set; }
        
        public bool IsMatRotated
        {
            get { return DataSource.CalibrationSettings.IsMatRotated; }
            set
            {
                // Read by Forward's orientation checks and by the preview image choice.
                DataSource.CalibrationSettings.IsMatRotated = value;
                _matInfoChanged = true;
                RaisePropertyChanged(() => CalibrationMatImageSource);
            }
        }
        
        public ImageSource CalibrationMatImageSource
        {
            get {
                string imagePath;
                // Black uses one image whatever the rotation or markers. White picks one of four
                // images by markers and rotation; for example, rotated with required markers gives
                // whitemarkers-rotated.png.
                if (MatColor == SelectedMatColor.Black)
                {
                    imagePath = "pack://application:,,,/Quaneren.Vision;component/Calibration/Resources/black.png";
                }
                else
                {
                    bool hasMarkers = DataSource.RequiresLocationMarkers || DataSource.CalibrationSettings.HasLocationMarkers;
                    if (IsMatRotated)
                    {
                        imagePath = hasMarkers ?
                            "pack://application:,,,/Quaneren.Vision;component/Calibration/Resources/whitemarkers-rotated.png" :
                            "pack://application:,,,/Quaneren.Vision;component/Calibration/Resources/white-rotated.png";
                    }
                    else
                    {
                        imagePath = hasMarkers ?
                            "pack://application:,,,/Quaneren.Vision;component/Calibration/Resources/whitemarkers.png" :
                            "pack://application:,,,/Quaneren.Vision;component/Calibration/Resources/white.png";
                    }
                }
                // A new image is loaded on every read.
                return imagePath.LoadAsImage().Image;
            }
        }

        private void LoadCalibrationSettings()
        {
            // Without a device there is nothing to query, so the current settings stay as they
            // are.
            if (_visionSystem == null)
            {
                return;
            }

            var progWnd = ProgressDialog.Create(WizardWindow, Common.UI.Properties.Resources.LoadingCalibrationSettings);
            // The token source is handed to the progress dialog, and its token is passed to each
            // query and to the task.
            progWnd.ProgressDialog.CancellationToken = new CancellationTokenSource();
            var cancelToken = progWnd.ProgressDialog.CancellationToken.Token;

            Task loadSettingsTask = Task.Factory.StartNew(()=>
            {
                string rows = _visionSystem.QueryStringFromDevice("circle-rows",
                    string.Empty,
                    cancelToken);
                string columns = _visionSystem.QueryStringFromDevice("cirlce-columns",
                    string.Empty,
                    cancelToken);
                string width = _visionSystem.QueryStringFromDevice("mat-width",
                    string.Empty,
                    cancelToken);
                string height = _visionSystem.QueryStringFromDevice("mat-height",
                    string.Empty,
                    cancelToken);
                bool rotated = _visionSystem.QueryBoolFromDevice("is-camera-rotated", false, cancelToken);

                // Non-empty replies go through the public setters, so they get the same parsing
                // and unit conversion as user input. Width and height are therefore read as being
                // in the currently selected units.
                if (!string.IsNullOrEmpty(rows))
                {
                    CirclesPerRow = rows;
                }
                if (!string.IsNullOrEmpty(columns))
                {
                    CirclesPerColumn = columns;
                }
                if (!string.IsNullOrEmpty(width))
                {
                    CalibrationMatWidth = width;
                }
                if (!string.IsNullOrEmpty(height))
                {
                    CalibrationMatHeight = height;
                }
                // The rotation reply is applied unconditionally, with false passed as the query's
                // default.
                IsMatRotated = rotated;
                // The setters above all set the dirty flag; clearing it keeps values just read
                // from the device from being uploaded back on Forward.
                _matInfoChanged = false;

                // The string setters don't raise their own names, so the view is told here.
                RaisePropertyChanged(() => CirclesPerRow);
                RaisePropertyChanged(() => CirclesPerColumn);
                RaisePropertyChanged(() => CalibrationMatWidth);
                RaisePropertyChanged(() => CalibrationMatHeight);
            }, cancelToken);

            progWnd.ShowDialog(loadSettingsTask);

        }
    }
}
