/*
 * Edit callback that returns whether the collection changed, together with the resulting
 * collection.
 */
namespace Quaneren.Core.Entities
{
    public delegate (bool changed, EntityCollection newEntityCollection) MakeEntityCollectionChanges(EntityCollection collection);
}
