/*
 * Immutable record of a load attempt at a location: its status and an optional exception, which
 * defaults to null.
 */
using System;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public class MaterialLibraryArchiveLoadResult
    {
        public MaterialLibraryArchiveLoadResult(string location, MaterialLibraryArchiveLoadStatus status, Exception exception = null)
        {
            Location = location;
            Status = status;
            Exception = exception;
        }

        
        public string Location { get; }

        public MaterialLibraryArchiveLoadStatus Status { get; }

        public Exception Exception { get; }
    }
}
