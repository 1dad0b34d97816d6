/*
 * Gives a read-only snapshot of a sequence of entities. ToList copies the references, so later
 * changes to the source are not reflected.
 */
using Quaneren.Core.Entities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class EntityExtensions
    {
        public static ReadOnlyCollection<Entity> ToReadOnly(this IEnumerable<Entity> entities)
        {
            return entities.ToList().AsReadOnly();
        }
    }
}
