/*
 * Represents a table controller reached over UDP. It is built from a discovery reply and then
 * driven by request/response commands. The constructor reads an optional table-type byte and an
 * optional 32-bit health word from whatever remains of the discovery stream. Each command first
 * checks IsCommandSupported, then builds a packet whose header carries the command id and the
 * device MAC address, sends it, and reads a numeric status from the reply. Registering motion
 * controllers and querying table info run inside a StartCommandGroup/EndCommandGroup pair. Both
 * keep the TableType property in step with the TableType and MotionAxis settings stored on the
 * device.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace Quaneren.Core.CallabexDiscovery
{
    public class CallabexTableController : CallabexUdpDevice
    {
        // String IP Comm Settings Keys
        public const string FirmwareVersionKey = "FirmwareVersion";
        public const string ScreenVersionKey = "ScreenVersion";
        /// <summary>
        /// TableTypeKey and MotionAxisKey are written or deleted by RegisterMotionControllerRequest
        /// and read back by QueryTableInfo through the device string-setting helpers.
        /// </summary>
        public const string TableTypeKey = "TableType";
        public const string MotionAxisKey = "MotionAxis";
        public static string DeviceTypeString = "Kinematix Table Controller";

        // Logging file.
        public const string LogFileName = "amxtablecontroller.log";
        public const string CurrentLogFilePath = "/var/log/amxtablecontroller.log";
        public const string PreviousLogFilePath = "/data/www/amxtablecontroller.log";

        /// <summary>
        /// Milliseconds. SendUpdateFirmwareRequest does not apply this by itself, so a caller must
        /// pass it as msTimeOut.
        /// </summary>
        public const int UpdateFirmwareTimeout = 20000;

        /// <summary>
        /// Extra health-status bits for this device type, which ValidHealthStatusBits ORs onto the
        /// base set.
        /// </summary>
        private const uint TableHealthStatusBits = 0x3F0400u;
        /// <summary>
        /// Command ids placed in the packet header, each checked with IsCommandSupported before it
        /// is sent.
        /// </summary>
        private const uint CommandUpdateFirmware = 0xAE0500u;
        private const uint CommandRegisterMotionControllers = 0xAE0501u;
        private const uint CommandQueryRegisteredControllers = 0xAE0502u;

        public override uint ValidHealthStatusBits =>
            base.ValidHealthStatusBits |
            TableHealthStatusBits;

        /// <summary>
        /// This is set only after discovery, so the constructor cannot be relied upon for retralling this value.
        /// </summary>
        public CallabexDiscoveryConstants.TCallabexTableType TableType { get; private set; }

        /// <summary>
        /// Creates a new CALLABEX Table Controller using the disovery information and a reader from the discovery stream.
        /// Passing a null discovery reader will not create a valid object.
        /// </summary>
        /// <param name="discoveryInfo"></param>
        /// <param name="discoveryStream"></param>
        public CallabexTableController(CallabexDiscoveryInfo discoveryInfo, CallabexDiscoveryReader discoveryStream) 
            : base(discoveryInfo, discoveryStream != null)
        {
            Signature = discoveryInfo.DevSig;
            // This is the default when the discovery stream is null or too short to carry a type
            // byte.
            TableType = CallabexDiscoveryConstants.TCallabexTableType.TABLE_TYPE_UNDEFINED;

            // Both fields are optional, read in order. With 5 bytes remaining, the type and the
            // health word are read. With 1 to 4 bytes, only the type is read. With 0, or a null
            // stream, neither is read.
            if (discoveryStream != null && discoveryStream.Remaining >= 1)
            {
                // The raw byte is cast without a range check, so a value outside the enum still
                // becomes a TableType.
                TableType = (CallabexDiscoveryConstants.TCallabexTableType)discoveryStream.ReadByte();

                if(discoveryStream.Remaining >= 4) // Newer discovery data carries 4 bytes of health information
                {
                    CachedHealthStatus = discoveryStream.ReadUInt32();
                }
            }
        }

        public override uint Signature { get; }

        public override CallabexDiscoveryConstants.DiscoveryDeviceType SearchType =>
            CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexTableController;

        public override string DeviceCategoryName => DeviceTypeString;

        /// <summary>
        /// Send a request to an Callabex table controller to update its firmware from the given firmware file.
        /// The table controller may then reset itself, taking time for the controller to become responsive on its address.
        /// </summary>
        /// <param name="firmwareFileName"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="msTimeOut"></param>
        /// <returns>0 is successful, otherwise an error.</returns>
        public int SendUpdateFirmwareRequest(string firmwareFileName, int msTimeOut, CancellationToken? cancellationToken = null)
        {
            // -1 covers both an unsupported command and a missing reply.
            var returnValue = -1;
            if (IsCommandSupported(CommandUpdateFirmware, cancellationToken))
            {
                var writer = new CallabexDiscoveryWriter(MacAddress);
                writer.WriteCallabexHeader(CommandUpdateFirmware, MacAddress);
                writer.WriteByteString(firmwareFileName);

                var reader = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, writer, cancellationToken, msTimeOut);
                if (reader != null)
                {
                    // The first 32-bit value in the reply is the device's status code.
                    returnValue = reader.ReadInt32();
                }
            }

            return returnValue;
        }

        public int RegisterMotionControllerRequest(List<CallabexMotionController> controllers, CallabexDiscoveryConstants.TCallabexTableType tableType, uint allAxes, CancellationToken? cancellationToken = null)
        {
            // Return codes are -3 for a null list, -1 when the command is unsupported, -2 when no
            // reply arrives, and otherwise the device's own status.
            if (controllers == null) return -3;
            if (!IsCommandSupported(CommandRegisterMotionControllers, cancellationToken))
                return -1;

            var writer = new CallabexDiscoveryWriter(MacAddress);
            writer.WriteCallabexHeader(CommandRegisterMotionControllers, MacAddress);
            // Payload layout is a 32-bit count, then each controller's IP, subnet mask and MAC in
            // list order.
            writer.Write((uint) controllers.Count);

            foreach (var controller in controllers)
            {
                writer.WriteIpAddress(controller.IpAddress);
                writer.WriteIpAddress(controller.SubnetMask);
                writer.WriteMacAddress(controller.MacAddress);
            }

            var returnValue = -2;
            try
            {
                // The group wraps the register message and the follow-up settings writes. The
                // finally block makes sure EndCommandGroup is paired with it even if a call
                // throws.
                CallabexDiscoveryHelpers.StartCommandGroup();
                var reader = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, writer, cancellationToken, 12000);
                if (reader != null)
                {
                    returnValue = reader.ReadInt32();
                }
                // The cached type and stored settings change only after the device reports 0. An
                // empty list counts as unregistering: the type is reset and both keys are deleted.
                // Otherwise, the given type and axis mask are saved.
                if (returnValue == 0)
                {
                    if (controllers.Count == 0)
                    {
                        TableType = CallabexDiscoveryConstants.TCallabexTableType.TABLE_TYPE_UNDEFINED;
                        DeleteStringFromDevice(TableTypeKey, cancellationToken);
                        DeleteStringFromDevice(MotionAxisKey, cancellationToken);
                    }
                    else
                    {
                        TableType = tableType;
                        SaveIntToDevice(TableTypeKey, (int) tableType, cancellationToken);
                        SaveUintToDevice(MotionAxisKey, allAxes, cancellationToken);
                    }
                }
            }
            finally
            {
                CallabexDiscoveryHelpers.EndCommandGroup();
            }
            return returnValue;
        }

        /// <summary>
        /// One entry of the registered-controller list returned by
        /// QueryRegisteredMotionControllers.
        /// </summary>
        public struct MotionControllerInfo
        {
            public IPAddress IpAddress;
            public IPAddress SubnetMask;
            public byte[] MacAddress;
        }

        public int QueryRegisteredMotionControllers(out List<MotionControllerInfo> controllers, CancellationToken? cancellationToken = null)
        {
            // Assigned before any early return, so callers always get a list, which stays empty on
            // failure.
            controllers = new List<MotionControllerInfo>();
            if (!IsCommandSupported(CommandQueryRegisteredControllers, cancellationToken))
                return -1;

            var writer = new CallabexDiscoveryWriter(MacAddress);
            writer.WriteCallabexHeader(CommandQueryRegisteredControllers, MacAddress);

            var returnValue = -2;
            // This request is broadcast rather than sent to IpAddress.
            var reader = CallabexDiscoveryHelpers.SendUdpBroadcastMessageAndWaitForResponse(writer, cancellationToken, 12000);
            if (reader != null)
            {
                // Here the status is read as a 16-bit value, unlike the 32-bit status of the other
                // commands.
                returnValue = reader.ReadInt16();
            }
            // A null reader leaves -2 and returns here, so the reader is non-null below.
            if (returnValue != 0) return returnValue;

            // Reply layout after the status is a 16-bit count, then IP, subnet mask and MAC for
            // each entry.
            var count = (int) reader.ReadUInt16();
            for (var i = 0; i < count; i++)
            {
                var info = new MotionControllerInfo();
                info.IpAddress = reader.ReadIpAddress();
                info.SubnetMask = reader.ReadIpAddress();
                info.MacAddress = reader.ReadMacAddress();
                controllers.Add(info);
            }

            return 0;
        }

        /// <summary>
        /// Always returns 0. A device that cannot answer shows up only as the fallback values,
        /// undefined type and 0 axes.
        /// </summary>
        public int QueryTableInfo(out CallabexDiscoveryConstants.TCallabexTableType tableType, out uint motionTypes, CancellationToken? cancellationToken = null)
        {
            try
            {
                CallabexDiscoveryHelpers.StartCommandGroup();
                // A known TableType is reused without asking the device. Only an undefined one is
                // fetched, with undefined as the fallback, while MotionAxis is queried on every
                // call.
                if(TableType == CallabexDiscoveryConstants.TCallabexTableType.TABLE_TYPE_UNDEFINED)
                    TableType = (CallabexDiscoveryConstants.TCallabexTableType) QueryIntFromDevice(TableTypeKey, (int) CallabexDiscoveryConstants.TCallabexTableType.TABLE_TYPE_UNDEFINED, cancellationToken);
            
                tableType = TableType;
                motionTypes = QueryUintFromDevice(MotionAxisKey, 0, cancellationToken);
            }
            finally
            {
                CallabexDiscoveryHelpers.EndCommandGroup();
            }
            return 0;
        }
    }
}
