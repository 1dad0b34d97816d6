using System;
using Quaneren.Core.IO;

namespace Quaneren.Common.UI
{
    /// <summary>
    /// Provides data for the named pipe client events of the <see cref="NamedPipeClientView"/> control.
    /// </summary>
    public class NamedPipeClientEventArgs : EventArgs
    {
        //=====================================================================
        // Constructor

        /// <summary>
        /// Constructs an instance of the event data.
        /// </summary>
        /// <param name="pipe">The pipe that was clicked.</param>
        /// <exception cref="ArgumentNullException"><paramref name="pipe"/> is <see langword="null"/>.</exception>
        public NamedPipeClientEventArgs(NamedPipeClient pipe)
        {
            // The null check runs here so every handler can read Pipe without testing it; since
            // the property has no setter, the pipe stays fixed for the lifetime of the event data
            // and a null pipe fails at construction rather than in a handler.
            Pipe = pipe ?? throw new ArgumentNullException(nameof(pipe));
        }

        //=====================================================================
        // Properties

        /// <summary>
        /// Gets the pipe that was clicked, allowing access to properties of the pipe client.
        /// </summary>
        public NamedPipeClient Pipe { get; }
    }
}
