/*
 * Reads the plotter's current X/Y position over a direct TCP connection, either once or
 * repeatedly. Create starts QueryCoordinates on a pool task and stores that task in Task. The
 * worker connects, sends "batch_safe" (except on port 9023) and then "#GetXY", and reads lines of
 * the form "XY (x, y)". A position that differs from the last one is stored in QueryResult and
 * raised as CoordinatesReported on the WPF dispatcher. In repeating mode the worker asks again
 * every 100 ms until it is cancelled or a read times out. ConnectedEvent is set when the
 * connection comes up, and also when the connection attempt fails or is skipped, so waiting
 * threads are released. Errors go to OperationException.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Quaneren.Core.Geometry;
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;
using Quaneren.Plotting.Drivers;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Plotters;


namespace Quaneren.Plotting
{
    public class QueryCoordinatesTask : QueryTaskBase
    {
        #region --- Fields ---

        private readonly bool _repeating;
        /// <summary>
        /// Assigned by Create right after construction; its result is the final QueryResult.
        /// </summary>
        public Task<Coordinate> Task;
        private bool _isConnected;
        /// <summary>
        /// With IgnorePatternWhitespace on, the literal space must be written as [ ]. "XY (12.5,
        /// -3)" gives X "12.5" and Y "-3". The groups may match empty text, which TryParse then
        /// rejects.
        /// </summary>
        private readonly Regex _xyRegx = new Regex(@"^XY[ ]\((?<X>[-0-9.]*),\s*(?<Y>[-0-9.]*)\)\s*$",
            RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// ManualReset, so every waiter is released once it is set and it stays signalled until
        /// IsConnected goes back to false.
        /// </summary>
        public EventWaitHandle ConnectedEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

        #endregion
        #region --- Constructor ---

        public QueryCoordinatesTask(ChannelInfo channelInfo, bool repeating) : base(channelInfo)
        {
            _repeating = repeating;
            QueryResult = Coordinate.InvalidCoordinate;
            _isConnected = false;
        }

        #endregion
        #region --- Properties ---

        protected override string LogTag { get { return "[QueryCoordinates] "; } }

        protected override bool LogMessages { get { return false; } }

        protected override bool IgnoreReadMessageException { get { return true; } }

        /// <summary>
        /// The event is touched only when the value changes, so setting false while already false
        /// leaves an earlier Set in place.
        /// </summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            private set
            {
                if (value == _isConnected) { return; }
                _isConnected = value;
                if (value) { ConnectedEvent.Set(); }
                else { ConnectedEvent.Reset(); }
            }
        }

        public Coordinate QueryResult { get; private set; }

        #endregion
        #region --- Fired Events ---

        public event EventHandler<EventArgs<Coordinate>> CoordinatesReported;

        #endregion
        #region --- Query ---

        private void QueryCoordinates()
        {
            TcpClient client;
            NetworkStream stream = null;
            var token = CancelToken.Token;
            // Reset at the start of each run so a result from an earlier run is never returned.
            IsConnected = false;
            QueryResult = Coordinate.InvalidCoordinate;
            var hostInfo = ChannelInfo as TcpIPChannelInfo;
            try
            {
                // Sets the event even though nothing connected, so threads waiting on
                // ConnectedEvent are not left blocked.
                if (hostInfo == null)
                {
                    ConnectedEvent.Set();
                    return;
                }
                LogDebugMessage("Connecting to: " + hostInfo.Address);
                // This constructor connects synchronously, and the cancel token is checked only
                // after it returns.
                client = new TcpClient(hostInfo.Address, hostInfo.Port);
                if (token.IsCancellationRequested)
                {
                    client.Close();
                    return;
                }
            }
            catch (Exception ex)
            {
                OperationException = ex;
                Logger.LogException(ex);
                // On a connect error the event is still set so waiters wake up; IsConnected stays
                // false.
                ConnectedEvent.Set();
                return;
            }
            try
            {
                IsConnected = true;
                stream = client.GetStream();
                // Makes reads end after the base class's Timeout, so ReadMessage can report a
                // silent plotter as null.
                stream.ReadTimeout = Timeout;
                LogDebugMessage("Sending Query...");
                // Port 9023 is skipped because that port identifies the CALLABEXTable driver
                // elsewhere in this code.
                if (hostInfo.Port != 9023) { SendCommand(stream, "batch_safe"); }
                SendCommand(stream, "#GetXY");
                LogDebugMessage("Retrieving X/Y Position(s)...");
                var keepGoing = true;
                do
                {
                    // Null means the read timed out and ends the loop even in repeating mode; an
                    // empty message is skipped below.
                    var message = ReadMessage(stream, true);
                    if (message == null) { break; } // timeout
                    if (string.IsNullOrEmpty(message)) { continue; }
                    var match = _xyRegx.Match(message);
                    if (match.Success)
                    {
                        // Invariant culture so "12.5" parses the same whatever the machine's
                        // locale is.
                        if (DoubleExtensions.TryParse(match.Groups["X"].Value, NumberFormatInfo.InvariantInfo, out double xPos) &&
                            DoubleExtensions.TryParse(match.Groups["Y"].Value, NumberFormatInfo.InvariantInfo, out double yPos))
                        {
                            // In single-shot mode the loop ends after the first parsed position;
                            // lines that do not match keep it reading until a read times out.
                            keepGoing = false;
                            var pos = new Coordinate(xPos, yPos);
                            // A position equal to the last one is stored and reported only once.
                            if (!(pos.X.Equals(QueryResult.X) && pos.Y.Equals(QueryResult.Y)))
                            {
                                QueryResult = pos;
                                if (CoordinatesReported != null)
                                {
                                    // Invoke blocks this worker until the handlers have run on the
                                    // UI thread.
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        CoordinatesReported(this, new EventArgs<Coordinate>(QueryResult));
                                    });
                                }
                            }
                            // If we got here and we're supposed to keep repeating, wait 1/10th of a second the send for the next position
                            if (_repeating)
                            {
                                // Waiting on the token's handle lets a cancel cut the 100 ms pause
                                // short, and a cancel then ends the loop.
                                if (token.WaitHandle.WaitOne(100)) { break; } // wait 1/10th of a second
                                SendCommand(stream, "#GetXY");
                            }
                        }
                    }
                } while (keepGoing || _repeating);
            }
            catch (Exception ex)
            {
                OperationException = ex;
                Logger.LogException(ex);
            }
            finally
            {
                LogDebugMessage("Disconnecting...");
                // Going from true to false resets ConnectedEvent, so after a connected session
                // ends it is no longer signalled.
                IsConnected = false;
                try { stream?.Close(); }
                catch (Exception) { /* Prevent exception */ }
                // Client is always assigned here, because every failure in the first try block
                // returns before this block.
                try { client.Close(); }
                catch (Exception) { /* Prevent exception */ }
            }
        }

        /// <summary>
        /// Returns QueryResult so the Task&lt;Coordinate&gt; result is the last position, or
        /// InvalidCoordinate on failure.
        /// </summary>
        private static Coordinate QueryCoordinates(object state)
        {
            var task = (QueryCoordinatesTask) state;
            task.QueryCoordinates();
            return task.QueryResult;
        }

        #endregion
        #region --- Public Functions ---

        /// <summary>
        /// Repeating is the default, so the caller must cancel it or let a read time out to end it.
        /// </summary>
        public static QueryCoordinatesTask Create(ChannelInfo channelInfo, bool repeating = true)
        {
            var query = new QueryCoordinatesTask(channelInfo, repeating);
            query.Task = Task<Coordinate>.Factory.StartNew(QueryCoordinates, query, query.CancelToken.Token);
            return query;
        }

        public static QueryCoordinatesTask Create(Plotter plotter, bool repeating = true)
        {
            return Create(plotter.ConnectionInfo.ChannelInfo, repeating);
        }

        /// <summary>
        /// Blocks the calling thread. Because QueryCoordinates catches its own errors, a failure
        /// shows as InvalidCoordinate rather than as an exception.
        /// </summary>
        public static Coordinate GetCoords(ChannelInfo channelInfo)
        {
            var query = Create(channelInfo, false);
            query.Task.Wait();
            return query.Task.Result;
        }

        public static Coordinate GetCoords(Plotter plotter)
        {
            return GetCoords(plotter.ConnectionInfo.ChannelInfo);
        }

        #endregion
    }

}
