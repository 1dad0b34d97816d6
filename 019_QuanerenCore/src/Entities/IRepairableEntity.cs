/*
 * Follows the Try pattern: it returns whether the repair succeeded and gives the ContinuousEntity
 * as an out value.
 */
namespace Quaneren.Core.Entities
{
    public interface IRepairableEntity
    {
        bool TryRepairEntity(out ContinuousEntity repairedEntity);
    }
}
