/*
 * Compares layers by Id for equality. Two nulls count as equal, and a null and a non-null count as
 * different.
 */
using System.Collections.Generic;

namespace Quaneren.Core
{
    internal class LayerComparer : IEqualityComparer<Layer>
    {
        public bool Equals(Layer x, Layer y)
        {
            return ReferenceEquals(x, y) || (!ReferenceEquals(x, null) && !ReferenceEquals(y, null) && x.Id == y.Id);
        }

        public int GetHashCode(Layer obj)
        {
            return obj.GetHashCode();
        }
    }
}
