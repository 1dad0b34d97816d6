/*
 * Adapts QueryTask to the controller-settings query by supplying its command, end marker, log tag
 * and not-supported reply. The base class sends the command and parses the reply. Both Create
 * overloads run SendQuery on a pool task and return the instance, so the caller reads QueryResult
 * from it. The parameterless constructor is used by QueryControllerSettingsMonitor, which calls
 * only the parser.
 */
using System.Threading.Tasks;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Plotting.Info;

namespace Quaneren.Plotting
{
    public class QueryControllerSettingsTask : QueryTask<QueryControllerSettingsResult>
    {
        #region --- Properties ---

        protected override string LogTag { get { return "[QueryControllerSettings] "; } }

        protected override string QueryCommand { get { return "QUERY_CONTROLLER_SETTINGS"; } }

        protected override string EndQueryCommand { get { return "END_QUERY_CONTROLLER_SETTINGS"; } }

        /// <summary>
        /// Given to the base class as the reply that means the controller does not know the query
        /// command.
        /// </summary>
        protected override string QueryNotSupportedResponse { get { return "'query_controller_settings' not found"; } }

        #endregion
        #region --- Constructor ---

        public QueryControllerSettingsTask(ChannelInfo channelInfo) : base(channelInfo)
        {
        }

        public QueryControllerSettingsTask(CallabexTableController tableController) : base(tableController)
        {
        }

        /// <summary>
        /// No channel or controller is set, so only ParseQueryMessage is used on this instance.
        /// </summary>
        internal QueryControllerSettingsTask()
        {
            // Used by QueryControllerSettingsMonitor
        }

        #endregion
        #region --- Query Task ---

        /// <summary>
        /// Returns the task object itself so its QueryResult is available from Task.Result.
        /// </summary>
        private static QueryControllerSettingsTask QueryControllerSettings(object state)
        {
            var task = (QueryControllerSettingsTask) state;
            task.SendQuery();
            return task;
        }

        #endregion
        #region Static Methods

        public static Task<QueryControllerSettingsTask> Create(ChannelInfo channelInfo)
        {
            var task = new QueryControllerSettingsTask(channelInfo);
            // Passing the instance's token means that a cancel made before the task starts stops
            // it from running, and the task ends as Canceled.
            return Task.Factory.StartNew(QueryControllerSettings, task, task.CancelToken.Token);
        }

        public static Task<QueryControllerSettingsTask> Create(CallabexTableController tableController)
        {
            var task = new QueryControllerSettingsTask(tableController);
            return Task.Factory.StartNew(QueryControllerSettings, task, task.CancelToken.Token);
        }

        #endregion
    }
}
