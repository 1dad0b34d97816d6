/*
 * Holds the archive path and compression level for a save task. Both are checked once in the
 * constructor and are read-only after that.
 */
using System;
using System.Diagnostics;
using System.IO.Compression;

namespace Quaneren.Core.Nesting.MaterialLibrary.TaskStates
{
    internal class SaveTaskState
    {
        private readonly string _archivePath;
        private readonly CompressionLevel _compressionLevel;


        public SaveTaskState(string archivePath, CompressionLevel compressionLevel)
        {
            // Null, empty or whitespace-only paths are rejected. Debugger.Break stops in an
            // attached debugger before the exception is thrown.
            if (string.IsNullOrWhiteSpace(archivePath))
            {
                Debugger.Break();
                throw new NullReferenceException("A required dependency was null.");
            }

            _archivePath = archivePath;
            _compressionLevel = compressionLevel;
        }


        public string ArchivePath
        {
            get { return _archivePath; }
        }

        public CompressionLevel CompressionLevel
        {
            get { return _compressionLevel; }
        }
    }
}
