/*
 * Queries the controller for the log levels it supports, using the base QueryTask with this
 * command, end marker and not-supported reply. Create builds the task and runs SendQuery on a
 * thread-pool task, which completes with the task itself.
 */
using System.Threading.Tasks;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Plotting.Info;

namespace Quaneren.Plotting
{
	public sealed class QueryAvailableLogLevelsTask : QueryTask<QueryAvailableLogLevelsResult>
	{
		public QueryAvailableLogLevelsTask(CallabexTableController tableController)
			: base(tableController)
		{}
		
		protected override string LogTag { get { return "[QueryAvailableLogLevels] "; } }
		
		protected override string QueryCommand { get { return "get_available_log_levels"; } }
		
		protected override string EndQueryCommand { get { return "END_AVAILABLE_LOG_LEVELS"; } }
		
		protected override string QueryNotSupportedResponse { get { return "'get_available_log_levels' not found"; } }
		
		static QueryAvailableLogLevelsTask QueryAvailableLogLevels(object state)
		{
			var task = (QueryAvailableLogLevelsTask)state;
			task.SendQuery();
			return task;
		}
		
		public static Task<QueryAvailableLogLevelsTask> Create(CallabexTableController tableController)
		{
			var task = new QueryAvailableLogLevelsTask(tableController);
			// Passing the task's own cancel token means the query never starts if that token is
			// cancelled before scheduling.
			return Task.Factory.StartNew(QueryAvailableLogLevels, task, task.CancelToken.Token);
		}
	}
}
