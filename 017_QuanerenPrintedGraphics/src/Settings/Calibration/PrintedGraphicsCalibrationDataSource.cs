/*
 * Runs camera calibration for printed graphics. It takes the calibration picture, lighting the
 * scene with the projector if the settings ask for it and the device has one, and rotates the
 * image when the mat is rotated. It then runs the calibration on a thread-pool task and draws the
 * found markers into a confirmation image. Location markers are switched on at construction, and
 * RequiresLocationMarkers is always true.
 */
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Plotting.Plotters;
using Quaneren.Vision;
using Quaneren.Vision.Calibration;
using Quaneren.Vision.Settings;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using OpenCVUtilities = Quaneren.Vision.OpenCVUtilities.CvUtilities;


namespace Quaneren.PrintedGraphics.Settings.Calibration
{
    public sealed class PrintedGraphicsCalibrationDataSource : CalibrationDataSource
    {
        /// <summary>
        /// Read on each picture to decide whether the projector lights the scene, and with which
        /// colour.
        /// </summary>
        private readonly IVisionProjectorSettings _visionProjectorSettings;

        public PrintedGraphicsCalibrationDataSource(
                IVisionProjectorSettings visionProjectorSettings,
                ICalibrationSettings calibrationSettings,
                string appDataDir,
                bool takePictureWhenFinished,
                Plotter plotter)
            : base(
                  calibrationSettings,
                  appDataDir,
                  takePictureWhenFinished,
                  plotter)
        {
            _visionProjectorSettings = visionProjectorSettings;
            // This sets the flag on the shared settings object, so RunCalibration passes marker
            // locations unless the flag is cleared later.
            CalibrationSettings.HasLocationMarkers = true;
        }


        public override bool RequiresLocationMarkers => true;

        public override string ExceptionsFile => PrintedGraphicsConstants.ExceptionsFile;


        public override bool TryTakePicture(Window ownerWindow, PictureType pictureType)
        {
            // Stays null, meaning no projector fill, unless the setting asks for the projector and
            // the current device has one.
            Color? fillColor = null;
            if (_visionProjectorSettings.TurnOnProjectorWhenTakingPicture)
            {
                if (CurrentDevice.Device.HasProjector())
                {
                    fillColor = _visionProjectorSettings.FillColor;
                }
            }

            bool result = VisionSystemUtility.TryTakePicture(
                ownerWindow,
                CurrentDevice.Device,
                CalibrationSettings.CalibrationImagePath,
                pictureType,
                fillColor);

            // Rotation runs only after a successful capture. Its result replaces the capture
            // result, so a failed rotation makes the whole method report failure.
            if (result && CalibrationSettings.IsMatRotated)
            {
                result = VisionSystemUtility.RotateImage(CalibrationSettings.CalibrationImagePath);
            }

            return result;
        }


        /// <summary>
        /// Combines the calibration image with the current calibration file and writes the result
        /// to the marker confirmation image path.
        /// </summary>
        public override bool CreateFoundMarkerImage()
        {
            return OpenCVUtilities.CreateFoundMarkerImage(
                CalibrationSettings.CalibrationImagePath,
                CurrentCalibrationFilePath,
                CalibrationSettings.MarkerConfirmationImagePath);
        }


        public override Task<int> RunCalibration(CancellationTokenSource cts)
        {
            // The token goes only to Task.Run, not into CalibrateCamera. Cancelling before the
            // task starts prevents the run, but this token cannot reach a calibration that is
            // already running. When marker locations are used, the device flattens them with the
            // mat rotation taken into account.
            return Task.Run(() => VisionSystemUtility.CalibrateCamera(
                CalibrationSettings.CalibrationCirclesPerRow,
                CalibrationSettings.CalibrationCirclesPerColumn,
                CalibrationSettings.CalibrationMatWidth,
                CalibrationSettings.CalibrationMatHeight,
                !CalibrationSettings.IsMatWhite,//By definition white is true, have to take its inverse
                CalibrationSettings.CalibrationImagePath,
                CurrentCalibrationFilePath,
                VisionSystemConstants.PixelsPerInch,
                CurrentDevice.Index,
                CalibrationSettings.HasLocationMarkers
                    ? CurrentDevice.GetFlattenedMarkerLocations(CalibrationSettings.IsMatRotated)
                    : null), cts.Token);
        }
    }
}
