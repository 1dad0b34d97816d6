/*
 * Bundles a source object, a two-argument predicate and optional local data, stamped with the
 * local time of creation.
 */
using System;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public class MaterialLibraryServerApiFunction
    {
        public MaterialLibraryServerApiFunction(object source, Func<object, object, bool> function, object localData)
        {
            // Source and function are required, and null for either throws; local data may be
            // null.
            Source = source ?? throw new ArgumentNullException(nameof(source));
            Function = function ?? throw new ArgumentNullException(nameof(function));
            LocalData = localData;
            // Uses local time, not UTC.
            Timestamp = DateTime.Now;
        }


        public object Source { get; }

        public Func<object, object, bool> Function { get; }

        public object LocalData { get; }

        public DateTime Timestamp { get; }
    }
}
