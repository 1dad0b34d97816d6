/*
 * Holds the archive path and compression level that save tasks share, and refuses an unusable path
 * at construction.
 */
using System;
using System.IO.Compression;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Entities.Parts.TaskStates
{
    internal class SaveTaskState
    {
        private readonly String _archivePath;
        private readonly CompressionLevel _compressionLevel;

        public SaveTaskState(String archivePath, CompressionLevel compressionLevel)
        {
            // A null, empty or whitespace-only path such as "  " stops here: Debugger.Break
            // signals the debugger, then a NullReferenceException is thrown, so no instance ever
            // has a blank ArchivePath.
            if (String.IsNullOrWhiteSpace(archivePath))
            {
                System.Diagnostics.Debugger.Break();
                throw new NullReferenceException("A required dependency was null.");
            }

            _archivePath = archivePath;
            _compressionLevel = compressionLevel;
        }

        public String ArchivePath
        {
            get { return _archivePath; }
        }

        public CompressionLevel CompressionLevel
        {
            get { return _compressionLevel; }
        }
    }
}
