/*
 * Base for converters: Convert streams the entities produced by a subclass's ConvertCore and,
 * while OnlyConvertsGeometry stays true (its default), copies the source entity's attributes onto
 * each one as it is yielded.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.Core
{
    public abstract class EntityConverter : IEntityConverter
    {
        public abstract bool CanConvert(Entity ent);

        protected abstract IEnumerable<Entity> ConvertCore(Entity ent);

        public IEnumerable<Entity> Convert(Entity ent)
        {
            foreach (Entity item in ConvertCore(ent))
            {
                if(OnlyConvertsGeometry) item.CopyEntityAttributesFrom(ent);
                yield return item;
            }
        }

        protected virtual bool OnlyConvertsGeometry
        {
            get { return true; }
        }
    }
}
