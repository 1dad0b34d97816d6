using Quaneren.Core.Properties;
using System;

namespace Quaneren.Core.CallabexDiscovery
{
    /// <summary>
    /// 	Constants used by CALLABEX Discovery Service communications between other
    /// 	devices, like Vision system and Projectors.
    /// </summary>
    public static class CallabexDiscoveryConstants
    {
        #region Constants
        #region Shared const Strings
        // Keys used by StringStore for Vision and Projector devices
        public const string ConnectedProjectorsIpAddressesName = "OtherDevices";

        /// <summary>
        /// The key names are stored strings and must match what the devices already hold.
        /// </summary>
        public const string ConnectedVisionSystemsIpAddressesName = "GroupedVisionDevices";

        // Device attriutes returned by the CALLABEX Discovery service.
        // Specifies the name of the device SERIAL NUMBER attribute.
        public const string SerialNumberName = "SerialNumber";

        // Specifies the name of the device VERSION attribute.
        public const string VersionName = "Version";

        // Path to the CALLABEX Discovery conf file for development work
        public const string CallabexDiscoveryConfDevPath = "/etc/quaneren/amxdiscovery.conf";

        /// <summary>
        /// Directory paths end with '/', so file names are appended directly.
        /// </summary>
        public const string LogPath = "/var/log/";

        public const string DataPath = "/data/www/";

        public const string UserDataFileName = "user.data";

        public const string FileStoragePathKey = "FileStoragePath";

        // Picture result
        public const int PictureSuccess = 0;
        /// <summary>
        /// Failure codes start at 100, which keeps them apart from success (0).
        /// </summary>
        public const int PictureCancelled = 100;
        public const int PictureFailure = 101;
        public const int CameraIsUnhealthy = 102;
        #endregion

        #region Shared const Integers
        // The UDP port to be used by Callabex Discovery service
        public const int CALLABEX_DISCOVERY_PORT = 9460;

        // The port for Callabex controller text communication
        public const int CALLABEX_CONTROLLER_TEXT_PORT = 9023;

        // The MAC address is 6 octets long
        public const int MAC_ADDRESS_SIZE = 6;

        /// <summary>
        /// 65507 is 65535 less 8 bytes of UDP header and 20 bytes of IPv4 header, the largest UDP
        /// payload over IPv4.
        /// </summary>
        internal const int MAX_WIN_UDP_PACKET_SIZE = 65507;

        // The maximum length for all UDP packets
        internal const int MAX_UDP_PACKET_SIZE = 1472;

        // The minimum size of a Discovery Service response message
        internal const int MIN_DISCOVERY_RESP_SIZE = 39;

        // The maximum size of a Discovery Service response message
        internal const int MAX_DISCOVERY_RESP_SIZE = 1472;

        // Min is 18 bytes for the Discovery Service which has a 6 byte MAC address
        internal const int MIN_REQUEST_LENGTH = 18;

        // Max is 1472 bytes
        internal const int MAX_REQUEST_LENGTH = 1472;

        // Min is 12 bytes for the Discovery Service header with no appended message
        internal const int MIN_RESPONSE_LENGTH = 12;

        // Max is is 1472 bytes for getting a file
        internal const int MAX_RESPONSE_LENGTH = 1472;

        // Max message length without the header and the signature, commandId, and status bytes
        internal const int MAX_RESPONSE_MESSAGE = 1454;

        // Max message length without the header and the signature, commandId, and status bytes
        internal const int MAX_FILE_MESSAGE = 65535 - 28;
        #endregion

        #region Command Ids
        #region Universal Command Ids
        // Setting command Id to 0 forces all devices to respond
        internal const uint CALLABEX_INVALID_COMMAND_ID = 0U;

        // This is the base Command id for all Discovery Service requests.
        // All requests will ORed with this value to have a valid command ID
        internal const uint CALLABEX_COMMAND_ID = 0xae0000;

        /// <summary>
        /// Keeps the 0xae0000 base and drops the low word and bit 31. Masking a reply therefore
        /// strips CALLABEX_COMMAND_RESPONSE_BIT before the base is compared.
        /// </summary>
        internal const uint CALLABEX_COMMAND_ID_MASK = 0x7fff0000;

        // This bit indicates whether the device do not discover itself because
        // it is busy, and the response is cached.
        internal const uint CALLABEX_COMMAND_RESPONSE_BIT = 0x80000000;

        /// <summary>
        /// Keeps the base plus the device-family nibble in bits 8 to 11. For example, 0xae0107
        /// &amp; mask = 0xae0100, the projector family. The low byte and bit 31 are dropped.
        /// </summary>
        internal const uint CALLABEX_COMMAND_ID_DEVICE_MASK = 0x7fff0f00;

        // This command Id is ored with the base command Id for all commands for
        // projectors
        internal const uint CALLABEX_PROJECTOR_COMMAND_ID = 0xae0100;

        // This command Id is ored with the base command Id for all commands for
        // vision systems
        internal const uint CALLABEX_VISION_COMMAND_ID = 0xae0200;

        // This identifies a command as being for an SMART Screen
        internal const uint CALLABEX_SMRT_COMMAND_ID = 0xae0400;

