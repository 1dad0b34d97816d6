/*
 * Wraps a TCP connection to a device as a channel run by a four-state machine. Connect stores the
 * timeout and cancel token and moves Uninitialized to Connecting, whose action opens the socket
 * and then moves on to Monitoring, or back to Uninitialized on failure. Monitoring starts a
 * background task that writes each string posted to SendBlock as an ASCII line and polls the
 * socket, posting what arrives to ReceiveBlock. Disconnect and Dispose go through Disconnecting
 * back to Uninitialized. The reader loop, flush, cancel and teardown all lock on the instance, so
 * a read does not run while another of them closes the client.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Quaneren.Core.States;
using Quaneren.Plotting.Info;

namespace Quaneren.Plotting.Channels
{
    /// <summary>
    ///     Channel using TCP/IP communication.
    /// </summary>
    public class TcpIPChannel : ActiveChannel
    {
        /// <summary> Uninitialized State </summary>
        public static readonly State Uninitialized = new State("Uninitialized");

        /// <summary> Connecting State </summary>
        public static readonly State Connecting = new State("Connecting");

        /// <summary> Monitoring State </summary>
        public static readonly State Monitoring = new State("Monitoring");

        /// <summary> Disconnecting State </summary>
        public static readonly State Disconnecting = new State("Disconnecting");

        /// <summary>
        /// Polling time to check for device responses.
        /// </summary>
        public const int PollingIntervalInMilliseconds = 100;

        private readonly string _logTag;

        /// <summary>
        /// Null until a connect attempt starts, and again after a failed attempt or
        /// DisconnectedAction; the background reader stops once it sees null.
        /// </summary>
        private TcpClient _client;

        private readonly TcpIPChannelInfo _channelInfo;
        private readonly StateManager _manager;

        private bool _disposed;
        private IDisposable _sendDisposable;
        private const int DefaultTimeout = Timeout.Infinite;
        private int _connectTimeout;
        /// <summary>
        /// Passed as an optional token to the connect call; cleared after a failed attempt.
        /// </summary>
        private CancellationTokenSource _connectCancelToken;

        public TcpIPChannel(TcpIPChannelInfo channelInfo, int connectTimeout = DefaultTimeout)
            : base(channelInfo)
        {
            _channelInfo = channelInfo;
            _connectTimeout = connectTimeout;
            _logTag = string.Format(CultureInfo.InvariantCulture, "[{0} Channel] ", channelInfo);

            //Edges of the associated State Diagram
            Edge[] edges =
            {
                new Edge(Uninitialized, Connecting, null, ConnectingAction),
                new Edge(Connecting, Uninitialized, null, null),
                new Edge(Connecting, Disconnecting, CancelConnectAction,
                    () =>
                    {
                        // _manager is assigned only after this array is built, hence the null
                        // guard; this callback returns the machine from Disconnecting to
                        // Uninitialized.
                        _manager?.Transition(Uninitialized);
                    }),
                new Edge(Connecting, Monitoring, MonitoringAction, null),
                new Edge(Monitoring, Disconnecting, DisconnectingAction,
                    () =>
                    {
                        _manager?.Transition(Uninitialized);
                    }),
                new Edge(Disconnecting, Uninitialized, DisconnectedAction, null)
            };

            // The graph starts in Uninitialized; only Connecting and Monitoring have edges into
            // Disconnecting, and Monitoring is reached only from Connecting.
            _manager = new StateManager(new StateGraph(edges, Uninitialized), _logTag, false);
        }

        private void ConnectingAction()
        {
            _client = new TcpClient();
            try
            {
                // Blocks until connected, timed out or cancelled; with no cancel source a null
                // token is passed.
                TcpIpConnectSupport.Connect(_client, _channelInfo.Address, _channelInfo.Port, _connectTimeout, _connectCancelToken?.Token);
                _manager.Transition(Monitoring);
            }
            catch (Exception)
            {
                // Clears the client and token and returns to Uninitialized before rethrowing, so
                // another Connect can follow and the caller still gets the original exception.
                _client = null;
                _connectCancelToken = null;
                _manager.Transition(Uninitialized);
                throw;
            }
        }
        private const int ReceiveBufferSize = 1024;

        private void MonitoringAction()
        {
            // since Monitoring State will be blocked, we have to have a separate thread handling events.
            Task.Run(() =>
            {
                NetworkStream stream = _client.GetStream();

                //Transmit data to stream as it comes
                _sendDisposable = SendBlock.LinkTo(new ActionBlock<string>(command =>
                {
                    // CR LF is appended before ASCII encoding, e.g. "AB" becomes the 4 bytes 41 42
                    // 0D 0A; non-ASCII characters become '?'.
                    byte[] data = Encoding.ASCII.GetBytes((command + "\r\n").ToCharArray());
                    stream.Write(data, 0, data.Length);
                }));

                // Reads at most 1024 bytes per poll; a read boundary is not a reply boundary, so
                // one posted string may hold part of a reply or several replies.
                byte[] buffer = new byte[ReceiveBufferSize];
                while (_client != null && _client.Connected)
                {
                    lock (this)
                    {
                        // Rechecked under the lock because the client may have closed since the
                        // loop test; Available > 0 keeps Read from blocking while the lock is
                        // held.
                        if (_client != null && _client.Connected && _client.Available > 0)
                        {
                            int bytesRead = stream.Read(buffer, 0, buffer.Length);

                            string message = Encoding.ASCII.GetString(buffer, 0, bytesRead);

                            DataflowBlock.Post(ReceiveBlock, message);
                        }
                    }
                    // Sleeping outside the lock lets the other lockers in between polls; incoming
                    // data waits up to about 100 ms.
                    Thread.Sleep(PollingIntervalInMilliseconds);
                }
            });
        }

        public override void FlushIncommingData()
        {
            if (_client != null && _client.Connected && _client.Available > 0)
            {
                lock (this)
                {
                    byte[] data = new byte[ReceiveBufferSize];
                    NetworkStream stream = _client.GetStream();
                    // Discards only what is already buffered; bytes arriving after Available drops
                    // to 0 are left for the reader loop.
                    while (_client != null && _client.Connected && _client.Available > 0)
                    {
                        stream.Read(data, 0, data.Length);
                    }
                }
            }
        }

        private void CancelConnectAction()
        {
            lock (this)
            {
                if (_client != null && _client.Connected)
                {
                    _client.Close();
                }
            }
        }

        private void DisconnectingAction()
        {
            lock (this)
            {
                // Unlinking first stops the send block from writing to a stream that is being
                // closed.
                if (_sendDisposable != null)
                {
                    _sendDisposable.Dispose();
                    _sendDisposable = null;
                }

                if (_client != null)
                {
                    try
                    {
                        // GetStream throws if the client is not connected; swallowing that lets
                        // Close below still run.
                        _client.GetStream().Close();
                    }
                    catch (Exception)
                    {
                        // Ignore this exception.  We are tearing it down.
                    }
                    _client.Close();
                }
            }
        }
        private void DisconnectedAction()
        {
            // A null client is also what ends the background reader loop.
            _client = null;
        }

        /// <summary>
        /// Use the default constructor's connection timeout.
        /// </summary>
        public override void Connect(CancellationTokenSource cancelToken)
        {
            Connect(cancelToken, _connectTimeout);
        }

        /// <summary>
        /// Connect to the channel.
        /// </summary>
        public override void Connect(CancellationTokenSource cancelToken, int connectTimeout)
        {
            // Stored before the transition because ConnectingAction reads both; the timeout also
            // becomes the one used by the one-argument overload.
            _connectCancelToken = cancelToken;
            _connectTimeout = connectTimeout;
            _manager.Transition(Connecting);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;

                // From Connecting or Monitoring, forces the Disconnecting edge with the Hard
                // failure style; the other two states need no teardown.
                if (_manager.CurrentState != Uninitialized &&
                    _manager.CurrentState != Disconnecting)
                {
                    _manager.Transition(Disconnecting, StateManager.FailureStyle.Hard);
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disconnect from the channel.
        /// </summary>
        public override void Disconnect()
        {
            // Valid only from Connecting or Monitoring; the edge callback then returns the machine
            // to Uninitialized.
            _manager.Transition(Disconnecting);
        }
    }
}
