/*
 * Drives a projector that also has a camera, adding picture capture and calibration transfer to
 * ProjectorController. The picture, reset and rescan work goes to the static helpers in
 * VisionSystemDevice with this instance as the device, so both device kinds build identical
 * requests. Calibration moves as the device's calibration.yaml to and from a local folder.
 */
using System;
using System.Threading;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Properties;

namespace Quaneren.Core.CallabexDiscovery
{
    public class VisionProjectorController : ProjectorController, IVisionSystemDevice
    {
        public const string CadShot2CalibrationName = "cals.dat";
        public const string CadShot2PowerShotFlagFile = "REALLY-OLD-POWERSHOT";
        public const string CadShot3CalibrationName = VisionCalibrationManager.CalibrationFileName;

        private const uint VisionProjectorSignature = 0x56735072; // 'VsPr'
        private const uint CameraHealthStatusBits = 0x0000001C;
        private const string CameraRotationParameter = "is-camera-rotated";

        /// <summary>
        /// Null until a device version has been read; see NeedsPostPictureHealthQuery.
        /// </summary>
        private bool? _needsPostPictureHealthQuery;

        public static string DeviceTypeString = Resources.VisionProjectorControllerName;

        public VisionProjectorController(CallabexDiscoveryInfo discoveryInfo, bool deviceHasBeenFound)
            : base(discoveryInfo, deviceHasBeenFound)
        {
        }

        #region Properties
        public override string DeviceCategoryName
        { get { return DeviceTypeString; } }

        public override uint Signature
        { get { return VisionProjectorSignature; } }
        /// <summary>
        /// Both flags are set, so this device reports itself as a camera and as a projector.
        /// </summary>
        public override CallabexDiscoveryConstants.DiscoveryDeviceType SearchType
        { get { return CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision | CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector; } }
        public override uint ValidHealthStatusBits
        { get { return base.ValidHealthStatusBits | CameraHealthStatusBits; } }

        /// <summary>
        /// The version is asked for once and the answer is kept. When QueryVersion returns null the
        /// property reports true without caching, so the next read asks again. A version of 2.7.5
        /// gives true and 2.7.6 gives false.
        /// </summary>
        public bool NeedsPostPictureHealthQuery
        {
            get
            {
                if (_needsPostPictureHealthQuery.HasValue)
                {
                    return _needsPostPictureHealthQuery.Value;
                }
                var version = QueryVersion();
                if (version == null)
                {
                    return true;
                }
                _needsPostPictureHealthQuery = version < VisionSystemDevice.FirstNoQueryVersion;
                return _needsPostPictureHealthQuery.Value;
            }
        }
        #endregion

        /// <summary>
        /// Downloads the device's calibration.yaml into folderName/calibration.yaml. The &amp;&amp;
        /// short-circuits, so createTransformFileFunc is called with that path only after a
        /// successful download.
        /// </summary>
        public bool GetCalibrationData(string folderName, Func<string, bool> createTransformFileFunc, CancellationToken? cancellationToken = default)
        {
            string calibrationFileName = VisionCalibrationManager.GetSingleDeviceCalibrationFileName(folderName);

            bool success = ReadFileFromDevice(calibrationFileName, CadShot3CalibrationName, cancellationToken)
                && createTransformFileFunc.Invoke(calibrationFileName);
 
            return success;
        }
        public bool SaveCalibrationData(string calibrationFileName, CancellationToken? cancellationToken = default)
        {
            return SaveFileToDevice(calibrationFileName, CadShot3CalibrationName, cancellationToken);
        }
        /// <summary>
        /// Reads the rotation flag from the device on every call, defaulting to false, then hands
        /// the capture to the shared static helper; imageCombiner is not passed on.
        /// </summary>
        public int CapturePicture(string imagePath, PictureType pictureType, string calibrationFolder, CancellationToken? cancellationToken = default, ImageCombiner imageCombiner = null, ImageCorrector imageCorrector = null)
        {
            var calibrationFileName = VisionCalibrationManager.GetSingleDeviceCalibrationFileName(calibrationFolder);
            // Rotated 180 value
            bool rotated = QueryBoolFromDevice(CameraRotationParameter, false, cancellationToken);

            // Request the picture
            Uri takeAPictureUri = VisionSystemDevice.BuildTakeAPictureUri(this, pictureType);

            return VisionSystemDevice.CapturePicture(takeAPictureUri, imagePath, calibrationFileName, rotated, cancellationToken, imageCorrector);
        }

        #region Lighter/Darker Picture Extensions
        public bool SendResetCameraSettingsRequest(bool savedSettings = true, CancellationToken? cancellationToken = default)
        {
            return VisionSystemDevice.SendResetCameraSettingsRequest(this, savedSettings, cancellationToken);
        }
        public int SendRescanLighterDarkerSupportRequest(CancellationToken? cancellationToken = default)
        {
            return VisionSystemDevice.SendRescanLighterDarkerSupportRequest(this, cancellationToken);
        }
        #endregion
    }
}
