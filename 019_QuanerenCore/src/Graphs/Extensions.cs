using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting.Sorting;

namespace Quaneren.Core.Graphs
{
    /// <summary>
    /// Provides additional methods for types defined in this assembly.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Gets a continuous path combining the continuous entities provided if possible.
        /// </summary>
        /// <param name="pathEntities">The path entities to consider.</param>
        /// <param name="directionOptimization">Specifies the direction optimization to use when selecting how entities will be made continuous.</param>
        /// <returns>A continuous path combining the provided entities where possible.</returns>
        public static System.Collections.Generic.IEnumerable<ContinuousEntity> GetContinuousPath(this System.Collections.Generic.IEnumerable<ContinuousEntity> pathEntities, DirectionOptimization directionOptimization)
        {
            // An empty input is returned as it is rather than copied.
            var enumerable = pathEntities as IList<ContinuousEntity> ?? pathEntities.ToList();
            if (!enumerable.Any())
            {
                return enumerable;
            }

            // The first entity's start is used as the reference point for orienting a single
            // entity.
            return enumerable.GetContinuousPath(enumerable.First().Start, directionOptimization);
        }

        /// <summary>
        /// Gets a continuous path combining the continuous entities provided if possible.
        /// </summary>
        /// <param name="pathEntities">The path entities to consider.</param>
        /// <param name="startPoint">The location to use the start location.</param>
        /// <param name="directionOptimization">Specifies the direction optimization to use when selecting how entities will be made continuous.</param>
        /// <returns>A continuous path combining the provided entities where possible.</returns>
        public static System.Collections.Generic.IEnumerable<ContinuousEntity> GetContinuousPath(
            this System.Collections.Generic.IEnumerable<ContinuousEntity> pathEntities,
            Point2d startPoint,
            DirectionOptimization directionOptimization)
        {
            var continuousPath = new List<ContinuousEntity>();
            var pathEntityList = pathEntities as IList<ContinuousEntity> ?? pathEntities.ToList();
            var pathEntityCount = pathEntityList.Count();

            // An empty input comes back as the same list.
            if (pathEntityCount < 1)
            {
                return pathEntityList;
            }

            if (pathEntityCount < 2)
            {
                // A single entity is oriented only against startPoint, since it has no neighbours.
                return new List<ContinuousEntity>() { GetContinuousPathEntity(null, pathEntityList.First(), null, startPoint, directionOptimization) };
            }

            if (pathEntityCount < 3)
            {
                // Two entities that already form a closed loop within 0.011 are returned
                // unchanged.
                if (pathEntityList[0].End.IsWithinCircle(pathEntityList[1].Start, 0.011))
                {
                    if (pathEntityList[0].Start.IsWithinCircle(pathEntityList[1].End, 0.011))
                    {
                        return pathEntityList;
                    }
                }
            }

            ContinuousEntity previousEntity = null;
            ContinuousEntity currentEntity = null;
            var continuousChain = new List<ContinuousEntity>();

            // iterate the output order once searching for connecting entity chains starting at the end.
            var lastIndex = pathEntityCount - 1;
            // This walks backward while each entity's end meets the start of the one before it,
            // collecting the chain in reverse order.
            for (; lastIndex > 0; lastIndex--)
            {
                currentEntity = pathEntityList[lastIndex];
                previousEntity = pathEntityList[lastIndex - 1];

                // If the start point of the entity matches the previous entity
                if (!currentEntity.End.IsWithinCircle(previousEntity.Start, 0.011))
                {
                    break;
                }

                continuousChain.Add(currentEntity);
            }

            // All entities are one continuous chain that goes backward so add them in reverse in order
            if (lastIndex == 0)
            {
                // Reaching index 0 means every pair joins in backward order, so the first entity
                // is added last and the reversed list is returned without being re-oriented.
                currentEntity = pathEntityList[1];
                previousEntity = pathEntityList[0];
                if (currentEntity.End.IsWithinCircle(
                    previousEntity.Start,
                    0.011))
                {
                    continuousChain.Add(previousEntity);
                    return continuousChain;
                }
            }

            // The backward scan leaves previousEntity set, so it is cleared here before the
            // forward pass.
            previousEntity = null;

            // iterate the output order again processing entities as we go
            lastIndex = 0;
            // The forward pass orients each entity against the already oriented previous entity;
            // the first one also looks at the next entity.
            for (; lastIndex < pathEntityCount - 1; lastIndex++)
            {
                currentEntity = pathEntityList[lastIndex];
                var nextEntity = pathEntityList[lastIndex + 1];

                var contPathEntity = GetContinuousPathEntity(previousEntity, currentEntity, nextEntity, startPoint, directionOptimization);
                previousEntity = contPathEntity;
                continuousPath.Add(contPathEntity);
            }

            currentEntity = pathEntityList[pathEntityCount - 1];
            // The last entity has no next neighbour, so it is oriented only against the previous
            // one.
            continuousPath.Add(GetContinuousPathEntity(previousEntity, currentEntity, null, startPoint, directionOptimization));

            return continuousPath.AsReadOnly();
        }

