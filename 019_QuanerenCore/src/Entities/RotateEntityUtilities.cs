using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities
{
    public static class RotateEntityUtilities
    {
        /// <summary>
        /// Returns the entity bounds depending on type.  Point entities will return the symmetrical
        /// point bounds radiating out from the point.  Other entities will return their normal bounds.
        /// </summary>
        public static RectangularBounds GetBounds(Entity entity)
        {
            var point = entity as PointEntity;
            if (point != null)
            {
                return point.GetPointBounds();
            }
            return entity.GetBounds();
        }

        /// <summary>
        /// Returns the bounds of a group of entities.  This is useful when trying to rotate a group of entities
        /// relative to a point.
        /// </summary>
        public static RectangularBounds GetBounds(IEnumerable<Entity> entities)
        {
            // Union of the bounds of each entity, with points taking their symmetric bounds, so a
            // rotation centre taken from it covers the whole group.
            return new RectangularBounds(entities.Select(GetBounds)); //the bounds of everything overall                                            
        }
    }
}
