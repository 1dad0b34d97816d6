using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Threading;
using Quaneren.Core.Geometry;
using Quaneren.Core.Logging;
using Quaneren.Core.Machines;
using Quaneren.Core.Properties;

namespace Quaneren.Core.CallabexDiscovery
{
    /// <summary>
    /// Projector reached over CALLABEX UDP (power, display, image selection and display rectangles),
    /// with images uploaded to its web server.
    /// </summary>
    public class ProjectorController : CallabexUdpDevice, IProjectorController
    {
        /// <summary>
        /// Power and display states as the device reports and takes them.
        /// </summary>
        public enum ProjectorStateType : uint
        {
            ProjectorOff = 0,
            ProjectorOn = 1,
            ProjectorError = CallabexDiscoveryConstants.CALLABEX_PROJECTOR_ERROR
        }

        public const string DisplayRectangleStorageKey = "display-rectangle";
        private const string UploadImagePath = "cgi-bin/upload-image.py";
        private const int ProjectorCommandTimeout = 3 * 1000;

        public static string DeviceTypeString = Resources.ProjectorControllerName;

        public ProjectorController(CallabexDiscoveryInfo discoveryInfo, bool deviceHasBeenFound)
            : base(discoveryInfo, deviceHasBeenFound)
        {
            ProjectorImageInfo = new ProjectorImageInfo(Point2d.InvalidPoint, Point2d.InvalidPoint, Point2d.InvalidPoint, Point2d.InvalidPoint);
        }

        #region Properties
        public override string DeviceCategoryName => DeviceTypeString;

        public override uint Signature => CallabexDiscoveryConstants.CALLABEX_PROJECTOR_PI;

        public override CallabexDiscoveryConstants.DiscoveryDeviceType SearchType =>
            CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector;

        public override uint ValidHealthStatusBits =>
            base.ValidHealthStatusBits | CallabexDiscoveryConstants.PROJECTOR_HEALTH_STATUS_BITS;

        public ProjectorImageInfo ProjectorImageInfo { get; private set; }

        public bool IsImageInfoConfigured => ProjectorImageInfo.IsImageInfoConfigured;

        public Uri UploadImageUri => BuildWebSiteUri(UploadImagePath);
        #endregion

        /// <summary>
        /// Finds the projector at <paramref name="ipAddress"/>. With an application data folder the
        /// discovered device is cached and saved there (see <see cref="CallabexDiscoveryManager"/>).
        /// </summary>
        public static IProjectorController DiscoverProjector(string appDataDir, string ipAddress, string configFileName = null,
            CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrEmpty(appDataDir))
            {
                return CallabexDiscoveryManager.DiscoverSpecificDevice<IProjectorController>(ipAddress,
                    CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector, cancellationToken);
            }

            return CallabexDiscoveryManager.DiscoverSpecificDevice<IProjectorController>(ipAddress,
                CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector, appDataDir, cancellationToken, configFileName);
        }

