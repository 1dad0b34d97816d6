/*
 * Watches an already open ActiveChannel for the reply to a machine-info query instead of opening
 * its own connection. ProcessIncomingMessage can pass the text between the start and end markers
 * to an optional log callback, then feeds the message to a QueryMachineInfoTask that only parses.
 * When the parser returns false, or parsing throws, QueryDone completes the processing block and
 * resolves QueryMachineInfoTaskSource. Callers wait on that source's Task, where null means
 * failure. Timeout exposes the parser's timeout.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Quaneren.Plotting.Channels;
using Quaneren.Plotting.Drivers;
using Quaneren.Plotting.Info;

namespace Quaneren.Plotting
{
    public class QueryInfoMonitor : ChannelMonitor
    {
        #region --- Fields ---

        private readonly Action<string> _logCallback;
        // Set before the base constructor links the channel, which may hand over a reply at once.
        private readonly QueryMachineInfoTask _query = new QueryMachineInfoTask();
        /// <summary>
        /// Resolved through QueryDone with the parsed result, or with null after an exception.
        /// </summary>
        public readonly TaskCompletionSource<QueryMachineInfoResult> QueryMachineInfoTaskSource = new TaskCompletionSource<QueryMachineInfoResult>();

        #endregion
        #region --- Constructor ---

        public QueryInfoMonitor(ActiveChannel channel, Action<string> logCallback = null) :
            base(channel, new Dictionary<string, Action<Match>>(), RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace, false)
        {
            _logCallback = logCallback;
        }

        #endregion
        #region --- Properties ---

        /// <summary>
        /// Forwards the parser's timeout so callers can bound their wait on the task source.
        /// </summary>
        public int Timeout => _query.Timeout;

        public QueryMachineInfoResult QueryResult => _query.QueryResult;

        #endregion
        #region --- Monitoring ---

        /// <summary>
        /// Completing the block first stops further messages from being processed before waiters
        /// are released.
        /// </summary>
        private void QueryDone(QueryMachineInfoResult result)
        {
            ProcessActionBlock.Complete();
            QueryMachineInfoTaskSource.SetResult(result);
        }

        protected override void ProcessIncomingMessage(string message)
        {
            if (IsDisposed || message.Length == 0) { return; }
            try
            {
                if (_logCallback != null)
                {
                    // For "QUERY_MACHINE_INFO\nX=1\nEND_QUERY_MACHINE_INFO", endIndex is 23 and
                    // startIndex goes from 0 to 18, so the logged text is "\nX=1\n".
                    var endIndex = message.IndexOf("END_QUERY_MACHINE_INFO", StringComparison.Ordinal);
                    if (endIndex < 0) { endIndex = message.Length; }
                    // The search is limited to text before endIndex because the start marker also
                    // appears inside "END_QUERY_MACHINE_INFO".
                    var startIndex = message.IndexOf("QUERY_MACHINE_INFO", 0, endIndex, StringComparison.Ordinal);
                    // With no start marker this becomes -18, and adding 18 below gives 0, so
                    // logging starts at the beginning.
                    if (startIndex < 0) { startIndex = -"QUERY_MACHINE_INFO".Length; }
                    startIndex += "QUERY_MACHINE_INFO".Length;
                    var log = message.Substring(startIndex, endIndex - startIndex);
                    _logCallback(log);
                }
                // A false return is taken to mean the reply is complete.
                if (!_query.ParseQueryMessage(message)) { QueryDone(QueryResult); }
            }
            catch (Exception ex)
            {
                ((System.Threading.Tasks.Dataflow.IDataflowBlock) ProcessActionBlock).Fault(ex);
                // The block was faulted just above, and the awaiting caller receives null.
                QueryDone(null);
            }
        }

        #endregion
    }
}
