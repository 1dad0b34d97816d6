namespace Quaneren.Core.IO
{
    using System;

    /// <summary>
    /// Command for wpf control to save itself. The environment and win32 should implement this type of feature.
    /// </summary>
    public class SaveEnvironmentEventArgs : EventArgs
    {
        /// <summary>
        /// Handlers set this to true on success; if no handler runs, the client gets the failure
        /// reply.
        /// </summary>
        public bool IsSuccess { get; set; }
    }
}
