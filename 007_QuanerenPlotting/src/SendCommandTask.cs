/*
 * Sends one command without reading a reply: with ParseResponse false, SendQuery connects, writes
 * the command and disconnects. The static SendCommand overloads build the task, run SendQuery on a
 * thread-pool task and return the task object itself, so results come from its OperationException.
 */
using System.Threading.Tasks;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Plotting.Info;

namespace Quaneren.Plotting
{
    /// <summary>
    /// Sends a command to the plotter.
    /// </summary>
    public sealed class SendCommandTask : QueryTask<NoResponseResult>
    {
        private readonly string _command;
        private readonly string _arguments;

        public SendCommandTask(ChannelInfo info, string command, string arguments = null) : base(info)
        {
            _command = command;
            _arguments = arguments;
        }

        public SendCommandTask(CallabexTableController tableController, string command, string arguments = null) : base(tableController)
        {
            _command = command;
            _arguments = arguments;
        }

        protected override string LogTag { get { return "[Send Command] "; } }

        /// <summary>
        /// Null arguments still leave a trailing space, so command "X" goes out as "X " plus CRLF.
        /// </summary>
        protected override string QueryCommand { get { return _command + " " + _arguments; } }
        protected override string EndQueryCommand { get { return string.Empty; } }
        protected override string QueryNotSupportedResponse { get { return "'" + _command + "' not found"; } }

        protected override bool ParseMultipleResults { get { return false; } }
        protected override bool ParseResponse { get { return false; } }

        /// <summary>
        /// Adapter matching the state-taking StartNew overload; the passed task is returned so the
        /// caller gets it back.
        /// </summary>
        private static SendCommandTask SendCommand(object state)
        {
            var task = (SendCommandTask)state;
            task.SendQuery();
            return task;
        }

        //Creates and runs a SendCommandTask async
        //Callers need to check the OperationException object to determine result and QueryResult for query result
        public static Task<SendCommandTask> SendCommand(ChannelInfo channelInfo, string command, string arguments = null)
        {
            var task = new SendCommandTask(channelInfo, command, arguments);
            // Passing the task's own token means a cancel before scheduling skips SendQuery and
            // the returned Task ends cancelled.
            return Task.Factory.StartNew(SendCommand, task, task.CancelToken.Token);
        }

        public static Task<SendCommandTask> SendCommand(CallabexTableController tableController, string command, string arguments = null)
        {
            var task = new SendCommandTask(tableController, command, arguments);
            return Task.Factory.StartNew(SendCommand, task, task.CancelToken.Token);
        }
    }
}
