/*
 * Holds the state that the calibration wizard screens share: the settings, the ordered list of
 * devices being calibrated and a cursor into that list. Screens call SetDevices once the device
 * order is fixed, then move through the list with GoToNextDevice and GoToPreviousDevice.
 * CurrentDevice and CurrentCalibrationFilePath follow that cursor. Subclasses supply the picture
 * taking, the marker image and the calibration run itself, which returns one of the result codes
 * defined on CalibrationScreenBase.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Plotting.Plotters;
using Quaneren.Vision.Settings;

namespace Quaneren.Vision.Calibration
{
    public abstract class CalibrationDataSource
    {
        protected CalibrationDataSource(ICalibrationSettings calibrationSettings, string appDataDir, bool takePictureWhenFinished, Plotter optionalPlotter)
        {
            CalibrationSettings = calibrationSettings;
            AppDataDir = appDataDir;
            TakePictureWhenFinished = takePictureWhenFinished;
            Plotter = optionalPlotter;
        }

        public IReadOnlyList<Screens.CalibratingDevice> Devices { get; private set; }

        /// <summary>
        /// False before SetDevices is first called, while Devices is still null, and also for an
        /// empty list.
        /// </summary>
        public bool HasDevices => Devices is { } && Devices.Any();

        public bool HasMultipleDevices => HasDevices && (Devices.Count > 1);

        public bool DevicesStackedVertically { get; set; }

        /// <summary>
        /// Position in Devices. It stays within 0..Count-1 because both step methods stop at the
        /// ends of the list.
        /// </summary>
        private int _currentIndex; 

        public bool IsFirstDevice => _currentIndex == 0;

        /// <summary>
        /// Counts as last when there are no devices, so GoToNextDevice does nothing on an empty
        /// list.
        /// </summary>
        public bool IsLastDevice => !HasDevices || _currentIndex == (Devices.Count - 1);

        public Screens.CalibratingDevice? CurrentDevice => HasDevices ? Devices[_currentIndex] : null;

        /// <summary>
        /// Two or more devices give each device its own file name. One device, or none, uses the
        /// single-device name, so CurrentDevice is only dereferenced when several devices exist.
        /// </summary>
        public string CurrentCalibrationFilePath =>
            HasMultipleDevices
                ? VisionCalibrationManager.GetMultiDeviceCalibrationFileName(
                    calibrationFolder: CalibrationSettings.CalibrationFileFolder, 
                    device: CurrentDevice.Device)
                : VisionCalibrationManager.GetSingleDeviceCalibrationFileName(
                    calibrationFolder: CalibrationSettings.CalibrationFileFolder);

        public string AppDataDir { get; }

        public ICalibrationSettings CalibrationSettings { get; }

        public Plotter? Plotter { get; }

        public bool InModalDialog { get; set; }

        public bool CurrentDeviceCalibrationSuccessful { get; set; }

        public bool TakePictureWhenFinished { get; }

        /// <summary>
        /// Must only be called while CurrentDevice is set, because the null-forgiving operator
        /// skips the check.
        /// </summary>
        public bool SaveCalibrationDataToDevice(CancellationToken? cancellationToken = null) =>
            CurrentDevice!.Device.SaveCalibrationData(CurrentCalibrationFilePath, cancellationToken);

        public abstract bool RequiresLocationMarkers { get; }

        public abstract string ExceptionsFile { get; }

        /// <summary>
        /// Used to simultaneously track devices and their associated calibration files, even after the user has moved devices around in the user interface.
        /// </summary>
        public void SetDevices(IReadOnlyList<Screens.CalibratingDevice> devices)
        {
            // The cursor is reset first so it stays inside the new list, whose length may differ
            // from the old one.
            _currentIndex = 0;
            Devices = devices;
        }

        public void GoToNextDevice()
        {
            if (!IsLastDevice)
                _currentIndex++;
        }

        public void GoToPreviousDevice()
        {
            if (!IsFirstDevice)
                _currentIndex--;
        }

        public abstract bool TryTakePicture(Window? ownerWindow, PictureType pictureType);

        public abstract bool CreateFoundMarkerImage();

        public abstract Task<int> RunCalibration(CancellationTokenSource cts);
    }
}
