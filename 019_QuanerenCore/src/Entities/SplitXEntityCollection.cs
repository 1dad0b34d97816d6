/*
 * Holds the left and right entity collections that SplitX returns, stored as passed to the
 * constructor with no null check, and only readable afterwards.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities
{
    public class SplitXEntityCollection
    {
        private readonly EntityCollection _left;
        private readonly EntityCollection _right;

        public SplitXEntityCollection(EntityCollection left, EntityCollection right)
        {
            _left = left;
            _right = right;
        }

        public EntityCollection Left => _left;

        public EntityCollection Right => _right;
    }
}
