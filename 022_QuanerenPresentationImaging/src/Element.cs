/*
 * Base for placed items with a fixed Location; With yields an element at another location.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Imaging
{
    public abstract class Element
    {
        protected Element(Point2d location)
        {
            Location = location;
        }
        public Point2d Location { get; }

        public abstract Element With(Point2d location);
    }
}
