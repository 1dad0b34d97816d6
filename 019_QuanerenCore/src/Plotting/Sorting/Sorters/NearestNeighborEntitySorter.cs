/*
 * Greedy nearest-neighbour ordering: from the current position it keeps picking the unsorted
 * entity whose entry point is closest, appends it and moves the position to where that entity
 * leaves off. Continuous entities are entered at Start and left at End; discrete entities are
 * entered and left at Center. When reversal is allowed, a continuous entity whose End is strictly
 * closer than every entry point is emitted as a reversed clone instead.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;


using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Plotting.Sorting.Sorters
{
    /// <summary>
    /// Provides functions to order a group of entities by repeatedly taking the one nearest the current position
    /// </summary>
    public static class NearestNeighborEntitySorter
    {
        /// <summary>
        /// Consumes unsortedGroup, removing each chosen entity from the caller's list, and writes
        /// the final position back through currentPosition so calls can be chained.
        /// </summary>
        public static IEnumerable<Entity> SortEntities(List<Entity> unsortedGroup, SortingOptions sortingOptions, ref Point2d currentPosition)
        {
            var sortedEntities = new List<Entity>();

            while (unsortedGroup.Any())
            {
                (var nearestEntity, var reversedEntity) = GetNearestEntity(unsortedGroup, sortingOptions, currentPosition);
                if (nearestEntity is null)
                {
                    // Reached when nothing left is continuous or discrete, since their distance
                    // stays infinite and never beats the initial minimum; those entities are then
                    // appended in their existing order.
                    break;
                }
                if (reversedEntity is null)
                {
                    sortedEntities.Add(nearestEntity);
                    unsortedGroup.Remove(nearestEntity);

                    switch (nearestEntity)
                    {
                        case ContinuousEntity continuousEntity:
                            currentPosition = continuousEntity.End;
                            break;
                        case DiscreteEntity discreteEntity:
                            currentPosition = discreteEntity.Center;
                            break;
                    }
                }
                else
                {
                    //add the reversed
                    sortedEntities.Add(reversedEntity);
                    // Here nearestEntity is the original set at 287, not the clone, so this
                    // removes it from the pool.
                    unsortedGroup.Remove(nearestEntity);
                    currentPosition = reversedEntity.End;
                }

            }

            if (unsortedGroup.Any())
            {
                sortedEntities.AddRange(unsortedGroup);
            }

            return sortedEntities;
        }

        private static (Entity nearestEntity, ContinuousEntity reversedEntity) GetNearestEntity(IReadOnlyCollection<Entity> entities,
            SortingOptions sortingOptions,
            Point2d currentPosition)
        {

            double minDistance = double.PositiveInfinity;
            Entity closestEntity = null;
            ContinuousEntity reverseEntity = null;

            foreach (var entity in entities)
            {
                double distanceTo = double.PositiveInfinity;
                switch (entity)
                {
                    case ContinuousEntity continuousEntity:
                        distanceTo = continuousEntity.Start.DistanceTo(currentPosition);
                        break;
                    case DiscreteEntity discreteEntity:
                        distanceTo = discreteEntity.Center.DistanceTo(currentPosition);
                        break;
                }
                // The strict comparison lets ties keep the first entity in list order.
                if (distanceTo < minDistance)
                {
                    minDistance = distanceTo;
                    closestEntity = entity;
                }
            }

            // Example: at (0,0), a line from (5,0) to (1,0) has start distance 5 and end distance
            // 1, so it is taken reversed unless some entry point lies closer than 1.
            if (sortingOptions.ElementOptimization == ElementOptimization.AllowReversal)
            {
                //go again and take the end points into account
                foreach (var entity in entities)
                {
                    switch (entity)
                    {
                        case ContinuousEntity continuousEntity:
                            double distanceTo = continuousEntity.End.DistanceTo(currentPosition);
                            if (distanceTo < minDistance)
                            {
                                minDistance = distanceTo;
                                reverseEntity = continuousEntity;
                            }
                            break;
                    }
                }

                //If it's reverse then grab distance and add that entity to the reverse entity
                if (reverseEntity != null)
                {
                    closestEntity = reverseEntity;
                    // Only the clone is reversed for output; closestEntity keeps the original so
                    // the caller can remove it.
                    reverseEntity = reverseEntity.Clone() as ContinuousEntity;
                    reverseEntity.ReverseEntity();
                }
            }

            return (closestEntity, reverseEntity);
        }
    }
}
