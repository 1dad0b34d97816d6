using System.Collections.Generic;
using Quaneren.Core.Entities.Extensions;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// Converts entities to <see cref="PointEntity"/>s. If convert is applied to an entity that is not a <see cref="CircleEntity"/>,
    /// the point will have a <see cref="PointEntity.Radius"/> of 1, and a center of the original entity's Start.
    /// </summary>
    public class CircleToPointConverter : EntityConverter
    {
        public override bool CanConvert(Entity entity)
        {
            return entity is CircleEntity;
        }

        protected override IEnumerable<Entity> ConvertCore(Entity entity)
        {
            if (entity is CircleEntity circ)
            {
                // The circle's radius carries over as the point's radius.
                yield return new PointEntity(circ.Layer, circ.SecondaryLayers, circ.Center, 0,
                    new Mathematics.NonnegativeDouble(circ.Radius), "", circ.Order, circ.PersistentId, circ.PartTemplateId);
            }
            else
            {
                // Unreachable through CanConvert, which only accepts circles; direct callers get a
                // point at the start with radius 1.
                yield return new PointEntity(entity.Layer, entity.SecondaryLayers, entity.StartPoint(), 0,
                    new Mathematics.NonnegativeDouble(1), "", entity.Order, entity.PersistentId, entity.PartTemplateId);
            }
        }
    }
}
