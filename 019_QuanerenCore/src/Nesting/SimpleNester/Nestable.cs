using System;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Nesting.SimpleNester
{
    /// <summary>
    /// An item the simple nester can place: a value with bounds that can be moved.
    /// </summary>
    public abstract class Nestable<T>
    {
        protected Nestable(T value)
        {
            Value = value;
        }

        public T Value { get; }

        /// <summary>
        /// The item's bounds where it stands now.
        /// </summary>
        public abstract RectangularBounds GetBounds();

        /// <summary>
        /// The item moved by the offset and, when a group is given, put in that group.
        /// </summary>
        public abstract Nestable<T> Place(Point2d offset, Guid? group);
    }
}
