using System;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// Event data used for <see cref="NamedPipeServer.RequestToTerminateApplicationPipeServer"/>.
    /// </summary>
    public class TerminateHostProcessArgs : EventArgs
    {
        /// <summary>
        /// Whether to create a backup of the database.
        /// </summary>
        /// <param name="isCreatingBackup">Create a backup of the database.</param>
        public TerminateHostProcessArgs(bool isCreatingBackup)
        {
            // The flag tells handlers whether to back up the database before terminating the host
            // process.
            IsCreatingBackup = isCreatingBackup;
        }

        /// <summary>Gets a value indicating whether a backup should be created of the database.</summary>
        /// <value>A value indicating whether a backup should be created of the database.</value>
        public bool IsCreatingBackup { get; }
    }
}