        /// <summary>
        /// Gets the entity oriented so that it continues the path as well as possible.
        /// </summary>
        /// <param name="previousEntity">The entity preceding the entity in the path, if any.</param>
        /// <param name="entity">The entity to orient.</param>
        /// <param name="nextEntity">The entity following the entity in the path, if any.</param>
        /// <param name="startPoint">The location to use the start location.</param>
        /// <param name="directionOptimization">Specifies the direction optimization to use.</param>
        /// <returns>The entity, or a reversed copy of it.</returns>
        public static ContinuousEntity GetContinuousPathEntity(
            ContinuousEntity previousEntity,
            ContinuousEntity entity,
            ContinuousEntity nextEntity,
            Point2d startPoint,
            DirectionOptimization directionOptimization)
        {
            // With DirectionOptimization.EnforceDirection every entity keeps its given direction.
            if (directionOptimization != DirectionOptimization.EnforceDirection)
            {
                // if this is a chained entity, attempt to order it to be optimally chained with the previous one
                if (previousEntity != null)
                {
                    double previousEntityEndStartDistance = entity.Start.DistanceTo(previousEntity.End);
                    // The entity is reversed only when its end lies nearer to the previous end and
                    // its start is more than 0.011 away from it.
                    if (entity.End.DistanceTo(previousEntity.End) < previousEntityEndStartDistance)
                    {
                        if (previousEntityEndStartDistance > 0.011)
                        {
                            return GetReverseEntity(entity, directionOptimization);
                        }
                    }
                }

                // if this is the first entity, attempt a chain backwards also
                else if (nextEntity != null)
                {
                    // For the first entity, a start within 0.001 of either end of the next entity
                    // means it is running the wrong way, so it is reversed to lead into the next
                    // one.
                    if (entity.Start.DistanceTo(nextEntity.Start) < 0.001 ||
                        entity.Start.DistanceTo(nextEntity.End) < 0.001)
                    {
                        return entity.GetReverseEntity(directionOptimization);
                    }
                }
                else
                {
                    // Only on entity in the out order so enforce swapping the direction of the entity if it starts closer to the Start point.
                    if (startPoint.DistanceTo(entity.End) < startPoint.DistanceTo(entity.Start))
                    {
                        return entity.GetReverseEntity(directionOptimization);
                    }
                }
            }

            return entity;
        }

        private static ContinuousEntity GetReverseEntity(this ContinuousEntity entity, DirectionOptimization directionOptimization)
        {
            // The clone is reversed, not the original, so the caller's entity stays unchanged;
            // directionOptimization is not read here.
            if (entity.Clone() is ContinuousEntity previousReversedEntity)
            {
                previousReversedEntity.Reverse();
                return previousReversedEntity;
            }

            return null;
        }
    }
}
