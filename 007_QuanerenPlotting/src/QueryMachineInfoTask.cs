/*
 * Runs the machine-info query through QueryTask. In ProcessResponse it then reads further flash
 * parameters on the same stream for data the main reply leaves out: the lower table bounds when
 * full table size is not supported, and optionally up to four tool-offset pairs. Progress is
 * reported as numbered QueryInfoEvent calls, from 2 up to at most 12, on the WPF dispatcher.
 * GetNumberOfEvents lets a caller size a progress bar in advance. Cancellation is checked between
 * tool-offset pairs and discards all offsets. Create attaches the optional progress handler before
 * starting the task, so no event is missed.
 */
using System;
using Quaneren.Core.Geometry;
using Quaneren.Core.Logging;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Mathematics;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Properties;

namespace Quaneren.Plotting
{
    public sealed class QueryMachineInfoTask : QueryTask<QueryMachineInfoResult>
    {
        #region --- Fields ---

        /// <summary>
        /// Fixed at construction; the monitor-only constructor sets it to false.
        /// </summary>
        private readonly bool _queryToolOffsets;

        #endregion
        #region --- Constructor ---

        public QueryMachineInfoTask(ChannelInfo channelInfo, bool queryToolOffsets) : base(channelInfo)
        {
            _queryToolOffsets = queryToolOffsets;
        }

        public QueryMachineInfoTask(CallabexTableController tableController, bool queryToolOffsets) : base(tableController)
        {
            _queryToolOffsets = queryToolOffsets;
        }

        /// <summary>
        /// No channel or controller is set; QueryInfoMonitor uses this instance only to parse.
        /// </summary>
        internal QueryMachineInfoTask()
        {
            // Used by QueryInfoMonitor
            _queryToolOffsets = false;
        }

        #endregion
        #region --- Properties ---

        protected override string LogTag { get { return "[QueryMachineInfo] "; } }

        protected override string QueryCommand { get { return "QUERY_MACHINE_INFO"; } }

        protected override string EndQueryCommand { get { return "END_QUERY_MACHINE_INFO"; } }

        protected override string QueryNotSupportedResponse { get { return "'query_machine_info' not found"; } }

        #endregion
        #region --- Event Info ---

        public event EventHandler<EventArgs<int>> QueryInfoEvent;

        /// <summary>
        /// Number of progress events a caller can expect, for sizing a progress bar: 2 for a
        /// CALLABEXTable, 4 without tool offsets, 12 with them.
        /// </summary>
        public static int GetNumberOfEvents(bool isCallabexTable, bool queryToolOffsets)
        {
            if (isCallabexTable) { return 2; }
            if (!queryToolOffsets) { return 4; }
            return 12;
        }

        public static int GetNumberOfEvents(ChannelInfo channelInfo, bool queryToolOffsets)
        {
            // CALLABEXTable Driver can be determined by port 9023
            var isCallabexTable = (channelInfo as TcpIPChannelInfo)?.Port == 9023;
            return GetNumberOfEvents(isCallabexTable, queryToolOffsets);
        }

        #endregion
        #region --- Events ---

        /// <summary>
        /// Invoke runs the handlers on the UI thread and blocks the query until they return.
        /// </summary>
        private void FireEvent(int eventNumber)
        {
            if (QueryInfoEvent != null)
            {
                System.Windows.Application.Current.Dispatcher?.Invoke(() =>
                {
                    QueryInfoEvent(this, new EventArgs<int>(eventNumber));
                });
            }
        }

        #endregion
        #region --- Additional Queries ---

        protected override void ProcessResponse(NetworkStream stream, CancellationToken token)
        {
            // Skips the follow-up reads when the main query produced nothing or failed.
            if ((QueryResult == null) || (OperationException != null)) { return; }
            FireEvent(2);

            if (!QueryResult.IsFullTableSizeSupported)
            {
                // We're not querying the full sized of the table
                LogDebugMessage("Querying Lower Bounds...");
                // Flash parameters 5 and 6 are read as the X and Y lower bounds; NaN is taken as a
                // failed read.
                var lowerBoundX = QueryFloatFlashParameter(stream, 5);
                FireEvent(3);
                var lowerBoundY = QueryFloatFlashParameter(stream, 6);
                // If either read fails, both bounds fall back to the defaults, never just one of
                // them.
                if (double.IsNaN(lowerBoundX) || double.IsNaN(lowerBoundY))
                {
                    QueryResult.ApplyDefaultLowerBounds();
                }
                else
                {
                    QueryResult.ApplyLowerBounds(lowerBoundX, lowerBoundY);
                }
                FireEvent(4);
            }

            // Tool offsets are read only when requested, not on a CALLABEX controller, when
            // supported and when not cancelled.
            if (_queryToolOffsets && !QueryResult.IsCallabexController && QueryResult.SupportsSmrtToolOffsets && !token.IsCancellationRequested)
            {
                // Query tool offsets
                LogDebugMessage("Querying Tool Offsets...");
                QueryResult.SetExtraTechToolOffsets(QueryToolOffsets(stream, token));
            }
        }

