/*
 * Sends an arbitrary command given by the caller through QueryTask and keeps the whole reply as
 * one result. There is no end marker, and ParseMultipleResults is false, so embedded line breaks
 * stay in the single result. The not-supported reply is built from the command text. Both Create
 * overloads run SendQuery on a pool task and return the instance, so QueryResult is read from
 * Task.Result.
 */
using System.Threading.Tasks;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Plotting.Info;

namespace Quaneren.Plotting
{
    public sealed class QuerySinglePropertyTask : QueryTask<QuerySinglePropertyResult>
    {
        #region --- Constructor ---

        public QuerySinglePropertyTask(ChannelInfo channelInfo, string command) : base(channelInfo)
        {
            // The override is a get-only auto-property, so it can only be set here in the
            // constructor.
            QueryCommand = command;
        }

        public QuerySinglePropertyTask(CallabexTableController tableController, string command) : base(tableController)
        {
            QueryCommand = command;
        }

        #endregion
        #region --- Properties ---

        protected override string LogTag { get { return "[QuerySingleProperty] "; } }

        protected override string QueryCommand { get; }

        /// <summary>
        /// Empty because a single-property reply has no closing marker.
        /// </summary>
        protected override string EndQueryCommand { get { return string.Empty; } }

        /// <summary>
        /// For the command "get_x" this gives "'get_x' not found".
        /// </summary>
        protected override string QueryNotSupportedResponse { get { return "'" + QueryCommand + "' not found"; } }

        protected override bool ParseMultipleResults { get { return false; } } // This is how we will get the entire result regardless of embedded \r\n
        #endregion
        #region --- Query Task ---

        /// <summary>
        /// Returns the task object itself so its QueryResult is available from Task.Result.
        /// </summary>
        private static QuerySinglePropertyTask QueryProperty(object state)
        {
            var task = (QuerySinglePropertyTask) state;
            task.SendQuery();
            return task;
        }

        #endregion
        #region Static Methods

        public static Task<QuerySinglePropertyTask> Create(ChannelInfo channelInfo, string command)
        {
            var task = new QuerySinglePropertyTask(channelInfo, command);
            // Passing the instance's token means that a cancel made before the task starts stops
            // it from running, and the task ends as Canceled.
            return Task.Factory.StartNew(QueryProperty, task, task.CancelToken.Token);
        }

        public static Task<QuerySinglePropertyTask> Create(CallabexTableController tableController, string command)
        {
            var task = new QuerySinglePropertyTask(tableController, command);
            return Task.Factory.StartNew(QueryProperty, task, task.CancelToken.Token);
        }

        #endregion
    }
}
