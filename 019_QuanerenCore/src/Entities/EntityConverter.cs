/*
 * Base for converters that turn one entity into a sequence of entities, with subclasses supplying
 * the acceptance test and the conversion.
 */
namespace Quaneren.Core.Entities
{
    public abstract class EntityConverter : IEntityConverter
    {
        public abstract bool CanConvert(Entity ent);

        protected abstract System.Collections.Generic.IEnumerable<Entity> ConvertCore(Entity ent);

        /// <summary>
        /// Being an iterator, Convert calls ConvertCore only once its result is enumerated, and
        /// again on each new enumeration.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Entity> Convert(Entity ent)
        {
            foreach (Entity b in ConvertCore(ent))
            {
                yield return b;
            }
        }

        protected virtual bool OnlyConvertsGeometry
        {
            get
            {
                return true;
            }
        }
    }
}
