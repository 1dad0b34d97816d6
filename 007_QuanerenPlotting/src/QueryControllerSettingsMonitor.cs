/*
 * Watches an already open ActiveChannel for the reply to a controller-settings query instead of
 * opening its own connection. Each message reaches ProcessIncomingMessage, which can pass the text
 * between the start and end markers to an optional log callback and then feeds the message to a
 * QueryControllerSettingsTask used only as a parser. Once the parser returns false, or parsing
 * throws, QueryDone completes the processing block and resolves QueryControllerSettingsTaskSource.
 * Callers wait on that source's Task; a null result means parsing failed.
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
    public class QueryControllerSettingsMonitor : ChannelMonitor
    {
        #region --- Fields ---

        private readonly Action<string> _logCallback;
        private readonly QueryControllerSettingsTask _query = new QueryControllerSettingsTask();
        /// <summary>
        /// Resolved through QueryDone with the parsed result, or with null after an exception.
        /// </summary>
        public readonly TaskCompletionSource<QueryControllerSettingsResult> QueryControllerSettingsTaskSource = new TaskCompletionSource<QueryControllerSettingsResult>();

        #endregion
        #region --- Constructor ---

        public QueryControllerSettingsMonitor(ActiveChannel channel, Action<string> logCallback = null) :
            base(channel, new Dictionary<string, Action<Match>>(), RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace, false)
        {
            _logCallback = logCallback;
        }

        #endregion
        #region --- Properties ---

        public QueryControllerSettingsResult QueryResult => _query.QueryResult;

        #endregion
        #region --- Monitoring ---

        /// <summary>
        /// Completing the block first stops further messages from being processed before waiters
        /// are released.
        /// </summary>
        private void QueryDone(QueryControllerSettingsResult result)
        {
            ProcessActionBlock.Complete();
            QueryControllerSettingsTaskSource.SetResult(result);
        }

        protected override void ProcessIncomingMessage(string message)
        {
            if (IsDisposed || message.Length == 0) { return; }
            try
            {
                if (_logCallback != null)
                {
                    // Finds the text to log. For
                    // "QUERY_CONTROLLER_SETTINGS\nA=1\nEND_QUERY_CONTROLLER_SETTINGS", endIndex is
                    // 30 and startIndex goes from 0 to 25, giving "\nA=1\n". With no end marker
                    // the text runs to the end of the message.
                    var endIndex = message.IndexOf("END_QUERY_CONTROLLER_SETTINGS", StringComparison.Ordinal);
                    if (endIndex < 0) { endIndex = message.Length; }
                    // The search stops at endIndex because the start marker also appears inside
                    // "END_QUERY_CONTROLLER_SETTINGS".
                    var startIndex = message.IndexOf("QUERY_CONTROLLER_SETTINGS", 0, endIndex, StringComparison.Ordinal);
                    // With no start marker this becomes -25, and adding 25 below gives 0, so
                    // logging starts at the beginning.
                    if (startIndex < 0) { startIndex = -"QUERY_CONTROLLER_SETTINGS".Length; }
                    startIndex += "QUERY_CONTROLLER_SETTINGS".Length;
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
