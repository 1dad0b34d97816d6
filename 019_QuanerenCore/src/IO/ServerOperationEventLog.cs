using Quaneren.Core.Logging;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// A Log of server events.
    /// </summary>
    public class ServerOperationEventLog : EventLog<ServerOperationEvent>
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerOperationEventLog"/> class.
        /// </summary>
        /// <param name="maximumCount">The maximum number of events to maintain.</param>
        public ServerOperationEventLog(int maximumCount) : base(maximumCount)
        {
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Adds the specified str.
        /// </summary>
        /// <param name="message">The str.</param>
        /// <param name="data">The data.</param>
        /// <param name="icon">The icon.</param>
        public void Add(string message, string data = null, ServerOperationEventIcon icon = ServerOperationEventIcon.None)
        {
            // The add is routed through EventLog.Add, so it runs on the UI thread.
            Add(new ServerOperationEvent(message, data, icon));
        }

        #endregion
    }
}
