using System;
using System.Globalization;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Timers;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Plotting.Info;

namespace Quaneren.Plotting
{
    //A query task which uses a TCP/IP NetworkStream for communications
    //Class T should be a model of QueryResultBase which will be filled with the information
    //the plotter responds with when executing the query command.
    public abstract class QueryTask<T> : QueryTaskBase where T : QueryResultBase
    {
        /// <summary>
        /// Stays null (default of T) when no line was parsed, when the query is cancelled or
        /// unsupported, or when reading fails before any result arrived.
        /// </summary>
        public T QueryResult { get; private set; }

        /// <summary>
        /// Set once any line has been accepted by QueryResult.ParseLine; the response timer and the
        /// unsupported-response check both depend on it.
        /// </summary>
        private bool _anyQueryResults;

        //Used to lazy discover the CallabexTableController.  It is needed after an unexpected failure
        //to determine the health of the TableController.
        private CallabexTableController _tableController;

        protected abstract string QueryCommand { get; } //The command sent to the receiver once connected
        protected abstract string EndQueryCommand { get; } //A response to the QUeryCommand indicating no more results
        protected abstract string QueryNotSupportedResponse { get; } //Indicates the QueryCommand isn't compatible with the receiver

        protected virtual void ProcessResponse(NetworkStream stream, CancellationToken token) { }

        protected virtual bool ParseMultipleResults { get { return true; } } //If return value is false, reading stops after the first result
        protected virtual bool ParseResponse { get { return true; } }

        public bool AnyQueryResults { get { return _anyQueryResults; } }

        protected QueryTask(ChannelInfo channelInfo) : base(channelInfo)
        {
        }

        /// <summary>
        /// Port 9023 is the table controller port; SendQuery skips the "batch_safe" preamble and
        /// runs the health check on failure only for this port.
        /// </summary>
        protected QueryTask(CallabexTableController tableController) : base(new TcpIPChannelInfo(tableController.IpAddressStr, 9023))
        {
            _tableController = tableController;
        }

        protected QueryTask()
        {
        }

