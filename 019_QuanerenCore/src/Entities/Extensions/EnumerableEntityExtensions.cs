using System.Collections.Generic;

namespace Quaneren.Core.Entities.Extensions
{
    /// <summary>
    /// Extensions methods for extending an IEnumerableEntity into an EntityCollection
    /// </summary>
    public static class EnumerableEntityExtensions
    {
        /// <summary>
        /// Wraps the sequence in a new EntityCollection.
        /// </summary>
        public static EntityCollection ToEntityCollection(this IEnumerable<Entity> entities)
        {
            return new EntityCollection(entities);
        }
    }
}