        // This identifies a command as being for an CALLABEX Table Controller
        internal const uint CALLABEX_CONTROLLER_COMMAND_ID = 0xae0500;

        // This identifies a command as being for an CALLABEX Motion Controller
        internal const uint CALLABEX_MOTION_COMMAND_ID = 0xae0600;
        #endregion

        #region Device Discovery Service Requests
        /// <summary>
        /// Each request is the family base ORed with a command byte. The hex value is written out
        /// and the OR is kept only as a trailing comment, so any change to a base must be applied
        /// to every request in its family by hand.
        /// </summary>
        public const uint CALLABEX_DEVICE_DISCOVERY_REQUEST = 0xae0001; // CALLABEX_COMMAND_ID | 0x01;
        public const uint CALLABEX_CHANGE_IP_REQUEST = 0xae0002; // CALLABEX_COMMAND_ID | 0x02;
        public const uint CALLABEX_CHANGE_NAME_REQUEST = 0xae0003; // CALLABEX_COMMAND_ID | 0x03;
        public const uint CALLABEX_RESTART_DEVICE_REQUEST = 0xae000a; // CALLABEX_COMMAND_ID | 0x0a;
        public const uint CALLABEX_SHUTDOWN_DEVICE_REQUEST = 0xae000b; // CALLABEX_COMMAND_ID | 0x0b;
        public const uint CALLABEX_QUERY_HEALTH_REQUEST = 0xae0004; // CALLABEX_COMMAND_ID | 0x04;
        public const uint CALLABEX_SET_HEALTH_REQUEST = 0xae001c; // CALLABEX_COMMAND_ID | 0x1c;
        public const uint CALLABEX_QUERY_COMMANDS_REQUEST = 0xae000e; // CALLABEX_COMMAND_ID | 0x0e;
        public const uint CALLABEX_QUERY_SYS_HEALTH_REQUEST = 0xae001d; // CALLABEX_COMMAND_ID | 0x1d;
        public const uint CALLABEX_SAVE_STRING_REQUEST = 0xae0005; // CALLABEX_COMMAND_ID | 0x05;
        public const uint CALLABEX_QUERY_STRING_REQUEST = 0xae0006; // CALLABEX_COMMAND_ID | 0x06;
        public const uint CALLABEX_QUERY_CALLABEX_SETTING_REQUEST = 0xae000f; // CALLABEX_COMMAND_ID | 0x0f;
        public const uint CALLABEX_DELETE_STRING_REQUEST = 0xae0010; // CALLABEX_COMMAND_ID | 0x10;
        public const uint CALLABEX_SEND_STRING_NO_SAVE_REQUEST = 0xae0019; // CALLABEX_COMMAND_ID | 0x19;
        public const uint CALLABEX_DEL_STRING_NO_SAVE_REQUEST = 0xae001a; // CALLABEX_COMMAND_ID | 0x1a;
        public const uint CALLABEX_SAVE_STRING_LOOKUP_REQUEST = 0xae001b; // CALLABEX_COMMAND_ID | 0x1b;
        public const uint CALLABEX_SAVE_MEM_STRING_REQUEST = 0xae0011; // CALLABEX_COMMAND_ID | 0x11;
        public const uint CALLABEX_QUERY_MEM_STRING_REQUEST = 0xae0012; // CALLABEX_COMMAND_ID | 0x12;
        public const uint CALLABEX_DELETE_MEM_STRING_REQUEST = 0xae0013; // CALLABEX_COMMAND_ID | 0x13;
        public const uint CALLABEX_QUERY_FILE_SIZE_REQUEST = 0xae0007; // CALLABEX_COMMAND_ID | 0x07;
        public const uint CALLABEX_SAVE_FILE_REQUEST = 0xae0008; // CALLABEX_COMMAND_ID | 0x08;
        public const uint CALLABEX_QUERY_FILE_REQUEST = 0xae0009; // CALLABEX_COMMAND_ID | 0x09;
        public const uint CALLABEX_DELETE_FILE_REQUEST = 0xae000c; // CALLABEX_COMMAND_ID | 0x0c;
        public const uint CALLABEX_QUERY_FILE_LIST_REQUEST = 0xae0014; // CALLABEX_COMMAND_ID | 0x14;
        public const uint CALLABEX_QUERY_LOG_LIST_REQUEST = 0xae001e; // CALLABEX_COMMAND_ID | 0x1e;
        public const uint CALLABEX_FLUSH_OS_CACHE_REQUEST = 0xae001f; // CALLABEX_COMMAND_ID | 0x1f;
        public const uint CALLABEX_BURNIN_IS_RUNNING_REQUEST = 0xae000d; // CALLABEX_COMMAND_ID | 0x0d;
        public const uint CALLABEX_BURNIN_SUPPORTED_REQUEST = 0xae0015; // CALLABEX_COMMAND_ID | 0x15;
        public const uint CALLABEX_BURNIN_START_TEST_REQUEST = 0xae0016; // CALLABEX_COMMAND_ID | 0x16;
        public const uint CALLABEX_BURNIN_CANCEL_ALL_REQUEST = 0xae0017; // CALLABEX_COMMAND_ID | 0x17;
        public const uint CALLABEX_BURNIN_STATUS_REQUEST = 0xae0018; // CALLABEX_COMMAND_ID | 0x18;
        #endregion

