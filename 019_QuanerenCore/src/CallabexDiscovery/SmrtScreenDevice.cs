using System.Threading;

namespace Quaneren.Core.CallabexDiscovery
{
    public class SmrtScreenDevice : CallabexUdpDevice
    {
        // String IP Comm Settings Keys
        public const string ScreenStoragePathKey = "ScreenStoragePath";
        public const string ScreensVersionKey = "ScreensVersion";
        public static string DeviceTypeString = "SMRT Screen";

        /// <summary>
        /// The update via svn can take a long time, timeout after 90 seconds.
        /// </summary>
        public const int UpdateScreensTimeout = 90000;

        private const uint ScreenHealthStatusBits = 0x200u;
        private const int DefaultCommandTimeout = 3000;
        private const uint CommandUpdateScreensViaSvn = 0xAE0400u;
        private const uint CommandUpdateScreensViaFile = 0xAE0401u;
        private const uint CommandPkillCallabexQmlViewer = 0xAE0402u;
        private const uint CommandRestartCallabexQmlViewer = 0xAE0403u;

        public override uint ValidHealthStatusBits =>
            base.ValidHealthStatusBits |
            ScreenHealthStatusBits;

        public SmrtScreenDevice(CallabexDiscoveryInfo discoveryInfo, bool deviceHasBeenFound) 
            : base(discoveryInfo, deviceHasBeenFound)
        {
            Signature = discoveryInfo.DevSig;
        }

        public override uint Signature { get; }

        public override CallabexDiscoveryConstants.DiscoveryDeviceType SearchType =>
            CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexSmrtScreen;

        public override string DeviceCategoryName => DeviceTypeString;

        /// <summary>
        /// Sends a header-only command. Returns -1 if it is not supported or there was no reply,
        /// and otherwise the device status. The default wait is 3000 ms.
        /// </summary>
        private int SendScreenCommandRequest(uint commandId, CancellationToken? cancellationToken = null, int msTimeOut = DefaultCommandTimeout)
        {
            var returnValue = -1;
            if (IsCommandSupported(commandId, cancellationToken))
            {
                var writer = new CallabexDiscoveryWriter(MacAddress);
                writer.WriteCallabexHeader(commandId, MacAddress);

                var reader = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, writer, cancellationToken, msTimeOut);
                if (reader != null)
                {
                    returnValue = reader.ReadInt32();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Tell the device to update its screens.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="msTimeOut"></param>
        /// <returns>zero if successful, otherwise failure in device. -1 on failure to send message or command not supported.</returns>
        public int SendUpdateScreensViaFileRequest(string screenFileName, int msTimeOut, CancellationToken? cancellationToken = null)
        {
            var returnValue = -1;
            if (IsCommandSupported(CommandUpdateScreensViaFile, cancellationToken))
            {
                var writer = new CallabexDiscoveryWriter(MacAddress);
                writer.WriteCallabexHeader(CommandUpdateScreensViaFile, MacAddress);
                writer.WriteByteString(screenFileName);

                var reader = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, writer, cancellationToken, msTimeOut);
                if (reader != null)
                {
                    returnValue = reader.ReadInt32();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Tell the device to update its screens.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>zero if successful, otherwise failure in device. -1 on failure to send message or command not supported.</returns>
        public int SendUpdateScreensViaSvnRequest(CancellationToken? cancellationToken = null)
        {
            return SendScreenCommandRequest(CommandUpdateScreensViaSvn, cancellationToken, UpdateScreensTimeout);
        }

        /// <summary>
        /// Tell the device to pkill CallabexQmlViewer, which will restart it after a few seconds.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>zero if successful, otherwise failure in device. -1 on failure to send message or command not supported.</returns>
        public int SendPkillCallabexQmlViewerRequest(CancellationToken? cancellationToken = null)
        {
            return SendScreenCommandRequest(CommandPkillCallabexQmlViewer, cancellationToken);
        }

        /// <summary>
        /// Tell the device to start (without first pkill) CallabexQmlViewer. If it is already running, the device will likely return command failed.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>zero if successful, otherwise failure in device. -1 on failure to send message or command not supported.</returns>
        public int SendRestartCallabexQmlViewerRequest(CancellationToken? cancellationToken = null)
        {
            return SendScreenCommandRequest(CommandRestartCallabexQmlViewer, cancellationToken);
        }
    }
}