        /// <summary>
        /// Sends a projector command with an optional body; returns the device's status word, or
        /// null when the command is not supported or not answered.
        /// </summary>
        private int? SendProjectorCommand(uint commandId, Action<CallabexDiscoveryWriter> writeBody, CancellationToken? cancellationToken)
        {
            if (!IsCommandSupported(commandId, cancellationToken))
            {
                return null;
            }

            var msg = new CallabexDiscoveryWriter(commandId, MacAddress);
            writeBody?.Invoke(msg);
            CallabexDiscoveryReader response = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, ProjectorCommandTimeout);
            return response?.ReadInt32();
        }

        #region Power and display
        public ProjectorStateType QueryPowerState(CancellationToken? cancellationToken = null)
        {
            int? state = SendProjectorCommand(CallabexDiscoveryConstants.CALLABEX_QUERY_POWER_STATE_REQUEST, null, cancellationToken);
            return state.HasValue ? (ProjectorStateType)(uint)state.Value : ProjectorStateType.ProjectorError;
        }

        /// <summary>
        /// Turns the projector on or off. Where the device keeps a list of who turned it on, this
        /// computer is named as the owner.
        /// </summary>
        public bool SetPowerState(ProjectorStateType projectorState, CancellationToken? cancellationToken = null)
        {
            if (IsCommandSupported(CallabexDiscoveryConstants.CALLABEX_SET_POWER_WOWNER_REQUEST, cancellationToken))
            {
                return SendProjectorCommand(CallabexDiscoveryConstants.CALLABEX_SET_POWER_WOWNER_REQUEST, w =>
                {
                    w.Write((uint)projectorState);
                    w.WriteByteString(Environment.MachineName);
                }, cancellationToken) == 0;
            }

            return SendProjectorCommand(CallabexDiscoveryConstants.CALLABEX_SET_POWER_STATE_REQUEST,
                w => w.Write((uint)projectorState), cancellationToken) == 0;
        }

        public bool SetDisplayState(ProjectorStateType projectorState, CancellationToken? cancellationToken = null)
        {
            return SendProjectorCommand(CallabexDiscoveryConstants.CALLABEX_SET_DISP_STATE_REQUEST,
                w => w.Write((uint)projectorState), cancellationToken) == 0;
        }

        /// <summary>
        /// The names of those that turned the projector on, or null when the device cannot say.
        /// </summary>
        public string[] QueryProjectorPowerOwners(CancellationToken? cancellationToken = null)
        {
            if (!IsCommandSupported(CallabexDiscoveryConstants.CALLABEX_QUERY_POWER_OWNERS_REQUEST, cancellationToken))
            {
                return null;
            }

            var msg = new CallabexDiscoveryWriter(CallabexDiscoveryConstants.CALLABEX_QUERY_POWER_OWNERS_REQUEST, MacAddress);
            CallabexDiscoveryReader response = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, ProjectorCommandTimeout);
            if (response == null)
            {
                return null;
            }

            var owners = new List<string>();
            for (uint count = response.ReadUInt32(); count > 0; count--)
            {
                owners.Add(response.ReadByteString());
            }
            return owners.ToArray();
        }
        #endregion

        #region Image
        private bool SetProjectorImage(uint imageSelector, CancellationToken? cancellationToken)
        {
            return SendProjectorCommand(CallabexDiscoveryConstants.CALLABEX_SET_PROJ_IMAGE_REQUEST,
                w => w.Write(imageSelector), cancellationToken) == 0;
        }

        public bool SetProjectorImageToSplash(CancellationToken? cancellationToken = null)
        {
            return SetProjectorImage(CallabexDiscoveryConstants.CALLABEX_USE_SPLASH_IMAGE, cancellationToken);
        }

        public bool SetProjectorImageToBlack(CancellationToken? cancellationToken = null)
        {
            return SetProjectorImage(CallabexDiscoveryConstants.CALLABEX_USE_BLACK_IMAGE, cancellationToken);
        }

        /// <summary>
        /// Fills the whole display with <paramref name="color"/>.
        /// </summary>
        public bool SetProjectorImageToColor(System.Windows.Media.Color color, CancellationToken? cancellationToken = null)
        {
            Size resolution = QueryResolution(cancellationToken);
            return !resolution.IsEmpty &&
                   SendDisplayRectangleRequest(new Rectangle(Point.Empty, resolution), color, cancellationToken);
        }

        /// <summary>
        /// Fills <paramref name="rectangle"/> of the display (in pixels) with <paramref name="color"/>.
        /// </summary>
        public bool SendDisplayRectangleRequest(Rectangle rectangle, System.Windows.Media.Color color, CancellationToken? cancellationToken = null)
        {
            return SendProjectorCommand(CallabexDiscoveryConstants.CALLABEX_DISPLAY_RECT_REQUEST, w =>
            {
                w.Write(rectangle.X);
                w.Write(rectangle.Y);
                w.Write(rectangle.Width);
                w.Write(rectangle.Height);
                w.Write((uint)color.A << 24 | (uint)color.R << 16 | (uint)color.G << 8 | color.B);
            }, cancellationToken) == 0;
        }

        /// <summary>
        /// The display resolution in pixels, or an empty size when the device does not answer.
        /// </summary>
        public Size QueryResolution(CancellationToken? cancellationToken = null)
        {
            if (!IsCommandSupported(CallabexDiscoveryConstants.CALLABEX_QUERY_RESOLUTION_REQUEST, cancellationToken))
            {
                return Size.Empty;
            }

            var msg = new CallabexDiscoveryWriter(CallabexDiscoveryConstants.CALLABEX_QUERY_RESOLUTION_REQUEST, MacAddress);
            CallabexDiscoveryReader response = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, ProjectorCommandTimeout);
            return response == null ? Size.Empty : new Size(response.ReadInt32(), response.ReadInt32());
        }

        /// <summary>
        /// The part of the display the table image is drawn in, as stored on the device; the whole
        /// display when none is stored.
        /// </summary>
        public Rectangle QueryDisplayRectangle(CancellationToken? cancellationToken = null)
        {
            Size resolution = QueryResolution(cancellationToken);
            return QueryRectangleFromDevice(DisplayRectangleStorageKey, new Rectangle(Point.Empty, resolution), cancellationToken);
        }

        /// <summary>
        /// Reads the calibrated table corners, the display rectangle and the resolution from the
        /// device. Returns false when the device cannot be asked; whether the result is usable is
        /// <see cref="IsImageInfoConfigured"/>.
        /// </summary>
        public bool CreateProjectorImageInfo(float tableLength, float tableWidth, float maxToolOffsetX, CancellationToken? cancellationToken = null)
        {
            Size resolution = QueryResolution(cancellationToken);
            if (resolution.IsEmpty || (cancellationToken?.IsCancellationRequested ?? false))
            {
                return false;
            }

            Point2d topLeft = QueryPointFromDevice(CallabexDeviceCalibrationStorageKeys.CalibrationTableTopLeftName, Point2d.InvalidPoint, cancellationToken);
            Point2d topRight = QueryPointFromDevice(CallabexDeviceCalibrationStorageKeys.CalibrationTableTopRightName, Point2d.InvalidPoint, cancellationToken);
            Point2d bottomLeft = QueryPointFromDevice(CallabexDeviceCalibrationStorageKeys.CalibrationTableBottomLeftName, Point2d.InvalidPoint, cancellationToken);
            Point2d bottomRight = QueryPointFromDevice(CallabexDeviceCalibrationStorageKeys.CalibrationTableBottomRightName, Point2d.InvalidPoint, cancellationToken);
            Rectangle displayRectangle = QueryRectangleFromDevice(DisplayRectangleStorageKey, new Rectangle(Point.Empty, resolution), cancellationToken);
            if (cancellationToken?.IsCancellationRequested ?? false)
            {
                return false;
            }

            ProjectorImageInfo = new ProjectorImageInfo(topLeft, topRight, bottomLeft, bottomRight)
            {
                ImageDisplayRectangle = displayRectangle,
                TransformedDisplayRectangle = displayRectangle,
                XResolution = resolution.Width,
                YResolution = resolution.Height,
                MaxToolOffsetX = maxToolOffsetX
            };
            return true;
        }

        /// <summary>
        /// A single projector shows the whole image; the pixel range only matters to several projectors.
        /// </summary>
        public bool UploadImage(string imagePath, int minRemainingXPx, int maxCompletedXPx, CancellationToken? cancellationToken = null)
        {
            return UploadSingleImage(imagePath, cancellationToken);
        }

        /// <summary>
        /// Posts the image file to the projector's web server and shows it.
        /// </summary>
        public bool UploadSingleImage(string imagePath, CancellationToken? cancellationToken = null)
        {
            if (cancellationToken?.IsCancellationRequested ?? false)
            {
                return false;
            }

            try
            {
                using (var client = new WebClient())
                {
                    using (cancellationToken?.Register(client.CancelAsync))
                    {
                        client.UploadFile(UploadImageUri, "POST", imagePath);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }

            return SetProjectorImage(CallabexDiscoveryConstants.CALLABEX_USE_CURRENT_IMAGE, cancellationToken);
        }

        public void ResetPlottingPosition()
        {
        }
        #endregion
    }
}
