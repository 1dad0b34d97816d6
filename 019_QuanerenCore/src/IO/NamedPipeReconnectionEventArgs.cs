using System;
using System.IO.Pipes;
using System.Windows;
using Quaneren.Core.Properties;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// Event args for for when the <see cref="NamedPipeClient.ReconnectionRequested"/> event occurs.
    /// </summary>
    public class NamedPipeReconnectionEventArgs : EventArgs
    {
        /// <summary>Initializes a new instance of the <see cref="NamedPipeReconnectionEventArgs"/> class.</summary>
        /// <param name="pipeName">Name of the pipe.</param>
        /// <param name="waitTime">The wait time, in milliseconds.</param>
        public NamedPipeReconnectionEventArgs(string pipeName, int waitTime)
        {
            // WaitTime is in milliseconds.
            PipeName = pipeName;
            WaitTime = waitTime;
        }

        /// <summary>Gets the name of the pipe.</summary>
        /// <value>The name of the pipe.</value>
        public string PipeName { get; }

        /// <summary>Gets the wait time, in milliseconds.</summary>
        /// <value>The wait time, in milliseconds.</value>
        public int WaitTime { get; }
    }
}
