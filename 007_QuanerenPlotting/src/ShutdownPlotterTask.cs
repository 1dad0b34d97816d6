using System;
using System.Globalization;
using System.Net.Sockets;
using System.Threading.Tasks;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Properties;

namespace Quaneren.Plotting
{
    /// <summary>
    /// Sends the shutdown command to the machine
    /// </summary>
    public class ShutdownPlotterTask : QueryTaskBase
    {
        private class ConnectState
        {
            public TcpClient Client { get; set; }
            public bool Success { get; set; }
        }

        private ShutdownPlotterTask(ConnectionInfo connectionInfo) : base(connectionInfo.ChannelInfo)
        {
        }
        
        protected override string LogTag { get { return "[Shutdown Machine] "; } }

        /// <summary>
        /// Shutdown waits longer than a query, four seconds, both to connect and for reads.
        /// </summary>
        public override int Timeout { get { return 4000; } }

        // Made static to prevent dependancies on this object
        private static void EndConnect(IAsyncResult ar)
        {
            var state = (ConnectState)ar.AsyncState;
            var client = state.Client;
            try
            {
                // The callback runs on its own, even after Connect has timed out and thrown, so it
                // closes the client itself in that case.
                client.EndConnect(ar); // OK to call even when BeginConnect failed with exception
            }
            catch
            {
            }
            // Can't count on exceptions so use timeout flag too
            if (!client.Connected || !state.Success)
            {
                client.Close();
            }
        }

        private TcpClient Connect(TcpIPChannelInfo tcpChannel)
        {
            var client = new TcpClient();
            var state = new ConnectState()
            {
                Client = client,
                Success = true
            };

            // Same as client.Connect() except we can shorten the timeout
            var iarCtlrConn = client.BeginConnect(tcpChannel.Address, tcpChannel.Port, new AsyncCallback(EndConnect), state);
            // returns true if signaled in time, false if timeout
            state.Success = iarCtlrConn.AsyncWaitHandle.WaitOne(Timeout, false);
            if (!state.Success || !client.Connected)
                // On timeout, exit with failure
                throw new TimeoutException(String.Format(CultureInfo.CurrentCulture, Resources.UnableToConnectTo, tcpChannel.Address));

            return client;
        }

        //Sends the shutdown command
        private void ShutdownPlotter()
        {
            TcpClient client = null;
            NetworkStream stream = null;

            try
            {
                var tcpChannel = ChannelInfo as TcpIPChannelInfo;
                // Inside the try, so a non-TCP channel returns without setting OperationException.
                if (tcpChannel == null) return;

                LogDebugMessage("Connecting to: " + tcpChannel.Address);
                client = Connect(tcpChannel);
                stream = client.GetStream();

                LogDebugMessage("Sending Shutdown...");
                // No reply is read; a successful send is all that counts as success.
                SendCommand(stream, "SHUTDOWN");
            }
            catch (Exception ex)
            {
                OperationException = ex;
            }

            LogDebugMessage("Disconnecting...");
            try
            {
                if (stream != null)
                    stream.Close();
            }
            catch (Exception)
            {
            }
            try
            {
                client?.Close();
            }
            catch (Exception)
            {
            }

            LogDebugMessage("Disconnected...");
        }

        private static ShutdownPlotterTask ShutdownPlotter(object state)
        {
            var task = (ShutdownPlotterTask)state;
            task.ShutdownPlotter();
            return task;
        }

        /// <summary>
        /// Creates and runs a ShutdownPlotterTask async
        /// </summary>
        /// <remarks>
        /// Callers need to check the OperationException object to determine the result.
        /// </remarks>
        public static Task<ShutdownPlotterTask> Create(ConnectionInfo connectionInfo)
        {
            var task = new ShutdownPlotterTask(connectionInfo);
            // Started without a cancellation token, so a shutdown can't be cancelled once it is
            // created.
            return Task.Factory.StartNew(ShutdownPlotter, task);
        }
    }
}
