/*
 * A read-only pair of entity collections named front and rear, stored exactly as passed to the
 * constructor with no null check or copy.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities
{
    public class SplitZEntityCollection
    {
        private readonly EntityCollection _front;
        private readonly EntityCollection _rear;

        public SplitZEntityCollection(EntityCollection front, EntityCollection rear)
        {
            _front = front;
            _rear = rear;
        }

        public EntityCollection Front => _front;

        public EntityCollection Rear => _rear;
    }
}
