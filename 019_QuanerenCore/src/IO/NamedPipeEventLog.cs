using System.Linq;
using Quaneren.Core.Logging;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// A log of inter-product <see cref="NamedPipeBase"/> communication.
    /// </summary>
    public class NamedPipeEventLog : EventLog<NamedPipeEvent>
    {
        private readonly bool _messageDataMerging;

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeEventLog"/> class.
        /// </summary>
        /// <param name="maximumCount">The maximum number of events to maintain.</param>
        /// <param name="messageDataMerging">Whether to merge repeated message data.</param>
        public NamedPipeEventLog(int maximumCount, bool messageDataMerging = true) : base(maximumCount)
        {
            _messageDataMerging = messageDataMerging;
        }

        /// <summary>
        /// Adds the event to the collection.
        /// </summary>
        /// <param name="tEvent">The event to add.</param>
        protected override void AddCore(NamedPipeEvent tEvent)
        {
            // When an event repeats the last one's message, pipe, direction and icon, it replaces
            // that entry, so a burst shows up as one line holding the newest data.
            if (_messageDataMerging && Events.Any())
            {
                var lastEvent = Events.Last();

                if (string.CompareOrdinal(lastEvent.Message, tEvent.Message) == 0 && 
                    lastEvent.PipeName == tEvent.PipeName && 
                    lastEvent.Direction == tEvent.Direction && 
                    lastEvent.Icon == tEvent.Icon)
                {
                    // The merged entry takes the newest data and a new timestamp, if
                    // NamedPipeEvent sets one.
                    var repeatedData = new NamedPipeEvent(lastEvent.PipeName, lastEvent.Message, tEvent.Data, lastEvent.Direction, lastEvent.Icon);
                    // The last event is removed before base.AddCore reads Count, so a log left
                    // empty by this removal raises CountChanged again. The merged event is also
                    // redirected again.
                    Events.Remove(lastEvent);
                    base.AddCore(repeatedData);
                    return;
                }
            }

            base.AddCore(tEvent);
        }

        /// <summary>
        /// Adds the specified <see cref="NamedPipeBase"/> event.
        /// </summary>
        /// <param name="pipeName">Name of the named pipe.</param>
        /// <param name="message">The message.</param>
        /// <param name="data">The data associated with the message.</param>
        /// <param name="direction">The direction of the data.</param>
        /// <param name="icon">The icon to display with the event.</param>
        public void Add(string pipeName, string message, string data = null, NamedPipeEventDirection direction = NamedPipeEventDirection.None, NamedPipeEventIcon icon = NamedPipeEventIcon.Normal)
        {
            Add(new NamedPipeEvent(pipeName, message, data, direction, icon));
        }
    }
}
