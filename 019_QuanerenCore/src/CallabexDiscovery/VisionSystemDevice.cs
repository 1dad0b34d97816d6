/*
 * Controls a camera found through CALLABEX discovery: settings commands go over UDP and pictures
 * are fetched over HTTP into a local file. The internal static methods take any CallabexUdpDevice,
 * so VisionProjectorController reuses them while the instance methods pass this. A capture picks a
 * URI by picture type and downloads the image under a shared client lock, where a one-shot timer
 * or the cancellation token can cancel it. It can then correct the image in place, and it returns
 * 0 or an error code, deleting the file on any non-zero result.
 */
using System;
using System.Net;
using System.Threading;
using System.Timers;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Properties;

namespace Quaneren.Core.CallabexDiscovery
{
    /// <summary>
    /// Camera device reached over CALLABEX UDP, with HTTP used for taking pictures.
    /// </summary>
    public class VisionSystemDevice : CallabexUdpDevice, IVisionSystemDevice
    {
        public const string CadShot2CalibrationName = "cals.dat";
        public const string CadShot2PowerShotFlagFile = "REALLY-OLD-POWERSHOT";
        public const string CadShot3CalibrationName = VisionCalibrationManager.CalibrationFileName;
        public const int CameraResetTimeout = 60000;
        public static readonly Version FirstNoQueryVersion = new Version(2, 7, 6);

        private const uint VisionSystemSignature = 0x56697332; // 'Vis2'
        private const uint CameraHealthStatusBits = 0x0000001C;
        private const uint ResetProjectorSettingsCommand = 0x00AE0200;
        private const uint RescanProjectorOptionsCommand = 0x00AE0201;
        private const string CameraRotationParameter = "is-camera-rotated";

        /// <summary>
        /// Codes CapturePicture can return alongside whatever imageCorrector returns; any non-zero
        /// result deletes the image file.
        /// </summary>
        private const int NoErrorCode = 0;
        private const int CancelledErrorCode = 100;
        private const int CaptureExceptionErrorCode = 101;

        private bool? _needsPostPictureHealthQuery;

        public static string DeviceTypeString = Resources.VisionSystemDeviceName;

        public override string DeviceCategoryName
        { get { return DeviceTypeString; } }

        public override uint Signature
        { get { return VisionSystemSignature; } }
        public override CallabexDiscoveryConstants.DiscoveryDeviceType SearchType
        { get { return CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision; } }
        /// <summary>
        /// Camera health bits are valid only when the device speaks the CALLABEX discovery protocol.
        /// </summary>
        public override uint ValidHealthStatusBits
        {
            get
            {
                if (SupportsCallabexDiscoveryProtocol)
                {
                    return base.ValidHealthStatusBits | CameraHealthStatusBits;
                }
                return base.ValidHealthStatusBits;
            }
        }

        public VisionSystemDevice(CallabexDiscoveryInfo discoveryInfo, bool deviceHasBeenFound)
                : base(discoveryInfo, deviceHasBeenFound)
        {
        }

