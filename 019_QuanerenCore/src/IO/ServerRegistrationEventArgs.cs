using System;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// Event arguments for the <see cref="NamedPipeServer.RegistrationCompleted"/> event.
    /// </summary>
    public class ServerRegistrationEventArgs : EventArgs
    {
        /// <summary>
        /// Instantiates a new instance of the <see cref="ServerRegistrationEventArgs"/>.
        /// </summary>
        /// <param name="pipe"></param>
        public ServerRegistrationEventArgs(NamedPipeServer pipe)
        {
            // This is the server whose registration completed.
            Pipe = pipe;
        }

        /// <summary>
        /// The Pipe associated with the event.
        /// </summary>
        public NamedPipeServer Pipe { get; }
    }
}