        #region Project CALLABEX Display Device Requests
        /// <summary>
        /// The low byte is 0x00, so this value is identical to CALLABEX_PROJECTOR_COMMAND_ID. The same
        /// holds for the first request of each device family.
        /// </summary>
        public const uint CALLABEX_QUERY_DISP_STATE_REQUEST = 0xae0100; // CALLABEX_PROJECTOR_COMMAND_ID | 0x00;
        public const uint CALLABEX_SET_DISP_STATE_REQUEST = 0xae0101; // CALLABEX_PROJECTOR_COMMAND_ID | 0x01;
        public const uint CALLABEX_SET_PROJ_IMAGE_REQUEST = 0xae0102; // CALLABEX_PROJECTOR_COMMAND_ID | 0x02;
        public const uint CALLABEX_QUERY_RESOLUTION_REQUEST = 0xae0103; // CALLABEX_PROJECTOR_COMMAND_ID | 0x03;
        public const uint CALLABEX_QUERY_POWER_STATE_REQUEST = 0xae0106; // CALLABEX_PROJECTOR_COMMAND_ID | 0x06;
        public const uint CALLABEX_SET_POWER_STATE_REQUEST = 0xae0107; // CALLABEX_PROJECTOR_COMMAND_ID | 0x07;
        public const uint CALLABEX_SET_POWER_WOWNER_REQUEST = 0xae0108; // CALLABEX_PROJECTOR_COMMAND_ID | 0x08;
        public const uint CALLABEX_QUERY_POWER_OWNERS_REQUEST = 0xae0109; // CALLABEX_PROJECTOR_COMMAND_ID | 0x09;
        public const uint CALLABEX_DISPLAY_RECT_REQUEST = 0xae010a; // CALLABEX_PROJECTOR_COMMAND_ID | 0x0a;
        public const uint CALLABEX_DISPLAY_SETUP_RECT_REQUEST = 0xae010b; // CALLABEX_PROJECTOR_COMMAND_ID | 0x0b;
        #endregion

        #region Vision System Requests
        public const uint CALLABEX_RESET_CAMERA_SETTINGS_REQUEST = 0xae0200; // CALLABEX_VISION_COMMAND_ID | 0x00;
        public const uint CALLABEX_FORCE_LD_RESCAN_REQUEST = 0xae0201; // CALLABEX_VISION_COMMAND_ID | 0x01;
        #endregion

        #region SMART Screen Requests
        public const uint CALLABEX_UPDATE_SCREENS_VIA_SVN_REQUEST = 0xae0400; // CALLABEX_SMRT_COMMAND_ID | 0x00;
        public const uint CALLABEX_UPDATE_SCREENS_VIA_FILE_REQUEST = 0xae0401; // CALLABEX_SMRT_COMMAND_ID | 0x01;
        public const uint CALLABEX_PKILL_QML_VIEWER_REQUEST = 0xae0402; // CALLABEX_SMRT_COMMAND_ID | 0x02;
        public const uint CALLABEX_RESTART_QML_VIEWER_REQUEST = 0xae0403; // CALLABEX_SMRT_COMMAND_ID | 0x03;
        #endregion

        #region Table Controller Requests
        public const uint CALLABEX_UPDATE_CTLR_FIRMWARE_REQUEST = 0xae0500; // CALLABEX_CONTROLLER_COMMAND_ID | 0x00;
        public const uint CALLABEX_REGISTER_MOTION_CTRL_REQUEST = 0xae0501; // CALLABEX_CONTROLLER_COMMAND_ID | 0x01;
        public const uint CALLABEX_QUERY_REG_MOTION_CTRL_REQUEST = 0xae0502; // CALLABEX_CONTROLLER_COMMAND_ID | 0x02;
        #endregion

        #region Motion Controller Requests
        public const uint CALLABEX_GET_MOTION_TYPE_REQUEST = 0xae0600; // CALLABEX_MOTION_COMMAND_ID | 0x00;
        public const uint CALLABEX_SET_MOTION_TYPE_REQUEST = 0xae0601; // CALLABEX_MOTION_COMMAND_ID | 0x01;
        public const uint CALLABEX_GET_MOTION_SUPPORTED_REQ = 0xae0602; // CALLABEX_MOTION_COMMAND_ID | 0x02;
        public const uint CALLABEX_GET_VER_AND_SERIAL_NUM_REQ = 0xae0603; // CALLABEX_MOTION_COMMAND_ID | 0x03;
        public const uint CALLABEX_GET_VER_AND_SERNUM_REQ_V2 = 0xae0604; // CALLABEX_MOTION_COMMAND_ID | 0x04;
        public const uint CALLABEX_GET_DEBUG_LOG_REQUEST = 0xae0605; // CALLABEX_MOTION_COMMAND_ID | 0x05;
        public const uint CALLABEX_GET_DEBUG_LEVEL_REQUEST = 0xae0606; // CALLABEX_MOTION_COMMAND_ID | 0x06;
        public const uint CALLABEX_SET_DEBUG_LEVEL_REQUEST = 0xae0607; // CALLABEX_MOTION_COMMAND_ID | 0x07;
        #endregion
        #endregion

