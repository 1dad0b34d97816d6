/*
 * Sends one error text to a plotter as a single "ps_print_error" command line over TCP, on a
 * thread-pool task. Create builds an instance from the connection info and starts it with
 * Task.Factory.StartNew. The worker connects with a bounded wait, writes the line, then closes the
 * stream and the client whether or not the write worked. Errors are not rethrown: they are kept in
 * OperationException, so a caller checks that on the returned instance once the task ends. A
 * channel that is not TCP/IP is skipped, and OperationException stays null.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Quaneren.Core.Logging;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Properties;

namespace Quaneren.Plotting
{
    public class DisplayPrintShotErrorTask
    {
        #region --- Fields ---

        private const string LogTag = "[DisplayPrintShotError] ";
        /// <summary>
        /// Seconds; DisplayPrintShotError multiplies it by 1000 because Connect waits in
        /// milliseconds.
        /// </summary>
        public const int Timeout = 4; // 4 seconds
        private readonly string _errorMessage;
        private readonly ChannelInfo _channelInfo;

        #endregion
        #region --- Constructor ---

        /// <summary>
        /// Private, so instances come only from Create and always run on a pool task.
        /// </summary>
        private DisplayPrintShotErrorTask(ConnectionInfo connectionInfo, string errorMessage)
        {
            _channelInfo = connectionInfo.ChannelInfo;
            _errorMessage = errorMessage;
        }

        #endregion
        #region --- Connection and Disconnect ---

        /// <summary>
        /// Shared between Connect and the EndConnect callback, so the callback can tell whether
        /// Connect already gave up waiting.
        /// </summary>
        private class ConnectState
        {
            public TcpClient Client { get; set; }
            public bool Success { get; set; }
        }

        /// <summary>
        /// Runs when the asynchronous connect finishes, which can be after Connect has timed out
        /// and thrown. When Success was set to false, or the socket never connected, it closes the
        /// client here because nothing else will.
        /// </summary>
        private static void EndConnect(IAsyncResult ar)
        {
            var state = (ConnectState) ar.AsyncState;
            var client = state.Client;
            try { client.EndConnect(ar); }
            catch { /* All exceptions will be caused by the state.Success == false condition below */ }
            if (!client.Connected || !state.Success) { client.Close(); } // In case we time out
        }

        /// <summary>
        /// Timeout is in milliseconds. For example, with Timeout = 4 the caller passes 4000, and
        /// WaitOne returns false if the connect has not completed within that time.
        /// </summary>
        private static TcpClient Connect(string hostName, int port, int timeout)
        {
            var client = new TcpClient();
            var state = new ConnectState() {Client = client, Success = true};
            var result = client.BeginConnect(hostName, port, EndConnect, state);
            state.Success = result.AsyncWaitHandle.WaitOne(timeout, false);
            // A connect that completed but failed, such as a refused connection, also ends up
            // here, so both cases surface as TimeoutException.
            if (!state.Success || !client.Connected)
            {
                throw new TimeoutException(string.Format(Resources.UnableToConnectTo, hostName));
            }
            return client;
        }

        #endregion
        #region --- Properties ---

        public Exception OperationException { get; private set; }

        #endregion
        #region --- Query ---

        private void DisplayPrintShotError()
        {
            TcpClient client = null;
            NetworkStream stream = null;
            try
            {
                // A non-TCP channel leaves before connecting, and OperationException stays null.
                if (!(_channelInfo is TcpIPChannelInfo hostInfo)) { return; }
                Logger.LogDebugMessage(LogTag, "Connecting to: " + hostInfo.Address);
                client = Connect(hostInfo.Address, hostInfo.Port, Timeout * 1000);
                stream = client.GetStream();
                Logger.LogDebugMessage(LogTag, "Sending Message...");
                // The command ends at \r\n, so line breaks inside the text are turned into spaces
                // to keep it as one command; "a\r\nb" becomes "a  b".
                var safeMessage = (_errorMessage ?? string.Empty).Replace('\r', ' ').Replace('\n', ' ');
                // ASCII encoding turns any non-ASCII character into '?'.
                var cmdBytes = Encoding.ASCII.GetBytes(string.Format(CultureInfo.InvariantCulture, "ps_print_error {0}\r\n", safeMessage));
                stream.Write(cmdBytes, 0, cmdBytes.Length);
            }
            catch (Exception ex) { OperationException = ex; }
            // Reached after success, the early return being the exception, or a caught error, so a
            // half-opened connection is still closed.
            Logger.LogDebugMessage(LogTag, "Disconnecting...");
            try { stream?.Close(); }
            catch (Exception) { /* Prevent exception */ }
            try { client?.Close(); }
            catch (Exception) { /* Prevent exception */ }
            Logger.LogDebugMessage(LogTag, "Disconnected...");
        }

        /// <summary>
        /// Runs on the pool thread and returns the instance, so Task.Result gives the caller access
        /// to OperationException.
        /// </summary>
        private static DisplayPrintShotErrorTask ShutdownPlotter(object state)
        {
            var task = (DisplayPrintShotErrorTask) state;
            task.DisplayPrintShotError();
            return task;
        }

        #endregion
        #region Static Methods

        /// <summary>
        /// The task is started before Create returns; the caller only awaits it.
        /// </summary>
        public static Task<DisplayPrintShotErrorTask> Create(ConnectionInfo connectionInfo, string errorMessage)
        {
            var task = new DisplayPrintShotErrorTask(connectionInfo, errorMessage);
            return Task.Factory.StartNew(ShutdownPlotter, task);
        }

        #endregion
    }
}
