/*
 * Read-only map from version number to an AtomicObjectBuilderMethod delegate; it mirrors
 * AtomicElementBuilderDictionary.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Quaneren.Core.Serialization
{
    public class AtomicObjectBuilderDictionary<T> : ReadOnlyDictionary<int, AtomicObjectBuilderMethod<T>>
    {
        public AtomicObjectBuilderDictionary(IDictionary<int, AtomicObjectBuilderMethod<T>> dictionary)
            : base(dictionary)
        {
        }
    }
}