        //Instance entry point for establishing connection and sending query
        public void SendQuery()
        {
            TcpClient client = null;
            NetworkStream stream = null;
            // The token is captured once, so replacing CancelToken later does not affect a query
            // already running.
            var currCancelToken = CancelToken.Token;
            var tcpChannel = ChannelInfo as TcpIPChannelInfo;
            // Only TCP channels are supported; any other channel returns without error and leaves
            // OperationException unset.
            if (tcpChannel == null) return;

            try
            {
                // Reset so a reused task does not report results from an earlier run.
                QueryResult = default(T);
                _anyQueryResults = false;
                LogDebugMessage("Connecting to: " + tcpChannel.Address);
                client = new TcpClient(tcpChannel.Address, tcpChannel.Port);

                // Exit now if operation was cancelled
                if (currCancelToken.IsCancellationRequested)
                {
                    client.Close();
                    return;
                }

                stream = client.GetStream();
                stream.ReadTimeout = Timeout;

                LogDebugMessage("Sending Query...");
                // Every port other than the controller port gets "batch_safe" before the query
                // command.
                if (tcpChannel.Port != 9023)
                    SendCommand(stream, "batch_safe");

                SendCommand(stream, QueryCommand);
                // Tasks that send without a reply, such as SendCommandTask, stop here and never
                // start the response timer.
                if (ParseResponse)
                {
                    System.Timers.Timer timer = null;
                    try
                    {
                        LogDebugMessage("Getting Response...");
                        string message;

                        // Establish a timer to clean up if the plotter doesn't give a response to the query
                        timer = new System.Timers.Timer(Timeout * 5);
                        timer.AutoReset = false;
                        // The timer only cancels when nothing was parsed; once a result arrives, a
                        // slow tail of the reply is allowed to finish.
                        timer.Elapsed += (s, e) =>
                        {
                            if (!_anyQueryResults)
                            {
                                LogDebugMessage("No response in expected time");
                                OperationException = new TimeoutException(String.Format(CultureInfo.InvariantCulture,
                                    Properties.Resources.UnableToConnectToPort, tcpChannel.Address, tcpChannel.Port));
                                CancelToken.Cancel();
                            }
                        };
                        // The window is five read timeouts, for example 700 ms times 5 gives 3.5 s
                        // with the default Timeout.
                        timer.Enabled = true;

                        do
                        {
                            // Checked before each read, so a single-result query does not wait on
                            // another read after its first parsed line.
                            if (_anyQueryResults && !ParseMultipleResults) break;
                            // A null result means cancellation, which also ends the loop.
                            message = ReadMessage(stream, false);
                        } while (message != null && ParseQueryMessage(message));

                        // It's possible that the time out didn't occur but there's no point in
                        // keeping the timer around once the results are in
                        timer.Enabled = false;
                        timer.Dispose();

                        // No results means we should return nothing as this is the error condition default
                        if (!_anyQueryResults || currCancelToken.IsCancellationRequested)
                            QueryResult = default(T);

                        // Runs even when QueryResult has been cleared, so overrides must allow a
                        // null result.
                        ProcessResponse(stream, currCancelToken);
                    }
                    catch (Exception ex)
                    {
                        if (timer != null)
                        {
                            timer.Enabled = false;
                            timer.Dispose();
                        }
                        // A failure after partial results is reported to the caller, while a
                        // failure before any result only leaves QueryResult null and
                        // OperationException unset.
                        if (_anyQueryResults)
                        {
                            OperationException = ex;
                        }
                        else
                        {
                            QueryResult = default(T);
                        }
                    }
                }
            }
            catch (SocketException ex)
            {
                OperationException = ex;

                // override communications error message
                if (ex.SocketErrorCode == SocketError.ConnectionRefused)
                    OperationException = new Exception(ex.Message + "\r" + Properties.Resources.TableControllerIsNotHealthy);
            }
            catch (Exception ex)
            {
                // The later health check may replace this exception with a clearer message.
                OperationException = ex;

                // If operation was NOT cancelled and the controller port is in use then do additional Table Controller health
                // queries in order to better diagnose/report failures
                if (!currCancelToken.IsCancellationRequested && tcpChannel.Port == 9023)
                {
                    // A controller passed to the constructor skips discovery; otherwise it is
                    // found on the network and cached for later failures.
                    if (_tableController == null)
                        _tableController = CallabexDiscoveryHelpers.FindCallabexDevice<CallabexTableController>(tcpChannel.Address, CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexTableController, currCancelToken);

                    if (!currCancelToken.IsCancellationRequested && _tableController != null)
                    {
                        var healthStatus = _tableController.QueryDeviceHealthStatus(currCancelToken);
                        // uint.MaxValue and 0 are not reported as unhealthy; any other status
                        // replaces the original exception.
                        if (!currCancelToken.IsCancellationRequested && healthStatus != uint.MaxValue && healthStatus != 0)
                            OperationException = new Exception(Properties.Resources.TableControllerIsNotHealthy);
                    }
                }
            }

            LogDebugMessage("Disconnecting...");
            // Close failures are swallowed so that cleanup never hides the real
            // OperationException.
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

        //Parses all TCP/IP responses to a query
        //Returns true if more lines to parse, false if the end of the query was seen or the query isn't supported
        internal bool ParseQueryMessage(string message)
        {
            // Special case: the receiver reports that the query isn't supported
            if (!_anyQueryResults && NotSupported(message))
            {
                QueryResult = default(T);
                LogDebugMessage("MessageReceived: " + message);
                return false;
            }

            // Process the result message to extract query information
            var messages = SplitMessage(message);
            foreach (var msg in messages)
            {
                // Empty pieces come from blank lines or a trailing newline.
                if (msg.Length == 0) continue;
                LogDebugMessage("MessageReceived: " + msg);

                // Check for end of query on a line-by-line basis otherwise an appended query result will be missed
                if (IsEndOfQuery(msg))
                {
                    // An end marker before any result means the query had nothing to return.
                    if (!_anyQueryResults)
                        QueryResult = default(T);
                    return false;
                }

                // The message should be a programming result which is of the QueryResult type
                if (QueryResult == null)
                {
                    // T is created by reflection on its first result line, so every result type
                    // needs a public parameterless constructor.
                    var constructor = typeof(T).GetConstructor(new Type[] { });
                    if (constructor == null || constructor.DeclaringType == null)
                    {
                        throw new InvalidOperationException("Failed to create new query result.  Missing default constructor.");
                    }
                    QueryResult = (T)constructor.Invoke(new object[] { });
                }

                // Lines that ParseLine rejects are ignored and do not count as results.
                if (QueryResult.ParseLine(msg))
                    _anyQueryResults = true;
            }

            return true;
        }

        // Parses a float response from a Platform Operations query
        protected double ParseFloatMessage(string command, string message)
        {
            // An empty reply or a parameter error gives NaN instead of an exception.
            if (string.IsNullOrWhiteSpace(message) || message.Contains("Parameter Error:"))
            {
                if (message != null)
                {
                    LogDebugMessage(message);
                }
                return double.NaN;
            }
            try
            {
                var messages = SplitMessage(message);
                foreach (var msg in messages)
                {
                    if (msg.Length == 0) continue;
                    var plMsg = msg;
                    // The device may echo the command; the echo is removed before parsing.
                    if (msg.StartsWith(command))
                    {
                        plMsg = msg.Substring(command.Length).Trim();
                    }
                    // Only values with a decimal point are accepted, so an echoed integer or word
                    // is skipped; for example "12.500" parses as 12.5.
                    if (plMsg.IndexOf('.') >= 0)
                        return double.Parse(plMsg, NumberStyles.Float, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
            }
            return double.NaN;
        }

        protected double QueryFloatFlashParameter(NetworkStream stream, int parameterNumber)
        {
            // The command ends with "NL" and SendCommand terminates each command with "\r\n"
            var getCmd = string.Format(CultureInfo.InvariantCulture, "{0} get_float f. NL", parameterNumber);
            // Reads with a sleep because the reply to a parameter read may arrive in several
            // pieces.
            SendCommand(stream, getCmd);
            var message = ReadMessage(stream, true);
            double result = double.NaN;
            if (message != null)
            {
                result = ParseFloatMessage(getCmd, message);
            }

            LogDebugMessage(string.Format(CultureInfo.InvariantCulture, "Got float({0}): {1}", parameterNumber, result));
            return result;
        }

        private static string[] SplitMessage(string message)
        {
            // Handle differing/alternate line terminations and split on newline
            message = message.Replace("\r\n", "\n");
            message = message.Replace('\r', '\n');
            return message.Split('\n');
        }

        private bool IsEndOfQuery(string input)
        {
            // The comparison is exact after trimming and is done per line.
            return input.Trim().Equals(EndQueryCommand);
        }

        private bool NotSupported(string input)
        {
            return input.Trim().Contains(QueryNotSupportedResponse);
        }
    }
}
