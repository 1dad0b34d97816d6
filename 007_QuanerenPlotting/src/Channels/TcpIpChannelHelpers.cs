/*
 * Discovers devices on the local network over UDP. FindConnectionsAsync binds a listener on
 * ListenerPort, sends a fixed payload to the broadcast address on BroadcastPort from each address
 * NetworkUtilities reports, then polls the listener until the search time runs out or the token
 * cancels. Each reply datagram is turned into a ConnectionInfo from its sender address and text,
 * collected, and passed to the optional progress sink. Instead of throwing, it shows a message box
 * for errors other than cancellation and returns what it has gathered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Core.IO;
using Quaneren.Plotting.Connections;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Properties;

namespace Quaneren.Plotting.Channels
{
    /// <summary>
    /// Class for searching for plotters across the network.
    /// </summary>
    public class TcpIPChannelHelpers
    {
        internal const int ListenerPort = 6202;
        internal const int BroadcastPort = 6201;
        /// <summary>
        /// Milliseconds, set as the receive timeout of each broadcast sender.
        /// </summary>
        internal const int AutoDiscoveryTimeout = 3000;

        private static readonly byte[] AckSignal = { 0x41, 0x43, 0x4B, 0x52, 0x4F, 0x4E, 0x43, 0x45, 0x00 };

        /// <summary>
        /// The poll interval is searchTime / SleepIntervalDivisor, but never below this many
        /// milliseconds.
        /// </summary>
        internal const double MinSleepInterval = 100.0;
        internal const double SleepIntervalDivisor = 30.0;

        /// <summary>
        /// Returns the connections found on the network.
        /// </summary>
        public static IEnumerable<ConnectionInfo> FindConnections(TimeSpan searchTime)
        {
            // Runs the async search on a pool thread and blocks until it finishes.
            var task = Task.Run(() => FindConnectionsAsync(searchTime, CancellationToken.None, null));
            task.Wait();
            return task.Result;
        }

        public static async Task<IEnumerable<ConnectionInfo>> FindConnectionsAsync(TimeSpan searchTime, CancellationToken cancellationToken, IProgress<ConnectionInfo> progress)
        {
            UdpClient listener = null;

            List<ConnectionInfo> results = new List<ConnectionInfo>();
            // E.g. 6 s gives 6000 / 30 = 200 ms; any search of 3 s or less polls every 100 ms.
            int sleepInterval = (int)Math.Max(searchTime.TotalMilliseconds / SleepIntervalDivisor, MinSleepInterval);

            try
            {
                listener = new UdpClient(ListenerPort);
            }
            catch (TaskCanceledException)
            {
                listener?.Close();
                return results;
            }
            catch (Exception )
            {
                // If the listening port can't be bound, the user is told and an empty list is
                // returned.
                MessageBox.Show(string.Format(Resources.UnableToOpenExtraTechUdpPort, ListenerPort), Resources.ConnectionDiscoveryErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                return results;
            }

            try
            {
                // The listener is bound before broadcasting, so early replies are queued on its
                // socket.
                BroadcastAckFromNics();

                // Poll the UDP port for device packets:
                var searchTimer = Task.Delay(searchTime, cancellationToken);

                while (!searchTimer.IsCompleted)
                {
                    await Task.Delay(sleepInterval, cancellationToken);

                    // At most one datagram is read per interval and nothing is de-duplicated, so a
                    // device that replies twice appears twice.
                    var readValue = PollUdpPortForDevice(listener);
                    if (readValue != null)
                    {
                        results.Add(readValue);
                    }
                    // A device read in this pass is already in the list, so it is returned but not
                    // reported to progress.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw new TaskCanceledException();
                    }

                    if (progress != null && readValue != null)
                    {
                        progress.Report(readValue);
                    }
                }
            }
            catch (TaskCanceledException )
            {
                // Handle cancellation
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Resources.ConnectionDiscoveryError, ex.Message), Resources.ConnectionDiscoveryErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Reached after completion, cancellation or a reported error, so the port is released
            // in each case.
            listener.Close();

            return results;
        }

        private static void BroadcastAckFromNics()
        {
            var broadcastAddresses = NetworkUtilities.GetBroadcastIpAddresses();

            //
            // Locally broadcast the stimulus data, from every connection. Yes, you'll get it twice on 
            // your local host, but it's much easier to eat the extra packet than it is to know every 
            // IP Address at runtime.
            //
            foreach (IPAddress ipAddress in broadcastAddresses)
            {
                // A failure on one address is swallowed so the remaining addresses are still
                // tried.
                try
                {
                    // Port 0 lets the OS pick the sending port; each address gets its own sender.
                    var udpClient = new UdpClient(new IPEndPoint(ipAddress, 0));
                    udpClient.EnableBroadcast = true;

                    udpClient.Client.ReceiveTimeout = AutoDiscoveryTimeout;
                    udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1);

                    // IPAddress.Broadcast is the limited broadcast address 255.255.255.255.
                    IPEndPoint endPoint = new IPEndPoint(IPAddress.Broadcast, BroadcastPort);

                    udpClient.Send(AckSignal, AckSignal.Length, endPoint);
                }
                catch (Exception)
                {
                }
            }
        }

        private static ConnectionInfo PollUdpPortForDevice(UdpClient listener)
        {
            ConnectionInfo connection = null;

            // Receive blocks when nothing is queued, so it is called only when data waits; null
            // means no reply this poll.
            if (listener.Available > 0)
            {
                IPEndPoint receivedEndpoint = new IPEndPoint(IPAddress.Any, ListenerPort);
                byte[] data = listener.Receive(ref receivedEndpoint);
                connection = BuildConnectionFromResponse(receivedEndpoint.Address, data);
            }

            return connection;
        }

        private static ConnectionInfo BuildConnectionFromResponse(IPAddress ip, byte[] data)
        {
            string generation = Encoding.ASCII.GetString(data);
            // Text is cut at the first NUL, e.g. bytes 'A','B',0,'C' give "AB"; with no NUL the
            // whole payload is kept.
            int trimIndex = generation.IndexOf('\0');
            if (trimIndex >= 0)
                generation = generation.Substring(0, trimIndex);

            DeviceCategory deviceCategory = DeviceCategorySupport.GetDeviceCategoryFromString(generation);

            // If the device isn't recognized as an Quaneren plotter, treat it as an unknown Quaneren device.
            if (QuanerenPlotterTypeSupport.IsQuanerenPlotter(deviceCategory) == false)
            {
                deviceCategory = DeviceCategory.UnknownQuaneren;
            }

            // Always targets port 23 on the replying address, whatever port the reply came from.
            TcpIPChannelInfo channelInfo = new TcpIPChannelInfo(ip.ToString(), 23);

            // For Quaneren plotters, build the connection from the plotter type.
            if (QuanerenPlotterTypeSupport.IsQuanerenPlotter(deviceCategory))
            {
                QuanerenPlotterType plotterType = QuanerenPlotterTypeSupport.GetPlotterTypeFromString(generation);
                // Plotter replies take their plotter type from the same text and the NotKinematix
                // controller.
                return ConnectionInfo.BuildFromQuanerenPlotter(generation, channelInfo, plotterType, QuanerenController.NotKinematix);
            }

            return ConnectionInfo.BuildFromNonQuanerenPlotter(generation, channelInfo, deviceCategory);
        }

    }
}
