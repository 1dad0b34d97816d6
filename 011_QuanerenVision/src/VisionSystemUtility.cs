/*
 * Wraps a vision board and a native engine library for taking pictures, resetting camera settings,
 * correcting images and collecting diagnostics. TryTakeCorrectedPicture runs the capture on a
 * background task behind a cancellable progress dialog. It then maps the outcome to a code and a
 * message box: 0 success, 100 cancelled, 101 failure, 102 unhealthy camera, and any other code is
 * reported as an undistortion failure. The other picture methods are thin wrappers that reduce
 * that code to a bool. GatherVisionSystemInformation writes device details and downloaded device
 * files into a zip archive and swallows any error. The only shared state is the lazily created
 * Default instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Quaneren.Common.UI.About.Diagnostics;
using Quaneren.Common.UI.Progress;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Vision.ImageProcessing;
using Quaneren.Vision.OpenCVUtilities;
using Color = System.Windows.Media.Color;

namespace Quaneren.Vision
{
    /// <summary>
    /// Wrapper for uploading/downloading picture code, and calibration routines
    /// </summary>
    public class VisionSystemUtility : IImageProcessor
    {
        /// <summary>
        /// Backing field for Default, created on first access.
        /// </summary>
        private static VisionSystemUtility _default;

        /// <summary>
        /// Top-level folder inside the diagnostic archive that holds the text entry and the
        /// per-device file folders.
        /// </summary>
        private const string VisionSystemDataFolderName = "PiInfo";


        #region 'Main' CadShotVision.Engine (CSharp/C) Calls

        /// <summary>
        /// Returns the engine's status code, which CorrectDistortedImage passes through unchanged.
        /// Strings go as ANSI because an explicit MarshalAs LPStr overrides CharSet.Unicode.
        /// </summary>
        [DllImport("CadShotVision.Engine.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int UndistortImage([MarshalAs(UnmanagedType.LPStr)] string calibrationFileName, [MarshalAs(UnmanagedType.LPStr)] string inputFileName, [MarshalAs(UnmanagedType.LPStr)] string outputFileName);

        
        /// <summary>
        /// tableLocations is marshalled as a pointer to the array's first element.
        /// </summary>
        [DllImport("CadShotVision.Engine.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int CalibrateCamera(int circlesPerRow, int circlesPerColumn, double calibrationMatWidth, double calibrationMatHeight, bool invertImage, [MarshalAs(UnmanagedType.LPStr)] string calibrationImageFileName, [MarshalAs(UnmanagedType.LPStr)] string calibrationDataFileName, double desiredPixelsPerInch, int deviceIndex, [MarshalAs(UnmanagedType.LPArray)] double[] tableLocations);

        /// <summary>
        /// patternCoords and holeCoords are flat double arrays of the kind FlattenPoint2dCollection
        /// builds.
        /// </summary>
        [DllImport("CadShotVision.Engine.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int FindPerimeter([MarshalAs(UnmanagedType.LPStr)] string jpgPath, [MarshalAs(UnmanagedType.LPStr)] string outputFolder, [MarshalAs(UnmanagedType.LPStr)] string outputFileName, double pixelsPerInch, int sensitivity, double notchWidth, double notchHeight, double minPointDist, double minFeatureLen, double backgroundPosX, double backgroundPosY, int patternCount, [MarshalAs(UnmanagedType.LPArray)] double[] patternCoords, int holeCount, [MarshalAs(UnmanagedType.LPArray)] double[] holeCoords);

        #endregion //'Main' CadShotVision.Engine (CSharp/C) Calls

        #region IImageProcessor Members

        /// <summary>
        /// The minimum contour size that IImageProcessor callers use when they have no value of
        /// their own.
        /// </summary>
        public int DefaultMinimumContourSize => 100;

        #endregion //IImageProcessor Members

        public static VisionSystemUtility Default => _default ?? (_default = new VisionSystemUtility());

        /// <summary>
        /// Creates an affine transform and writes it to file.
        /// </summary>
        /// <param name="calibrationFileName">Name of the calibration file that contains the coordinates.</param>
        /// <returns>True if the transform was written; otherwise, false.</returns>
        public static bool CreateAffineTransformFileFromCalibrationFile(string calibrationFileName)
        {
            // The resulting transform is written to SystemTransformPath, which the transform
            // providers check before any other source.
            Transform2d transform = CvUtilities.GetAffineTransformFromCalibrationFile(calibrationFileName);
            return transform.WriteToFile(VisionSystemConstants.SystemTransformPath);
        }

        /// <summary>
        /// Tries the take undistorted picture.
        /// </summary>
        /// <param name="ownerWindow">The owner window.</param>
        /// <param name="visionBoard">The vision board.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="calibrationFolder">The calibration folder used to undistort the picture; ignore to capture an uncorrected picture.</param>
        /// <param name="imageCorrector">The callback that perform the undistortion; ignore to use the default undistortion.  It is ignored if calibrationFolder is not specified.</param>
        /// <param name="pictureType">Normal/Light/Dark picture.</param>
        /// <param name="backFillColor">If specified, color the background of the board's projector with this color; pass null to leave the projector alone.</param>
        /// <returns>True if successful.</returns>
        public static bool TryTakeUndistortedPicture(Window ownerWindow, IVisionSystemDevice visionBoard, string fileName, string calibrationFolder, ImageCorrector imageCorrector, PictureType pictureType, Color? backFillColor = null)
        {
            // Only code 0 counts as success; every failure code has already been shown to the user
            // by the time this returns.
            return TryTakeCorrectedPicture(ownerWindow, visionBoard, fileName, calibrationFolder, imageCorrector, pictureType, backFillColor) == 0;
        }

        /// <summary>
        /// Tries the take corrected picture.
        /// </summary>
        /// <param name="ownerWindow">The owner window.</param>
        /// <param name="visionBoard">The vision board.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="calibrationFolder">The calibration folder used to undistort the picture; ignore to capture an uncorrected picture.</param>
        /// <param name="imageCorrector">The callback that perform the undistortion; ignore to use the default undistortion.  It is ignored if calibrationFolder is not specified.</param>
        /// <param name="pictureType">Normal/Light/Dark picture.</param>
        /// <param name="backFillColor">If specified, color the background of the board's projector with this color; pass null to leave the projector alone.</param>
        /// <returns>0 if successful; otherwise, an error code.</returns>
        public static int TryTakeCorrectedPicture(Window ownerWindow, IVisionSystemDevice visionBoard, string fileName, string calibrationFolder, ImageCorrector imageCorrector, PictureType pictureType, Color? backFillColor = null)
        {
            // Starts as the generic failure code, so any early return or exception that leaves it
            // unchanged is reported as a failed picture.
            var result = 101;
            var visionPicFailMsg = Presentation.Core.Properties.Resources.VisionBoardPictureFailedError;
            if (visionBoard == null)
            {
                UniformMessageBox.ShowError(ownerWindow, visionPicFailMsg, MessageBoxButton.OK);
                return result;
            }

            // A null calibrationFolder means an uncorrected picture; a non-null folder must
            // contain calibration files, or the capture is refused with 101.
            if (calibrationFolder != null && !VisionCalibrationManager.HasCalibrationFiles(calibrationFolder))
            {
                UniformMessageBox.ShowError(ownerWindow, Presentation.Core.Properties.Resources.MissingCalibrationFileError, MessageBoxButton.OK);
                return result;
            }

            // Lighter or darker pictures fall back to a normal picture, with a warning, on boards
            // that lack those commands.
            if (pictureType != PictureType.NormalPicture && !visionBoard.SupportsLighterAndDarkerCmds)
            {
                UniformMessageBox.ShowWarning(ownerWindow, Common.UI.Properties.Resources.LighterDarkerNotSupported, MessageBoxButton.OK);
                pictureType = PictureType.NormalPicture;
            }        

            try
            {
                // Timeout in seconds: 10 by default, 14 when the projector is recoloured, plus 5
                // for a lighter or darker shot, so a darker shot with a back-fill colour allows 19
                // seconds.
                var timeout = backFillColor.HasValue ? 14 : 10;
                var activityText = Common.UI.Properties.Resources.TakingAPicture;
                if (pictureType == PictureType.DarkerPicture)
                {
                    timeout += 5;
                    activityText = Common.UI.Properties.Resources.TakingADarkerPicture;
                }
                else if (pictureType == PictureType.LighterPicture)
                {
                    timeout += 5;
                    activityText = Common.UI.Properties.Resources.TakingALighterPicture;
                }
                var progress = ProgressDialog.Create(ownerWindow, activityText, TimeSpan.FromSeconds(timeout), false);
                var progressDialog = progress.ProgressDialog;
                // The dialog owns this source; the background task and the code after ShowDialog
                // both observe its token.
                progressDialog.CancellationToken = new CancellationTokenSource();
                var cancelToken = progressDialog.CancellationToken.Token;
                var pictureTask = Task.Factory.StartNew(() =>
                {
                    if (backFillColor.HasValue)
                    {
                        // If no projector matches the board's IP address, the recolouring step is
                        // skipped and the capture still goes ahead.
                        var projector = ProjectorManager.GetProjectorFromIpAddress(visionBoard.IpAddressStr);
                        if (projector != null)
                        {
                            // A non-zero cached status forces the fresh health query below after
                            // the projector has been activated.
                            visionBoard.CachedHealthStatus = uint.MaxValue;
                            ProjectorManager.ActivateProjector(projector, cancelToken);
                            if (!cancelToken.IsCancellationRequested)
                                projector.SetProjectorImageToColor(backFillColor.Value, cancelToken);
                            if (!cancelToken.IsCancellationRequested)
                                cancelToken.WaitHandle.WaitOne(TimeSpan.FromSeconds(1));
                            if (cancelToken.IsCancellationRequested)
                            {
                                // The task leaves result unchanged here; the cancellation check
                                // after the dialog then sets it to 100.
                                progressDialog.InvokeCleanup();
                                return;
                            }
                        }
                    }

                    // A cached status of zero skips the health query; any other value triggers a
                    // live query, and a non-zero answer or a cancellation ends with 102.
                    var queryResult = visionBoard.CachedHealthStatus;
                    if (queryResult != 0)
                    {
                        queryResult = visionBoard.QueryDeviceHealthStatus(cancelToken);
                        if (cancelToken.IsCancellationRequested || queryResult != 0)
                        {
                            progressDialog.InvokeCleanup();
                            result = 102;   // Vision Camera is unhealthy
                            return;
                        }
                    }
                    // The board's return code becomes the result directly, so codes other than 0,
                    // 100, 101 and 102 fall into the default branch of the switch.
                    result = visionBoard.CapturePicture(fileName, pictureType, calibrationFolder, cancelToken, ImageProcessing.CombineImages.Combine, imageCorrector);
                    // The follow-up health query is started without the token and is not awaited.
                    if (!cancelToken.IsCancellationRequested && visionBoard.NeedsPostPictureHealthQuery)
                        Task.Factory.StartNew(() => visionBoard.QueryDeviceHealthStatus());
                }, cancelToken);
                // Shows the progress dialog while pictureTask runs.
                progress.ShowDialog(pictureTask);

                // Cancellation overrides any code the task produced, and the partial picture file
                // is removed.
                if (cancelToken.IsCancellationRequested)
                {
                    result = 100;
                    FileUtilities.DeleteFile(fileName);
                }
            }
            catch
            {
                // On an exception the file is removed, but result keeps whatever value it held at
                // that point.
                FileUtilities.DeleteFile(fileName);
            }

            // The projector is deactivated whenever a back-fill colour was requested, even if no
            // matching projector was found earlier.
            if (backFillColor.HasValue)
                ProjectorManager.DeactivateProjector(visionBoard.IpAddressStr);

            // Correct for the case where the file was not created by the call to CapturePicture
            if (result == 0 && !File.Exists(fileName))
                result = 101;

            // Each code shows a single message; 0 shows none.
            switch (result)
            {
                case 101://'BAD_PAYLOAD':
                    UniformMessageBox.ShowError(ownerWindow, visionPicFailMsg, MessageBoxButton.OK);
                    break;
                case 100://'CANCELLED':
                    UniformMessageBox.ShowInformation(ownerWindow, Quaneren.Presentation.Core.Properties.Resources.TakingOfPictureCancelled);
                    break;
                case 102://Health
                    UniformMessageBox.ShowError(ownerWindow, Quaneren.Presentation.Core.Properties.Resources.VisionCameraIsUnhealthyError, MessageBoxButton.OK);
                    break;
                case 0:
                    break;
                default://Some other failure
                    // The unknown code is inserted into the undistortion failure text.
                    UniformMessageBox.ShowError(ownerWindow, string.Format(Presentation.Core.Properties.Resources.UndistortionFailedError, result), MessageBoxButton.OK);
                    break;
            }

            return result;
        }

        public static bool TryTakePicture(Window ownerWindow, IVisionSystemDevice visionBoard, string fileName, PictureType pictureType, Color? backFillColor = null)
        {
            // Passing no calibration folder and no corrector yields an uncorrected picture.
            return TryTakeCorrectedPicture(ownerWindow, visionBoard, fileName, null, null, pictureType, backFillColor) == 0;
        }

        public static void ResetCameraSettings(IVisionSystemDevice visionBoard, bool savedSettings, Window ownerWindow = null)
        {
            // The chosen text, for saved or default settings, is inserted into every message that
            // follows.
            var resetOpText = savedSettings ? Common.UI.Properties.Resources.ResetSettingsSavedSettings : Common.UI.Properties.Resources.ResetSettingsDefaultSettings;
            if (ownerWindow == null)
                ownerWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            // Boards without lighter and darker support are treated as unable to reset, and no
            // confirmation is asked.
            if (visionBoard == null || !visionBoard.SupportsLighterAndDarkerCmds)
            {
                UniformMessageBox.ShowInformation(ownerWindow, string.Format(Common.UI.Properties.Resources.ResetSettingsNotSupported, resetOpText));
                return;
            }
            // Answering No aborts before any request is sent.
            if (UniformMessageBox.ShowConfirmation(ownerWindow, string.Format(Common.UI.Properties.Resources.ResetSettingsAreYouSure, resetOpText), MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;
            // The reset request gets a fixed 30-second progress timeout.
            var progress = ProgressDialog.Create(ownerWindow, string.Format(Common.UI.Properties.Resources.ResetSettingsResetting, resetOpText), TimeSpan.FromSeconds(30), false);
            var progressDialog = progress.ProgressDialog;
            progressDialog.CancellationToken = new CancellationTokenSource();
            var cancelToken = progressDialog.CancellationToken.Token;
            var pictureTask = Task.Factory.StartNew(() =>
                visionBoard.SendResetCameraSettingsRequest(savedSettings, cancelToken)
                , cancelToken);
            progress.ShowDialog(pictureTask);

            // The cancellation check comes first, so pictureTask.Result is read only when the task
            // was not cancelled.
            if (cancelToken.IsCancellationRequested)
            {
                UniformMessageBox.ShowInformation(ownerWindow, string.Format(Common.UI.Properties.Resources.ResetSettingsCancelled, resetOpText));
                return;
            }
            // Result is the bool returned by SendResetCameraSettingsRequest.
            if (pictureTask.Result)
            {
                UniformMessageBox.ShowInformation(ownerWindow, string.Format(Common.UI.Properties.Resources.ResetSettingsSuccessful, resetOpText));
                return;
            }
            UniformMessageBox.ShowError(ownerWindow, string.Format(Common.UI.Properties.Resources.ResetSettingsError, resetOpText), MessageBoxButton.OK);
        }

        /// <summary>
        /// Interleaves coordinates as x0, y0, x1, y1 and so on; two points give a four-element
        /// array, and an empty collection gives an empty array.
        /// </summary>
        public static double[] FlattenPoint2dCollection(ICollection<Point2d> collection)
        {
            int index = 0;
            double[] coords = new double[collection.Count * 2]; // x and y 
            foreach (var point in collection)
            {
                coords[index++] = point.X;
                coords[index++] = point.Y;
            }
            return coords;
        }

        /// <summary>
        /// Appends a backslash only when one is missing, so "images" becomes "images\" and
        /// "images\" is unchanged; an empty string makes Last throw.
        /// </summary>
        public static string FormatFolderPath(string path)
            => (path.Last() == '\\') ? path : path + '\\';

        /// <summary>
        /// Corrects or "undistorts" an image via a distortion file in a calibration folder.
        /// </summary>
        /// <param name="calibrationFileName">File name of the calibration file.</param>
        /// <param name="inputFileName">Input image that is to be corrected; must be a supported image type AND have a ".jpg extension.</param>
        /// <param name="outputFileName">File name where the corrected image will be stored; must be a ".jpg" file.</param>
        /// <param name="rotate">Should image be horizontally flipped.</param>
        /// <returns>0 if the image was corrected; otherwise, a non-zero value indicating the error.</returns>
        public int CorrectDistortedImage(string calibrationFileName, string inputFileName, string outputFileName, bool rotate)
        {
            // The rotation is applied to inputFileName in place, before undistortion reads
            // it.
            if (rotate && !RotateImage(inputFileName))
                return 101;
            // Undistortion reads inputFileName, which has already been rotated in place when
            // rotate is true.
            return UndistortImage(calibrationFileName, inputFileName, outputFileName);
        }

        /// <summary>
        /// Rotates the image via MSFT
        /// </summary>
        /// <param name="fileName">The name of the image to rotate.</param>
        /// <returns>True if the image was successfully rotated.</returns>
        public static bool RotateImage(string fileName)
        {
            // We need to flip the image since we are about to pass it to the scanning process in order to correct it
            // and the scanning process needs the correct (i.e. non-rotated) orientation.

            try
            {
                // The temporary file is placed next to the source, so a name with no directory
                // part cannot be rotated and returns false.
                var folderPath = Path.GetDirectoryName(fileName);
                if (string.IsNullOrEmpty(folderPath))
                    return false;
                // A fixed temporary name is used, so rotating two files in the same folder at once
                // would share it.
                var tempFilename = Path.Combine(folderPath, "temporary-rotated-image.jpg");
                using (var result = FileUtilities.CallabexOpenStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 3, 100))
                {
                    using (var image = Image.FromStream(result.Stream))
                    {
                        // Rotate270FlipNone turns the image 270 degrees clockwise.
                        image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        // First throws if no JPEG encoder is installed, and the catch below turns
                        // that into false.
                        var jgpEncoder = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                        var parameters = new EncoderParameters { Param = new[] { new EncoderParameter(Encoder.Quality, 100L) } };
                        // The output is saved to the temporary file because the source stream is
                        // still open; it replaces the original only after the stream is disposed.
                        image.Save(tempFilename, jgpEncoder, parameters);
                    }
                }
                FileUtilities.MoveFile(tempFilename, fileName, true);
                return true;
            }
            catch
            {
                // Any failure in opening, rotating, saving or moving reports false.
                return false;
            }
        }

        /// <summary>
        /// Finds the perimeter.
        /// </summary>
        /// <param name="jpgPath">The JPG image path.</param>
        /// <param name="pixelsPerInch">The pixels per inch.</param>
        /// <param name="foreground">The foreground to sample the image.</param>
        /// <param name="background">The background to sample the image.</param>
        /// <returns>A perimeter if found; otherwise, an empty collection if found.</returns>
        public IReadOnlyList<Point2d> FindHidePerimeter(string jpgPath, double pixelsPerInch, Point2d foreground, Point2d background)
            => PerimeterFinder.FindHidePerimeter(jpgPath, pixelsPerInch, foreground.X, foreground.Y, background.X, background.Y);

        /// <summary>
        /// Delegates to PerimeterFinder with its third argument fixed to false.
        /// </summary>
        public IEnumerable<Point2d[]> FindContours(string imagePath, int minimumContourSize)
            => PerimeterFinder.FindContours(imagePath, minimumContourSize, false);

        /// <summary>
        /// Collects diagnostic data for the discovered device or devices into the archive; any
        /// exception is swallowed, so whatever was written before it stays in the archive.
        /// </summary>
        public static void GatherVisionSystemInformation(ZipArchive zip, string callabexDeviceDataDir,
            CancellationTokenSource cts = null)
        {
            try
            {
                // The text entry is created under VisionSystemDataFolderName, and the per-device
                // file folders go alongside it.
                using (var writer = new StreamWriter(zip.CreateEntry(Path.Combine(VisionSystemDataFolderName, "pi-version-info.txt")).Open()))
                {
                    writer.WriteLine("---{0} : Pi Version Information---", DateTime.Now);
                    writer.WriteLine();
                    writer.WriteLine("Host IPs: {0}", string.Join(", ", NetworkUtilities.GetLocalIPv4Address().Select(a => a.ToString())));
                    writer.WriteLine();

                    ICallabexUdpDevice discoveredDevice;
                    // With no discovered device, the entry records the missing device file and
                    // nothing else is gathered.
                    if (!CallabexDiscoveryManager.HasDiscoveredDevice(callabexDeviceDataDir, out discoveredDevice))
                    {
                        writer.WriteLine("No Vision Pi Discovered ({0}\\{1} Not found)", callabexDeviceDataDir,
                            "CallabexDevice.xml");
                        writer.WriteLine();
                        return;
                    }

                    if (cts != null && cts.IsCancellationRequested)
                        return;

                    // Get the device type specific information
                    switch (discoveredDevice)
                    {
                        // A single device is gathered directly; a container has each of its
                        // devices gathered in turn into the same writer and archive.
                        case CallabexUdpDevice device:
                            GatherDeviceData(device, zip, writer, cts);
                            break;
                        case ICallabexUdpDeviceContainer container:
                        {
                            foreach (CallabexUdpDevice device in container.GetDevices())
                            {
                                GatherDeviceData(device, zip, writer, cts);
                            }
                            break;
                        }
                        default:
                            // Any other device type adds no device data beyond the header written
                            // so far.
                            Debugger.Break();
                            break;
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        private static void GatherDeviceData(CallabexUdpDevice discoveredDevice, ZipArchive zip, StreamWriter writer,
            CancellationTokenSource cts = null)
        {
            // Only the first discovery-info entry is written; an empty result throws and ends up
            // in the caller's catch.
            var deviceInfo = discoveredDevice.CreateDiscoveryInfo()[0];
            writer.WriteLine("Device Type: {0}", discoveredDevice.DeviceCategoryName);
            writer.WriteLine("Device Name: {0}", deviceInfo.ComputerName);
            writer.WriteLine("Supported Bits: {0}", deviceInfo.SupportedBitsStr);
            writer.WriteLine("IP Address: {0}", deviceInfo.IpAddressStr);
            writer.WriteLine("Subnet Mask: {0}", deviceInfo.SubnetMaskStr);
            writer.WriteLine("Gateway IP: {0}", deviceInfo.GatewayStr);
            writer.WriteLine("MAC Address: {0}", deviceInfo.MacAddressStr);
            writer.WriteLine("Is Lead: {0}", deviceInfo.IsLeadDevice);
            writer.WriteLine();

            // The device is looked up again to get a live connection; failure or cancellation
            // writes an error note and stops this device.
            discoveredDevice = CallabexDiscoveryHelpers.FindCallabexDevice<CallabexUdpDevice>(discoveredDevice, cts?.Token);
            if (discoveredDevice == null || (cts != null && cts.IsCancellationRequested))
            {
                writer.WriteLine();
                writer.WriteLine("ERROR: Cannot connect to device.");
                writer.WriteLine();
                return;
            }

            var device1 = discoveredDevice;
            // An empty version string is recorded as N/A.
            var version = device1.QueryVersionString(cts?.Token);
            if (string.IsNullOrEmpty(version))
                version = "N/A";
            writer.WriteLine("Device Version: {0}", version);
            version = "N/A";
            // The variable version is reused for this line; a null answer stays N/A.
            var isDevelopmentDevice = device1.IsDevelopmentDevice(cts?.Token);
            if (isDevelopmentDevice != null)
                version = isDevelopmentDevice.Value ? bool.TrueString : bool.FalseString;
            writer.WriteLine("Is Development Device: {0}", version);

            if (cts != null && cts.IsCancellationRequested)
                return;

            string[] fileNames = null;
            // The device's own file list is requested only when it reports support for that
            // command.
            if (device1.IsCommandSupported(11403284u, cts?.Token))
            {
                // A null list writes an error line and then falls back to the default list below.
                fileNames = device1.QueryDeviceFileList();
                if (fileNames == null)
                    writer.WriteLine("**ERROR Querying Device File Names");
            }
            else
            {
                writer.WriteLine("QUERY_FILE_LIST is not supported, using default list");
            }
            writer.WriteLine();

            if (cts != null && cts.IsCancellationRequested)
                return;

            //Download the device files
            if (fileNames == null)
            {
                // Default files downloaded when no device list is available.
                fileNames = new[]
                                    {
                                        "calibration.yaml",
                                        "/etc/quaneren/amxdiscovery.conf"
                                    };
            }
            // GetTempFileName creates a uniquely named file; deleting it and creating a directory
            // with the same path gives a fresh, unique folder.
            var tempFolder = Path.GetTempFileName();
            FileUtilities.DeleteFileAndWait(tempFolder);
            Directory.CreateDirectory(tempFolder);
            // Files are downloaded into the temporary folder before being added to the archive.
            device1.ReadFilesFromDevice(fileNames, tempFolder, false, false, cts?.Token);

            // Files go under VisionSystemDataFolderName plus the device serial number, and only
            // when the operation was not cancelled.
            if (cts == null || !cts.IsCancellationRequested)
                Common.UI.About.Diagnostics.Diagnostics.AddDirectoryToArchive(zip, tempFolder, Path.Combine(VisionSystemDataFolderName, device1.SerialNumber), null, SearchOption.TopDirectoryOnly, null, cts);

            // The temporary folder and its contents are removed whether or not they were archived.
            Directory.Delete(tempFolder, true);
        }
    }
}