        #region Capabilities
        // bit 0 Set means the device supports changing IP address
        internal const uint SUPPORTS_CHANGE_IP = 0x00000001;

        // bit 1 Set means the device supports DHCP
        internal const uint SUPPORTS_DHCP = 0x00000002;

        // bit 2 Set means the device has a web server
        internal const uint SUPPORTS_WEBSERVER = 0x00000004;

        // bit 3 Set means the device supports UPNP Discovery
        internal const uint SUPPORTS_UPNP_DISCOVERY = 0x00000008;

        // bit 4 Set means the device supports Remote Burn In testing
        internal const uint SUPPORTS_REMOTE_BURN_IN = 0x00000010;

        // bit 5 If Set query commands supported by the device which is currently only used
        // for Project devices
        internal const uint SUPPORTS_QUERY_COMMANDS = 0x00000020;

        // bit 6 if set CALLABEX_QUERY_FILE_REQUEST query will return the favorited image and
        // widescreen image, if it exists, if image override is enabled in the registry
        // This bit causes devices to return additional messages
        internal const uint SUPPORTS_IMAGE_OVERRIDES = 0x00000040;

        // bit 7 If set query The device supports "Lighter/Darker" picture support.
        // This bit causes devices to return additional messages
        public const uint SUPPORTS_LIGHTER_DARKER_PICTS = 0x00000080;

        // bit 8 if set CALLABEX_QUERY_FILE_REQUEST query will return the onboard data/www system files,
        // Used by the emmc, if the device does not have emmc on board then no data/www system files are exposed
        internal const uint SUPPORTS_DATA_PARTITION = 0x00000100;

        // bit 9 if set the device is Development PI
        internal const uint SUPPORTS_IS_DEV_PI = 0x00000200;


        // bit 30 Set means the device is currently using DHCP
        public const uint CURRENTLY_USING_DHCP = 0x40000000;

        // bit 29 Set means the device is currently using 64 bit mac address
        internal const uint CURRENTLY_USING_64B_MAC = 0x20000000;

        // bit 28 Set means the device is currently using IPv6 address
        internal const uint CURRENTLY_USING_IPV6 = 0x10000000;

        // Defines that DHCP should be used when changing the IP
        internal const uint USE_DHCP = 0x00000001;
        #endregion

        #region HealthReport bits
        /// <summary>
        /// 	Sometimes it's better to be cagey when it comes to giving away information
        /// 	there must be a standard as to what is good and hidden by the "world".
        /// 	Whatever the device thinks good is reported back the HB_ALL_HEALTHY as the
        /// 	definition of good. 0x00000000	All heath bits are good.
        /// 	&#160;
        /// </summary>
        public const uint HB_ALL_HEALTHY = 0x00000000;

        /// <summary>
        /// All 32 bits set, so every masked health test reports a fault.
        /// </summary>
        public const uint HB_ALL_UNHEALTHY = 0xFFFFFFFF;

        // Daemons
        // bit 0x000000001 CALLABEX Discovery daemon is unhealthy
        internal const uint HB_CALLABEX_DISCOVERY_UNHEALTHY = 0x00000001;

        // All Systems
        // bit 0x000000100, Device is running from battery, Projectors/Vision devices
        internal const uint HB_RUNNING_ON_BATTERY = 0x00000100;

        // bit 30 Device is unable to communicate with the controller
        internal const uint HB_CONTROLLER_UNREACHABLE = 0x40000000;

        // bit 31 Web service is down, device not accessible by web browser
        internal const uint HB_WEBSERVER_UNHEALTHY = 0x80000000;

        // mask bits 0, 30 and 31
        public const uint HB_ALL_SYSTEMS_HEALTH_BITS = HB_CALLABEX_DISCOVERY_UNHEALTHY | HB_CONTROLLER_UNREACHABLE | HB_WEBSERVER_UNHEALTHY;

        // Vision device health mask
        // bit 0x000000002 System health is reported by Vision device only
        public const uint HB_COHERENCE_UNHEALTHY = 0x00000002;

        // bit 2 UsbPermissions is unhealthy
        internal const uint HB_USB_UNHEALTHY = 0x00000004;

        // bit 3 aptget is unhealthy
        internal const uint HB_GPHOTO_UNHEALTHY = 0x00000008;

        // bit 4 Camera system is unhealthy
        internal const uint HB_CAMERA_UNHEALTHY = 0x00000010;

        // mask bits 2, 3, and 4
        public const uint CAMERA_HEALTH_STATUS_BITS = HB_USB_UNHEALTHY | HB_GPHOTO_UNHEALTHY | HB_CAMERA_UNHEALTHY;

        // Projector device health mask
        // bit 5 HDMI port is unhealthy
        internal const uint HB_HDMI_UNHEALTHY = 0x00000020;

        // bit 6 Projector is unhealthy
        public const uint HB_PROJECTOR_UNHEALTHY = 0x00000040;

        // bit 7 (0x00000080) Missing USB-to-serial cable
        internal const uint HB_MISSING_USB_TO_SERIAL = 0x00000080;

        // mask bits 5, 6, 7
        public const uint PROJECTOR_HEALTH_STATUS_BITS = HB_HDMI_UNHEALTHY | HB_PROJECTOR_UNHEALTHY | HB_MISSING_USB_TO_SERIAL;

