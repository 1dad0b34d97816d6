using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Nesting.SimpleNester
{
    /// <summary>
    /// Each item given to the nester mapped to the item as placed, and the bounds of the layout.
    /// </summary>
    public class SimpleNesterResult<T>
    {
        public SimpleNesterResult(IDictionary<Nestable<T>, Nestable<T>> results, RectangularBounds bounds)
        {
            Results = new ReadOnlyDictionary<Nestable<T>, Nestable<T>>(results);
            Bounds = bounds;
        }

        public ReadOnlyDictionary<Nestable<T>, Nestable<T>> Results { get; }

        public RectangularBounds Bounds { get; }
    }
}
