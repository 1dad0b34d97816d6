/*
 * Holds the state passed to the backup task: source path, destination path and the cancellation
 * token exposed through ICancellableState. All values are fixed at construction.
 */
using System;
using System.Threading;
using Quaneren.Presentation.Core;

namespace Quaneren.Common.UI.LibraryFramework
{
    public class BackupTaskState :
        // ReSharper disable once RedundantExtendsListEntry
        ICancellableState
    {
        public BackupTaskState(string sourceFile, string destinationFile, CancellationToken cancellationToken)
        {
            // A null, empty or whitespace-only path in either argument throws ArgumentException;
            // the token itself is not checked.
            if (string.IsNullOrWhiteSpace(sourceFile) || string.IsNullOrWhiteSpace(destinationFile))
            {
                throw new ArgumentException("A required dependency was null or empty.");
            }

            SourceFile = sourceFile;
            DestinationFile = destinationFile;
            CancellationToken = cancellationToken;
        }

        public string SourceFile { get; }

        public string DestinationFile { get; }

        public CancellationToken CancellationToken { get; }
    }
}