        // SMART Screen device Health
        // bit 9 CALLABEX QML Viewer is unhealthy
        internal const uint HB_CALLABEX_QML_VIEWER_UNHEALTHY = 0x00000200;

        // mask bit HB_CALLABEX_QML_VIEWER_UNHEALTHY
        public const uint SMRT_SCREEN_HEALTH_STATUS_BITS = HB_CALLABEX_QML_VIEWER_UNHEALTHY;

        // bit 10 CALLABEX Table Controller Server not running
        internal const uint HB_CALLABEX_TBL_CTLR_UNHEALTHY = 0x00000400;
        #endregion

        #region Motor Controller HealthReport bits
        // Motion Controller device health mask
        // bit 16 Motion Controller not found (may be running, but not est. comm)
        internal const uint HB_MOTION_CTLR_NOT_FOUND = 0x10000;

        // bit 17 Controller detects motor fault
        internal const uint HB_MOTOR_FAULT = 0x20000;

        // bit 18 Controller detects limit detect triggered
        internal const uint HB_LIMIT_DETECT_TRIGGERED = 0x40000;

        // bit 19 Controller detects pause detect triggered
        internal const uint HB_PAUSE_DETECT_TRIGGERED = 0x80000;

        // bit 20 Controller detects ESTOP triggered
        internal const uint HB_ESTOP_TRIGGERED = 0x100000;

        // bit 21 The Controller detects an internal failure
        internal const uint HB_INTERNAL_FAILURE = 0x200000;

        // mask bits 16 to 21.
        public const uint MOTION_CTLR_HEALTH_STATUS_BITS = HB_MOTION_CTLR_NOT_FOUND | HB_MOTOR_FAULT | HB_LIMIT_DETECT_TRIGGERED | HB_PAUSE_DETECT_TRIGGERED | HB_ESTOP_TRIGGERED | HB_INTERNAL_FAILURE;

        // Controller device health mask status bits
        public const uint CONTROLLER_HEALTH_STATUS_BITS = HB_CALLABEX_TBL_CTLR_UNHEALTHY | MOTION_CTLR_HEALTH_STATUS_BITS;

        // Controller boot failure, motion controller remains in "unexpected" boot mode.
        // Who knows what it's doing, but it's not operational. Thinking the motion controller
        // is really hung in a loop and incaable of providing any data. Hope this data provides
        // a clue (or better yet creates a fail safe).
        // Controller device health mic
        public const uint CONTROLLER_HEALTH_BOOT_FAILURE = HB_MOTION_CTLR_NOT_FOUND | HB_MOTOR_FAULT | HB_ESTOP_TRIGGERED | HB_INTERNAL_FAILURE | HB_CALLABEX_TBL_CTLR_UNHEALTHY | HB_CONTROLLER_UNREACHABLE;
        #endregion

        #region CALLABEX Discovery errors
        /// <summary>
        /// All 32 bits set, a value that never occurs as a normal file size.
        /// </summary>
        public const uint QFS_FILE_NOT_FOUND = 0xffffffff;
        /// <summary>
        /// Only the top bit is set, so the lower 31 bits stay free for the data it accompanies.
        /// </summary>
        internal const uint QFR_END_OF_FILE = 0x80000000;
        internal const uint CALLABEX_PROJECTOR_ERROR = 0xffffffff;
        internal const int CALLABEX_CAMERA_ERROR = -1;
        internal const int UPDATE_ERROR = -1;
        /// <summary>
        /// One below all-ones, so it stays distinct from CALLABEX_PROJECTOR_ERROR.
        /// </summary>
        internal const uint CALLABEX_FIRMWARE_UPDATE_ERROR = 0xFFFFfffe;
        #endregion

        #region CALLABEX shared special values
        /// <summary>
        /// Image selectors run from 1 to 5. Zero is not one of them.
        /// </summary>
        internal const uint CALLABEX_USE_SPLASH_IMAGE = 0x01;
        internal const uint CALLABEX_USE_BLACK_IMAGE = 0x02;
        internal const uint CALLABEX_USE_WHITE_IMAGE = 0x03;
        internal const uint CALLABEX_USE_SETUP_IMAGE = 0x04;
        internal const uint CALLABEX_USE_CURRENT_IMAGE = 0x05;
        #endregion

        #region CALLABEX Burnin constants
        /// Run all possible burnin tests.
        public const uint BURNIN_TEST_ALL = 0x00000000;

        /// Run the Ethernet burnin test.
        public const uint BURNIN_TEST_ETHERNET = 0x00000001;

        /// Run the USB burnin test.
        public const uint BURNIN_TEST_USB = 0x00000002;

        /// Run the SD burnin test.
        public const uint BURNIN_TEST_SD = 0x00000004;

        /// Run the CPU burnin test.
        public const uint BURNIN_TEST_CPU = 0x00000008;

        /// Run the Memory burnin test.
        public const uint BURNIN_TEST_MEMORY = 0x00000010;

        /// Run the Reboot burnin test.
        public const uint BURNIN_TEST_REBOOT = 0x00000020;

        /// Denotes the highest testMask that all bits are valid.
        public const uint BURNIN_TEST_SUPPORTS_ALL = 0x0000003F;

