/*
 * A read-only pair of entity collections named top and bottom, stored exactly as passed to the
 * constructor with no null check or copy.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities
{
    public class SplitYEntityCollection
    {
        private readonly EntityCollection _top;
        private readonly EntityCollection _bottom;

        public SplitYEntityCollection(EntityCollection top, EntityCollection bottom)
        {
            _top = top;
            _bottom = bottom;
        }

        public EntityCollection Top => _top;

        public EntityCollection Bottom => _bottom;
    }
}