        /// <summary>
        /// A null version gives true without caching, so the version is asked for again on the next
        /// read.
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
                if(version == null)
                {
                    return true;
                }
                _needsPostPictureHealthQuery = version < FirstNoQueryVersion;
                return _needsPostPictureHealthQuery.Value;
            }
        }

        /// <summary>
        /// Succeeds only when both the download and createTransformFileFunc succeed; the function
        /// is not called after a failed download.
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

        #region Lighter/Darker Picture Extensions
        /// <summary>
        /// Gated on SupportsLighterAndDarkerCmds rather than IsCommandSupported. Because error
        /// starts at -1, a missing reply returns false and only a device status of 0 returns true.
        /// The reply is awaited for CameraResetTimeout.
        /// </summary>
        internal static bool SendResetCameraSettingsRequest(CallabexUdpDevice visionDevice, bool savedSettings, CancellationToken? cancellationToken)
        {
            if (!visionDevice.SupportsLighterAndDarkerCmds)
            { return false; }

            //Format the request message
            var writer = new CallabexDiscoveryWriter(visionDevice.MacAddress);

            writer.WriteCallabexHeader(ResetProjectorSettingsCommand, visionDevice.MacAddress);
            writer.Write(savedSettings ? 1 : 0);  //clear saved settings flag

            int error = -1;

            var reader = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(visionDevice.IpAddress, writer, cancellationToken, CameraResetTimeout);

            if (reader != null)
            {
                error = reader.ReadInt32();
            }
            return error == 0;
        }
        public bool SendResetCameraSettingsRequest(bool savedSettings = true, CancellationToken? cancellationToken = default)
        {
            return SendResetCameraSettingsRequest(this, savedSettings, cancellationToken);
        }

        /// <summary>
        /// Returns the device's Int32 status, or -1 when the command is unsupported or no reply
        /// arrives.
        /// </summary>
        internal static int SendRescanLighterDarkerSupportRequest(CallabexUdpDevice visionDevice, CancellationToken? cancellationToken)
        {
            int error = -1;
            if (visionDevice.IsCommandSupported(RescanProjectorOptionsCommand, cancellationToken))
            {
                var writer = new CallabexDiscoveryWriter(visionDevice.MacAddress);

                writer.WriteCallabexHeader(RescanProjectorOptionsCommand, visionDevice.MacAddress);

                var reader = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(visionDevice.IpAddress, writer, cancellationToken, CameraResetTimeout);

                if (reader != null)
                {
                    error = reader.ReadInt32();
                }
            }
            return error;
        }
        public int SendRescanLighterDarkerSupportRequest(CancellationToken? cancellationToken = default)
        {
            return SendRescanLighterDarkerSupportRequest(this, cancellationToken);
        }

        /// <summary>
        /// Starts from the plain photograph script and swaps in the darker or lighter one only when
        /// the device supports those commands; any other picture type keeps the plain script.
        /// </summary>
        internal static Uri BuildTakeAPictureUri(CallabexUdpDevice visionDevice, PictureType pictureType)
        {
            // Determine the request for the picture...
            string cameraCommand = "cgi-bin/photograph.py";
            if (visionDevice.SupportsLighterAndDarkerCmds)
            {
                if (pictureType == PictureType.DarkerPicture)
                { cameraCommand = "cgi-bin/photograph-darker.py"; }
                else if (pictureType == PictureType.LighterPicture)
                { cameraCommand = "cgi-bin/photograph-lighter.py"; }
            }

            // Request the picture
            return visionDevice.BuildWebSiteUri(cameraCommand);
        }
        #endregion
        public int CapturePicture(string imagePath, PictureType pictureType, string calibrationFolder, CancellationToken? cancellationToken = default, ImageCombiner imageCombiner = null, ImageCorrector imageCorrector = null)
        {
            var calibrationFileName = VisionCalibrationManager.GetSingleDeviceCalibrationFileName(calibrationFolder);
            
            // Rotated 180 value
            bool rotated = QueryBoolFromDevice(CameraRotationParameter, false, cancellationToken);

            // Request the picture
            Uri takeAPictureUri = BuildTakeAPictureUri(this, pictureType);

            return CapturePicture(takeAPictureUri, imagePath, calibrationFileName, rotated, cancellationToken, imageCorrector);
        }

        /// <summary>
        /// Any old image is removed first, so a file left at imagePath afterwards can only come
        /// from this capture; the timeout and cancellation are then armed before the download
        /// starts.
        /// </summary>
        internal static int CapturePicture(Uri takeAPictureUri, string imagePath, string calibrationFileName, 
                                           bool rotate = false, CancellationToken? cancellationToken = default,
                                           ImageCorrector imageCorrector = null)
        {
            int result = CaptureExceptionErrorCode;
            bool logCaptureException = false;
            bool hasCancellationToken = cancellationToken.HasValue;

            FileUtilities.DeleteFileAndWait(imagePath, false);

            // One-shot 60-second timer; when it fires it unhooks itself and calls CancelAsync on
            // the client.
            var timer = new System.Timers.Timer(60000)
            {
                AutoReset = false
            };
            // BypassCache makes each request go to the camera instead of being answered from a
            // cached earlier picture.
            var request = new VisionSystemDevice.KeepAliveWebClient
            {
                CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache)
            };

            void OnTimerElapsed(object sender, ElapsedEventArgs e)
            {
                timer.Elapsed -= OnTimerElapsed;
                request.CancelAsync();
            }

            try
            {
                timer.Elapsed += OnTimerElapsed;

                if (hasCancellationToken)
                {
                    // Cancelling the token also calls CancelAsync on the client.
                    cancellationToken.Value.Register(request.CancelAsync);
                }

                // ClientLock serialises this download with other holders of that lock; the timer
                // is enabled inside it, so the 60 seconds cover only the download and not the wait
                // for the lock.
                lock (CallabexDiscoveryHelpers.ClientLock)
                {
                    timer.Enabled = true;
                    request.DownloadFile(takeAPictureUri, imagePath);
                    timer.Enabled = false;
                }

                // Checked after a completed download too, so a late cancel still returns
                // CancelledErrorCode and deletes the file. Otherwise imageCorrector rewrites the
                // image in place, with the same path as input and output, and its return becomes
                // the result, or 0 when no corrector is given.
                if (hasCancellationToken && cancellationToken.Value.IsCancellationRequested)
                {
                    result = CancelledErrorCode;
                }
                else
                {
                    // Transform the image.    Use the result image created previously
                    result = imageCorrector?.Invoke(calibrationFileName, imagePath, imagePath, rotate)
                        ?? NoErrorCode;
                }
            }
            catch (Exception ex)
            {
                // An exception after cancellation counts as a cancel; any other exception,
                // including one following the timer's CancelAsync, is logged and returns
                // CaptureExceptionErrorCode.
                if (hasCancellationToken && cancellationToken.Value.IsCancellationRequested)
                {
                    result = CancelledErrorCode;
                }
                else
                {
                    Logger.LogException(ex);
                    result = CaptureExceptionErrorCode;
                    logCaptureException = true;
                }
            }
            finally
            {
                // Stops and unhooks the timer on every exit path; any non-zero result, including a
                // corrector error, deletes the image.
                timer.Enabled = false;
                timer.Elapsed -= OnTimerElapsed;

                if (result != NoErrorCode)
                {
                    FileUtilities.DeleteFile(imagePath);
                }
            }

            // After a logged failure the method pauses 5 seconds before returning; with a token
            // the wait ends early on cancellation, and without one it is a plain sleep.
            if (logCaptureException)
            {
                if (!hasCancellationToken)
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(5));
                }
                else if (!cancellationToken.Value.IsCancellationRequested)
                {
                    cancellationToken.Value.WaitHandle.WaitOne(TimeSpan.FromSeconds(5));
                }
            }

            return result;
        }

        /// <summary>
        /// Turns off HTTP keep-alive on each request, so every picture download opens its own
        /// connection and closes it afterwards; non-HTTP requests pass through unchanged.
        /// </summary>
        protected class KeepAliveWebClient : WebClient
        {
            protected override WebRequest GetWebRequest(Uri address)
            {
                var request = base.GetWebRequest(address);
                if (request is HttpWebRequest webRequest)
                {
                    webRequest.KeepAlive = false;
                }
                return request;
            }
        }
    }
}