        /// The test was started successfully
        public const uint BURNIN_STARTED_SUCCESSFULLY = 0x00000000;

        /// The testMask was invalid
        public const uint BURNIN_INVALID_PARAMS = 0x00000001;

        /// A burnin test is already in progress
        public const uint BURNIN_ALREADY_RUNNING = 0x00000002;

        /// A test is supported but was not able to start
        public const uint BURNIN_TEST_FAILED_TO_START = 0x00000003;
        #endregion

        #region Callabex Discovery Debugging constants
        /// <summary>
        /// Debug options are single bits and may be ORed together.
        /// </summary>
        public const uint GENERAL_DEBUGGING = 0x00000001;

        public const uint TCP_DEBUGGING = 0x00000002;
        #endregion

        #region Callabex Motor Controller constants
        public const uint MOTION_NONE = 0x00000000;

        /**TheYMotor does not match the actual physical Y motor. Instead, the
        ** firmware was modified such that what it calls the Y motor is actually
        ** wired to the XA plug on table controllers, and the X motor is wired to
        ** the XB connector.  As such, we define separate bits for XA, XB, X, and then
        ** combos of X and XA and XB to get the bits that are really used.  We can
        ** then modify the structures between TheYMotor and TheXMotor as necessary in
        ** the future to allow us to treat these separately, if need be.*/
        public const uint MOTION_AXIS_XA = 0x00000001;

        public const uint MOTION_AXIS_XB = 0x00000002;

        /// <summary>
        /// Value 0x3. X means both the XA and XB outputs.
        /// </summary>
        public const uint MOTION_AXIS_X = (MOTION_AXIS_XA | MOTION_AXIS_XB);

        public const uint MOTION_AXIS_Y = 0x00000004;

        public const uint MOTION_AXIS_THETA = 0x00000008;

        public const uint MOTION_AXIS_Y_THETA = (MOTION_AXIS_Y | MOTION_AXIS_THETA);

        public const uint MOTION_AXIS_X_Y_THETA = (MOTION_AXIS_X | MOTION_AXIS_Y_THETA);

        /// <summary>
        /// Same value (0x0F) as MOTION_AXIS_X_Y_THETA, so the two cannot be separate cases in one
        /// switch.
        /// </summary>
        public const uint MOTION_AXIS_GANTRY = (MOTION_AXIS_X | MOTION_AXIS_Y_THETA);

        public const uint MOTION_AXIS_CONVEYOR = 0x00000010;

        /// <summary>
        /// Axis bits use the low byte, and MOTION_DEV_MASK covers every bit above it. The two masks
        /// are complementary, so axis and device bits never overlap.
        /// </summary>
        public const uint MOTION_AXIS_MASK = 0x000000FF;

        public const uint MOTION_DEV_PEN = 0x00000100;

        public const uint MOTION_DEV_STEERED1 = 0x00000200;

        public const uint MOTION_DEV_STEERED2 = 0x00000400;

        public const uint MOTION_DEV_STEERED1_2 = (MOTION_DEV_STEERED1 | MOTION_DEV_STEERED2);

        public const uint MOTION_DEV_DRILL_DROP = 0x00000800;

        public const uint MOTION_DEV_DRILL_ACTIVATE = 0x00001000;

        public const uint MOTION_DEV_DRILL_MASK = (MOTION_DEV_DRILL_DROP | MOTION_DEV_DRILL_ACTIVATE);

        /// <summary>
        /// Value 0xFF00. This covers the pen, steered and drill bits, plus the unused bits of that
        /// byte.
        /// </summary>
        public const uint MOTION_DEV_ALL_SOLENOIDS = 0x0000FF00;

        /** One of the blowers (2 pin, pulse to turn on)*/
        public const uint MOTION_DEV_BLOWER1 = 0x00010000;

        /** One of the blowers (2 pin, pulse to turn on)*/
        public const uint MOTION_DEV_BLOWER2 = 0x00020000;

        /** One of the blowers (3 pin, pulse to turn on)*/
        public const uint MOTION_DEV_BLOWER3 = 0x00040000;

        /** One of the blowers */
        public const uint MOTION_DEV_BLOWER4 = 0x00080000;

        /** Blower1, Blower2, Blower3, Blower4 relay mask value */
        public const uint MOTION_DEV_ALL_BLOWERS = (MOTION_DEV_BLOWER1 | MOTION_DEV_BLOWER2 | MOTION_DEV_BLOWER3 | MOTION_DEV_BLOWER4);

        /** Solonoid relay for Glyph pin */
        public const uint MOTION_DEV_GLYPH = 0x00100000;

        /** Tij device */
        public const uint MOTION_DEV_TIJ = 0x00200000;

        /** Foot pedal device */
        public const uint MOTION_DEV_FOOT_PEDAL = 0x00400000;

        /** Gripper device */
        public const uint MOTION_DEV_GRIPPER = 0x00800000;

        /** Sonic Head device */
        public const uint MOTION_DEV_SONIC_HEAD = 0x01000000;

        /** Table pause button not pressed device */
        public const uint MOTION_DEV_TABLE_PAUSE_BTN = 0x02000000;

        /** Zoned vaccuum device */
        public const uint MOTION_DEV_ZONED_VACUUM = 0x04000000;

