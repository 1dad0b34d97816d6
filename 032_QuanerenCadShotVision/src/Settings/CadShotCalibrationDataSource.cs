/*
 * Supplies the device-specific steps of camera calibration: capturing the calibration image,
 * drawing the found-marker confirmation image, and running the calibration itself. All three read
 * their paths and mat geometry from the shared CalibrationSettings. The image that TryTakePicture
 * saves at CalibrationImagePath is the same path later passed to CalibrateCamera and
 * CreateFoundMarkerImage, so a picture is expected to exist before either of them runs.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.CadShotVision.Composition;
using Quaneren.Vision;
using Quaneren.Vision.Calibration;
using Quaneren.Vision.OpenCVUtilities;
using Quaneren.Vision.Settings;

namespace Quaneren.CadShotVision.Settings
{
    public sealed class CadShotCalibrationDataSource : CalibrationDataSource
    {
        public CadShotCalibrationDataSource(ICalibrationSettings calibrationSettings, string appDataDir, bool takePictureWhenFinished)
            : base(calibrationSettings, appDataDir, takePictureWhenFinished, null) { }

        /// <summary>
        /// Always false here. RunCalibration does not read this property; it checks
        /// CalibrationSettings.HasLocationMarkers itself to decide whether marker locations are
        /// passed.
        /// </summary>
        public override bool RequiresLocationMarkers => false;

        public override string ExceptionsFile => ApplicationContainer.ExceptionsFile;

        public override bool TryTakePicture(Window ownerWindow, PictureType pictureType)
        {
            // Stays null unless the projector option is on and the current device has a projector.
            // Without that, the picture is taken with no projector fill color.
            System.Windows.Media.Color? takePictureProjectorColor = null;
            if (Settings.Default.ProjectorSettings.TurnOnProjectorWhenTakingPicture &&
                CurrentDevice.Device.HasProjector())
                takePictureProjectorColor = Settings.Default.ProjectorSettings.FillColor;

            bool success = VisionSystemUtility.TryTakePicture(
                    ownerWindow,
                    CurrentDevice.Device,
                    CalibrationSettings.CalibrationImagePath,
                    pictureType,
                    takePictureProjectorColor);
            // The saved file is rotated only after a successful capture. If the rotation fails,
            // the whole result becomes false even though the picture was written.
            if (success && CalibrationSettings.IsMatRotated)
                success = VisionSystemUtility.RotateImage(CalibrationSettings.CalibrationImagePath);
            return success;
        }

        public override bool CreateFoundMarkerImage()
        {
            return
                CvUtilities.CreateFoundMarkerImage(
                    CalibrationSettings.CalibrationImagePath, CurrentCalibrationFilePath,
                    CalibrationSettings.MarkerConfirmationImagePath);
        }

        /// <summary>
        /// Calibration runs on a thread-pool task. The token only stops the task from starting if
        /// it is cancelled beforehand, because CalibrateCamera itself is never given it. A dark mat
        /// is signalled by negating IsMatWhite, and marker locations are null when the mat has
        /// none.
        /// </summary>
        public override Task<int> RunCalibration(CancellationTokenSource cts)
        {
            return Task.Run(() =>
                VisionSystemUtility.CalibrateCamera(
                    CalibrationSettings.CalibrationCirclesPerRow,
                    CalibrationSettings.CalibrationCirclesPerColumn,
                    CalibrationSettings.CalibrationMatWidth, CalibrationSettings.CalibrationMatHeight,
                    !CalibrationSettings.IsMatWhite,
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