        /// <summary>
        /// Reads flash parameters as X/Y pairs: 84/85 into slot 0, 86/87 into slot 1, 88/89 into
        /// slot 2 when there is more than one steered head, and 90/91 into slot 3 when there is a
        /// drilling head. The array holds 8 entries, so slots 4 to 7 and any pair with a NaN read
        /// keep their default value. A cancel returns null and drops pairs already read.
        /// </summary>
        private Point2d[] QueryToolOffsets(NetworkStream stream, CancellationToken token)
        {
            if (token.IsCancellationRequested) { return null; }
            var value = QueryFloatFlashParameter(stream, 84);
            FireEvent(5);
            // If the first read fails, the whole offset query is abandoned and null is returned.
            if (double.IsNaN(value)) { return null; }

            var toolOffsets = new Point2d[8];
            var updateValue = QueryFloatFlashParameter(stream, 85);
            // Only the second value is checked, because the first was already rejected above if it
            // was NaN.
            if (!double.IsNaN(updateValue)) { toolOffsets[0] = new Point2d(value, updateValue); }
            FireEvent(6);
            if (token.IsCancellationRequested) { return null; }

            value = QueryFloatFlashParameter(stream, 86);
            FireEvent(7);
            updateValue = QueryFloatFlashParameter(stream, 87);
            if (!double.IsNaN(value) && !double.IsNaN(updateValue)) { toolOffsets[1] = new Point2d(value, updateValue); }
            FireEvent(8);

            // With a single steered head and no drilling head, the last event fired is 8.
            if (QueryResult.SteeredHeadCount > 1)
            {
                if (token.IsCancellationRequested) { return null; }
                value = QueryFloatFlashParameter(stream, 88);
                FireEvent(9);
                updateValue = QueryFloatFlashParameter(stream, 89);
                if (!double.IsNaN(value) && !double.IsNaN(updateValue)) { toolOffsets[2] = new Point2d(value, updateValue); }
                FireEvent(10);
            }

            if (QueryResult.DrillingHeadCount > 0)
            {
                if (token.IsCancellationRequested) { return null; }
                value = QueryFloatFlashParameter(stream, 90);
                FireEvent(11);
                updateValue = QueryFloatFlashParameter(stream, 91);
                if (!double.IsNaN(value) && !double.IsNaN(updateValue)) { toolOffsets[3] = new Point2d(value, updateValue); }
                FireEvent(12);
            }

            return toolOffsets;
        }

        #endregion
        #region --- Query Task ---

        /// <summary>
        /// Returns the task object so QueryResult and the tool offsets are available from
        /// Task.Result.
        /// </summary>
        private static QueryMachineInfoTask QueryMachineInfo(object state)
        {
            var task = (QueryMachineInfoTask) state;
            task.SendQuery();
            return task;
        }

        #endregion
        #region Static Methods

        public static Task<QueryMachineInfoTask> Create(ChannelInfo channelInfo, bool queryToolOffsets, EventHandler<EventArgs<int>> queryInfoEvent = null)
        {
            var task = new QueryMachineInfoTask(channelInfo, queryToolOffsets);
            // The handler is attached before StartNew, so it is in place before the first event
            // can fire.
            if (queryInfoEvent != null) { task.QueryInfoEvent += queryInfoEvent; }
            return Task.Factory.StartNew(QueryMachineInfo, task, task.CancelToken.Token);
        }

        public static Task<QueryMachineInfoTask> Create(CallabexTableController tableController, bool queryToolOffsets, EventHandler<EventArgs<int>> queryInfoEvent = null)
        {
            var task = new QueryMachineInfoTask(tableController, queryToolOffsets);
            if (queryInfoEvent != null) { task.QueryInfoEvent += queryInfoEvent; }
            return Task.Factory.StartNew(QueryMachineInfo, task, task.CancelToken.Token);
        }

        #endregion
    }
}