        /// <summary>
        /// Covers bits 8 to 31, so it also takes in blower, solenoid and other device bits not yet
        /// defined.
        /// </summary>
        public const uint MOTION_DEV_MASK = 0xFFFFFF00;

        /** For backwards compatability with pre LM31 */
        public const uint MOTION_DEV_DOT_MARK = MOTION_DEV_GLYPH;

        /** For backwards compatability with pre LM31 */
        public const uint MOTION_DEV_HIEROGLYPH = MOTION_DEV_TIJ;

        #endregion

        #region Device Inforomation
        /// <summary>
        /// A fixed 32-bit signature for message headers. Do not change its value.
        /// </summary>
        internal const uint CALLABEX_HEADER_SIGNATURE = 0x416D7800;

        // VISION PI
        public const uint CALLABEX_VISION_PI = 0x56697332;
        /// <summary>
        /// Each device identifier is a fixed 32-bit code exchanged with the devices, so the values
        /// must match the devices exactly.
        /// </summary>
        public const uint CALLABEX_VISION_PROJECTOR_PI = 0x56735072;

        // PROJECTOR PI
        public const uint CALLABEX_PROJECTOR_PI = 0x50726F6A;

        // SMART SCREEN PI
        public const uint CALLABEX_SMRT_SCREEN_REACH = 0x536D7274;
        /// <summary>
        /// Two distinct codes stand for SMART screen devices.
        /// </summary>
        public const uint CALLABEX_SMRT_SCREEN_PI = 0x52505353;

        // CALLABEX Table Controller
        public const uint CALLABEX_TABLE_CONTROLLER = 0x43746C72;

        // CALLABEX Motion Controller
        public const uint CALLABEX_MOTION_CONTROLLER = 0x436C7243;

        /// <summary>
        /// Zero is reserved for a device whose identifier matches none of the codes above.
        /// </summary>
        public const uint CALLABEX_UNKNOWN = 0x00000000;
        #endregion

        #region Miscellaneous
        /// <summary>
        /// Prefix used by AppendToMessage for each entry.
        /// </summary>
        public const string Bullet = "•";
        #endregion
        #endregion

        #region Enumerations
        /// <summary>
        /// A [Flags] enum, so several types may be ORed into one discovery filter. Values skip 0x1
        /// and 0x8.
        /// </summary>
        [Flags]
        public enum DiscoveryDeviceType
        {
            CallabexNoDevice = 0,
            CallabexVision = 0x00000002,
            CallabexProjector = 0x00000004,
            CallabexSmrtScreen = 0x00000010,
            CallabexTableController = 0x00000020,
            CallabexMotionController = 0x00000040,
            /// <summary>
            /// -1 sets every bit, so a HasFlag test against any member returns true.
            /// </summary>
            CallabexAllDevices = -1
        }

        /// <summary>
        /// 	These are the various table types supported by CALLABEX. Typically
        /// 	a specific table type is associated with a particular laser.
        /// </summary>
        public enum TCallabexTableType
        {
            /// <summary>
            /// 	It feels like a mistake is bound to happen.
            /// </summary>
            TABLE_TYPE_UNDEFINED = 0,
            // Used to emulate any type of table without the actual hardware

            /// <summary>
            /// 	TABLE_TYPE_EMULATOR=0x1
            /// 	@5A3LT	41.68
            /// 	@10M5A2LT	1400
            /// 	</summary>
            TABLE_TYPE_EMULATOR = 1,

            /// <summary>
            /// 	TABLE_TYPE_RADIUM=0x2
            /// 	@5A3LT	40.64
            /// 	@10M5A2LT	1200
            /// 	</summary>
            TABLE_TYPE_RADIUM = 2,

            /// <summary>
            /// 	TABLE_TYPE_ARGON=0x3
            /// 	@5A3LT	40.64
            /// 	@10M5A2LT	1420
            /// 	</summary>
            TABLE_TYPE_ARGON = 3,

            /// <summary>
            /// 	TABLE_TYPE_ADVANTAGE=0x4
            /// 	@5A3LT	40.64
            /// 	@10M5A2LT	1420
            /// 	</summary>
            TABLE_TYPE_ADVANTAGE = 4,

            /// <summary>
            /// 	TABLE_TYPE_M8=0x5
            /// 	@5A3LT	74.61
            /// 	@10M5A2LT	1400
            /// 	</summary>
            TABLE_TYPE_M8 = 5,

            /// <summary>
            /// 	TABLE_TYPE_M4=0x6
            /// 	@5A3LT	74.61
            /// 	@10M5A2LT	1400
            /// 	</summary>
            TABLE_TYPE_M4 = 6,

            /// <summary>
            /// 	TABLE_TYPE_7KM3=0x7
            /// 	@5A3LT	41.68
            /// 	@10M5A2LT	1400
            /// 	</summary>
            TABLE_TYPE_7KM3 = 7,

            /// <summary>
            /// 	TABLE_TYPE_X5=0x8
            /// 	@5A3LT	41.68
            /// 	@10M5A2LT	1400
            /// 	</summary>
            TABLE_TYPE_X5 = 8,

