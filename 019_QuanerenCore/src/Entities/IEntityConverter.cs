/*
 * Converts one Entity into a sequence of entities. CanConvert reports whether the converter
 * applies.
 */
using System.Collections.Generic;

namespace Quaneren.Core.Entities
{
    public interface IEntityConverter
    {
        IEnumerable<Entity> Convert(Entity ent);

        bool CanConvert(Entity ent);
    }
}
