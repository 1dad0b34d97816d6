/*
 * Read-only map from version number to the delegate that builds element content;
 * AtomicBuilder.BuildElement reads it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Quaneren.Core.Serialization
{
    public class AtomicElementBuilderDictionary<T> : ReadOnlyDictionary<int, AtomicElementBuilderMethod<T>>
    {
        public AtomicElementBuilderDictionary(IDictionary<int, AtomicElementBuilderMethod<T>> dictionary)
            : base(dictionary)
        {
        }
    }
}