            /// <summary>
            /// 	TABLE_TYPE_CARBON=0x9
            /// 	@5A3LT	40.64
            /// 	@10M5A2LT	1400
            /// 	</summary>
            TABLE_TYPE_CARBON = 9
        }
        #endregion
        #region Extensions
        /// <summary>
        ///  Converts a 6 byte array to a string of Hex Mac address
        ///  in the format of 
        /// 
        ///  XX:XX:XX:XX:XX:XX
        /// where 
        /// 		:XX	is the hex value of the first octet
        /// 		:XX is the hex value of the second octet
        /// 		... the rest are converted congruently
        /// 
        /// Example:
        ///     A char[6] array of { 0x00, 0x02, 0x12, 0x13, 0x1a, 0x03 } would
        ///     be converted to
        /// 
        ///     00:02:12:13:1A:03  
        /// 
        /// If the byte array passed in is not 6 bytes long the "to string"
        /// operation is called on the byte array.
        /// 
        /// </summary>
        /// <param name="macAddr">6 byte array with the mac address</param>
        /// <returns>string with mac address with : connectors</returns>
        public static string MacAddressToString(this Byte[] macAddr)
        {
            // A null array throws here. Any length other than 6, including an empty array, returns
            // the array's ToString(), which gives the type name rather than its bytes.
            if (macAddr.Length != MAC_ADDRESS_SIZE)
                return macAddr.ToString();

            // X2 gives two uppercase hex digits with zero padding. For example, 0x0a becomes "0A"
            // and 0x3 becomes "03".
            return string.Format(
                "{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}",
                    macAddr[0],
                    macAddr[1],
                    macAddr[2],
                    macAddr[3],
                    macAddr[4],
                    macAddr[5]);
        }

        /// <summary>
        /// Adds a bulleted line to the message. The newline goes only between entries, so two calls
        /// with "a" and "b" give "• a\n• b" with no leading or trailing newline. A null builder
        /// throws.
        /// </summary>
        public static void AppendToMessage(System.Text.StringBuilder msgbuf, string message)
        {
            if (msgbuf.Length > 0)
            {
                msgbuf.Append('\n');
            }
            msgbuf.Append(Bullet);
            msgbuf.Append(' ');
            msgbuf.Append(message);
        }

        /// <summary>
        /// Maps one health bit to a display name. Pass a single bit, not a combined mask: a value
        /// such as 0x00000030 matches no case and falls to the unknown-status text, formatted with
        /// the raw number. The device is read only for the web-server and controller-unreachable
        /// bits, so a null device throws only on those two.
        /// </summary>
        public static string GetStatusName(uint statusBit, ICallabexUdpDevice device)
        {
            switch (statusBit)
            {
                case HB_CALLABEX_DISCOVERY_UNHEALTHY:
                    return Resources.QuanerenDiscoveryStatusName;
                case HB_RUNNING_ON_BATTERY:
                    return Resources.PowerSupplyStatusName;
                // This literal has the same value as HB_WEBSERVER_UNHEALTHY,
                // CALLABEX_COMMAND_RESPONSE_BIT and QFR_END_OF_FILE. Case labels in a switch must be
                // distinct constant values, so no other case may use any of those names.
                case 0x80000000:
                    return string.Format(Resources.WebServerStatusName, device.DeviceCategoryName);
                case HB_COHERENCE_UNHEALTHY:
                    return Resources.CoherenceStatusName;
                case HB_USB_UNHEALTHY:
                    return Resources.UsbPermissionsStatusName;
                case HB_GPHOTO_UNHEALTHY:
                    return "gPhoto";
                case HB_CAMERA_UNHEALTHY:
                    return Resources.CameraStatusName;
                case HB_HDMI_UNHEALTHY:
                    return Resources.HdmiPortStatusName;
                case HB_PROJECTOR_UNHEALTHY:
                    return Resources.ProjectorStatusName;
                case HB_MISSING_USB_TO_SERIAL:
                    return Resources.NoSerialCableStatusName;
                case HB_CALLABEX_QML_VIEWER_UNHEALTHY:
                    return Resources.CallabexQmlViewerStatusName;
                case HB_CALLABEX_TBL_CTLR_UNHEALTHY:
                    return Resources.CallabexTableControllerStatusName;
                case HB_CONTROLLER_UNREACHABLE:
                    // The resource string takes the device category name as its {0} argument, as
                    // the web-server case does.
                    return string.Format(Resources.ControllerUnreachableStatusName, device.DeviceCategoryName);
                case HB_MOTION_CTLR_NOT_FOUND:
                    return Resources.MotionControllerConnectionFailureStatusName;
                case HB_MOTOR_FAULT:
                    return Resources.MotorFaultsStatusName;
                case HB_LIMIT_DETECT_TRIGGERED:
                    return Resources.LimitDetectStatusName;
                case HB_PAUSE_DETECT_TRIGGERED:
                    return Resources.PauseDetectStatusName;
                case HB_ESTOP_TRIGGERED:
                    return Resources.EstopsStatusName;
                case HB_INTERNAL_FAILURE:
                    return Resources.MotionControllerInternalFailureStatusName;
                default:
                    // The resource string takes the unmatched value as its {0} argument, so any
                    // bit without its own case still yields readable text rather than an
                    // exception.
                    return string.Format(Resources.UnknownStatusName, statusBit);
            }
        }
        #endregion
    }
}
