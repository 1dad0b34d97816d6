/*
 * Moves unordered entities from the tail of a sorted path to an earlier spot when that shortens
 * travel between consecutive entities. RemoveOrphans looks at the last entity and compares its gap
 * from the entity before it with the average gap of the path. If that gap is an outlier,
 * CanBeatDistance finds a closer earlier entity. The pass then estimates the new total with the
 * GetDistance helpers and reinserts the entity before or after that match only when the total
 * drops. The list-level totals and averages count only pairs that IsLegalEntity accepts. The list
 * is changed in place, and the loop ends at the first pass that moves nothing.
 */
namespace Quaneren.Core.Plotting.Sorting.Sorters
{
    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Quaneren.Core.Plotting.Sorting.Sorters;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Defines shared sorting utility methods meant to eliminate
    /// nuanced edge cases.
    /// </summary>
    public static class SortUtilities
    {
        /// <summary>
        /// Each pass moves at most one entity, the current last one, and the next pass examines
        /// whichever entity is then last. The method returns on the first pass whose checks fail or
        /// whose move would not shorten the total.
        /// </summary>
        public static void RemoveOrphans(ref List<Entity> entities)
        {
            // Best-match index from the previous pass that moved an entity; -1 until a move has
            // happened.
            int previousOrphanBestMatchFor = -1;
            while (true)
            {
                var entitiesCount = entities.Count;
                if (entitiesCount < 4)
                {//not enough entities to do orphan removal correctly
                    return;
                }
                
                var possibleOrphan = entities[entitiesCount - 1];
                //Take the last element if it is an orphan and see if it can be moved correctly.
                if (possibleOrphan.Order != -1)
                {
                    return;//last element is not an oprphan
                }
                // The average leaves out the pair ending at the suspected orphan, so an outlying
                // last gap cannot raise its own threshold.
                var averageDistance = GetAverageDistance(entities);
                var lastDistance = GetDistance(entities[entitiesCount - 2], possibleOrphan, DistanceType.FromSourceEnd);
                // Worked example: an average gap of 2.0 gives an area of 3.0, so a last gap of 5.0
                // proceeds and a last gap of 3.0 stops. An area of zero means no legal pair was
                // averaged, so there is no baseline to compare against.
                var area = 1.5 * averageDistance;
                if (area >= lastDistance || area == 0.0)
                {//the last distance will not change processing time by a large amount
                    return;
                }

                // Searching only up to count-3 keeps each checked pair (i, i+1) clear of the
                // orphan itself. A match must be strictly closer than the current last gap.
                var indexOfLastGreaterBelow = CanBeatDistance(0, entitiesCount - 3, entities.AsReadOnly(), possibleOrphan, lastDistance);
                if (indexOfLastGreaterBelow < 0)
                {//none below the last distance.
                    return;
                }
                // Total over all legal consecutive pairs, including the orphan's. The next line
                // swaps the orphan's trailing gap for its Closest gap to the match, and each
                // branch below corrects the one neighbouring gap that the insertion would split.
                var oldCompleteDistance = GetDistance(entities, false);
                var distanceToBestMatch = GetDistance(possibleOrphan, entities[indexOfLastGreaterBelow]);
                var newPotentialCompleteDistance = oldCompleteDistance - lastDistance + distanceToBestMatch;
                Entity entityBeforeOrphanAtBestMatch;
                Entity entityAfterOrphanAtBestMatch;
                double distanceBeforeOrphanInOrgianlOrder;
                double distanceAfterOrphanInOrgianlOrder;

                // A match at index 0 has no predecessor, so the orphan can go either in front of
                // the whole path or between the first and second entities.
                if (indexOfLastGreaterBelow == 0)
                {
                    //best match is already first, must see if it should be first or seconds
                    var distanceBetweenFirstAndSecond = GetDistance(entities[0], entities[1]);
                    entityBeforeOrphanAtBestMatch = entities[indexOfLastGreaterBelow];
                    entityAfterOrphanAtBestMatch = entities[indexOfLastGreaterBelow + 1];
                    // FromSourceEnd measures from the orphan's end to each candidate's start,
                    // which is the gap the orphan would leave if placed right before that entity.
                    distanceBeforeOrphanInOrgianlOrder = GetDistance(possibleOrphan, entityBeforeOrphanAtBestMatch, DistanceType.FromSourceEnd);
                    distanceAfterOrphanInOrgianlOrder = GetDistance(possibleOrphan, entityAfterOrphanAtBestMatch, DistanceType.FromSourceEnd);
                    if (distanceBeforeOrphanInOrgianlOrder < distanceAfterOrphanInOrgianlOrder)
                    {
                        // Placing the orphan at the very front splits no existing gap, so the
                        // trailing-gap swap alone decides.
                        if (oldCompleteDistance > newPotentialCompleteDistance)
                        {
                            entities.RemoveAt(entitiesCount - 1);
                            entities.Insert(0, possibleOrphan);
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Inserting at index 1 replaces the gap between the first and second
                        // entities with the gap from the orphan to the second entity.
                        newPotentialCompleteDistance -= distanceBetweenFirstAndSecond;
                        newPotentialCompleteDistance += distanceAfterOrphanInOrgianlOrder;
                        if (oldCompleteDistance > newPotentialCompleteDistance)
                        {
                            entities.RemoveAt(entitiesCount - 1);
                            entities.Insert(indexOfLastGreaterBelow + 1, possibleOrphan);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // For an interior match, the orphan may go between the match's predecessor and
                    // the match, or between the match and its successor.
                    entityBeforeOrphanAtBestMatch = entities[indexOfLastGreaterBelow - 1];
                    entityAfterOrphanAtBestMatch = entities[indexOfLastGreaterBelow + 1];
                    // FromDestinationEnd measures from the predecessor's end to the orphan's
                    // start, which is the gap entering the orphan.
                    distanceBeforeOrphanInOrgianlOrder = GetDistance(possibleOrphan, entityBeforeOrphanAtBestMatch, DistanceType.FromDestinationEnd);
                    distanceAfterOrphanInOrgianlOrder = GetDistance(possibleOrphan, entityAfterOrphanAtBestMatch, DistanceType.FromSourceEnd);
                    if (distanceBeforeOrphanInOrgianlOrder < distanceAfterOrphanInOrgianlOrder)
                    {
                        var distanceBetweenOriginalNeighbors = GetDistance(entityBeforeOrphanAtBestMatch, entities[indexOfLastGreaterBelow], DistanceType.FromSourceEnd);
                        newPotentialCompleteDistance -= distanceBetweenOriginalNeighbors;
                        newPotentialCompleteDistance += distanceBeforeOrphanInOrgianlOrder;
                        if (oldCompleteDistance > newPotentialCompleteDistance)
                        {
                            entities.RemoveAt(entitiesCount - 1);
                            // Inserting at the match index puts the orphan after the predecessor
                            // and pushes the match one place later.
                            entities.Insert(indexOfLastGreaterBelow, possibleOrphan);
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        var distanceBetweenOriginalNeighbors = GetDistance(entities[indexOfLastGreaterBelow], entityAfterOrphanAtBestMatch, DistanceType.FromSourceEnd);
                        newPotentialCompleteDistance -= distanceBetweenOriginalNeighbors;
                        newPotentialCompleteDistance += distanceAfterOrphanInOrgianlOrder;
                        if (oldCompleteDistance > newPotentialCompleteDistance)
                        {
                            // Returns when the match index repeats from the previous pass and sits
                            // third from the end. There, insertion would land just before the
                            // current second-to-last entity, so this ends the loop instead of
                            // moving the same tail entity again.
                            if (!(indexOfLastGreaterBelow == previousOrphanBestMatchFor
                                    && indexOfLastGreaterBelow == entities.Count - 3))
                            {
                                entities.RemoveAt(entitiesCount - 1);
                                entities.Insert(indexOfLastGreaterBelow + 1, possibleOrphan);
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                // Remembered so the next pass can detect the repeat checked above.
                previousOrphanBestMatchFor = indexOfLastGreaterBelow;
            }
        }

        /// <summary>
        /// Mean of the legal FromSourceEnd gaps. With ignoreLast set and five entities, count
        /// becomes 4, and pairs (0,1), (1,2) and (2,3) are considered. Returns 0.0 when no pair is
        /// legal, which makes RemoveOrphans stop.
        /// </summary>
        private static double GetAverageDistance(List<Entity> entities, bool ignoreLast = true)
        {
            var count = entities.Count;
            count = ignoreLast ? count - 1 : count;
            double averageDistance = 0.0;
            var includedCount = 0;
            for (int index = 0; index < count - 1; index++)
            { //handle all cases
                var tuple = new Tuple<Entity, Entity>(entities[index], entities[index + 1]);
                if (IsLegalEntity(tuple))
                {
                    averageDistance += GetDistance(entities[index], entities[index + 1], DistanceType.FromSourceEnd);
                    includedCount++;
                }
            }
            if (includedCount == 0)
            {
                return 0.0;
            }

            return averageDistance / includedCount;
        }

        /// <summary>
        /// Same pair walk as GetAverageDistance, but returns the sum instead of the mean.
        /// RemoveOrphans passes false to include the pair ending at the last entity.
        /// </summary>
        private static double GetDistance(List<Entity> entities, bool ignoreLast = true)
        {
            var count = entities.Count;
            count = ignoreLast ? count - 1 : count;
            double totalDistance = 0.0;
            for (int index = 0; index < count - 1; index++)
            { //handle all cases
                var tuple = new Tuple<Entity, Entity>(entities[index], entities[index + 1]);
                if (IsLegalEntity(tuple))
                {
                    totalDistance += GetDistance(entities[index], entities[index + 1], DistanceType.FromSourceEnd);
                }
            }
            return totalDistance;
        }

        /// <summary>
        /// Expects each entity to be a ContinuousEntity or a DiscreteEntity; discrete entities are
        /// measured from their Center. FromSourceEnd measures source End to destination Start, and
        /// FromDestinationEnd measures source Start to destination End.
        /// </summary>
        private static double GetDistance(Entity sourcEntity, Entity destinationEntity, DistanceType distanctType = DistanceType.Closest)
        {
            var sourcContinuousEntity = sourcEntity as ContinuousEntity;
            var isSourcContinuous = sourcContinuousEntity != null;
            var sourceDescreteEntity = sourcEntity as DiscreteEntity;
            var destinationContinuousEntity = destinationEntity as ContinuousEntity;
            var isDestinationContinuous = destinationContinuousEntity != null;
            var destinationDescreteEntity = destinationEntity as DiscreteEntity;
            Point2d sourceStartPoint;
            Point2d destiantionDestinaitonPoint;
            if (isSourcContinuous)
            {
                // Any type other than FromDestinationEnd, Closest included, uses the source's End
                // here and the destination's Start below.
                sourceStartPoint = distanctType == DistanceType.FromDestinationEnd ? sourcContinuousEntity.Start : sourcContinuousEntity.End;
            }
            else
            {
                sourceStartPoint = sourceDescreteEntity.Center;
            }

            if (isDestinationContinuous)
            {
                destiantionDestinaitonPoint = distanctType == DistanceType.FromDestinationEnd ? destinationContinuousEntity.End : destinationContinuousEntity.Start;
            }
            else
            {
                destiantionDestinaitonPoint = destinationDescreteEntity.Center;
            }

            var fullPathDistance = sourceStartPoint.DistanceTo(destiantionDestinaitonPoint);
            // For Closest, the End-to-Start distance computed above is compared with a recursive
            // Start-to-End measurement, and the smaller of the two is returned.
            if (distanctType == DistanceType.Closest)
            {
                var trailingEdgeDistance = GetDistance(sourcEntity, destinationEntity, DistanceType.FromDestinationEnd);
                return fullPathDistance < trailingEdgeDistance ? fullPathDistance : trailingEdgeDistance;
            }
            return fullPathDistance;
        }

        /// <summary>
        /// A pair counts only when both entities have Order -1 and the first is not a
        /// NotchPrimitive. Two continuous entities whose end and start lie within 0.011 of each
        /// other are treated as connected and are excluded too, so the gap between them is not
        /// counted as travel.
        /// </summary>
        private static bool IsLegalEntity(Tuple<Entity, Entity> destinationEntity)
        {
            if (destinationEntity.Item1 is NotchPrimitive || destinationEntity.Item1.Order != -1 || destinationEntity.Item2.Order != -1)
            {
                return false;
            }

            if (destinationEntity.Item1 is ContinuousEntity sourceContinuousEntity)
            {
                if (destinationEntity.Item2 is ContinuousEntity destinationContinuousEntity)
                {
                    const double adjacentCutoff = 0.011;
                    if (sourceContinuousEntity.End.IsWithinCircle(destinationContinuousEntity.Start, adjacentCutoff))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        
        /// <summary>
        /// Scans indices indexStart through indexEnd, reading entities[i + 1] for the legality
        /// check, so indexEnd must be at most the collection count minus two. The threshold
        /// tightens to each closer distance found, so the index returned is that of the smallest
        /// Closest distance below the starting distance; on ties the earlier index is kept. Returns
        /// -1 when nothing beats it.
        /// </summary>
        private static int CanBeatDistance(int indexStart, int indexEnd, ReadOnlyCollection<Entity> entities, Entity sourcEntity, double distance)
        {
            var currentShortestDistance = distance;
            var lastCloserIndex = -1;
            for (int i = indexStart; i <= indexEnd; i++)
            {
                var tuple = new Tuple<Entity, Entity>(entities[i], entities[i + 1]);
                if (IsLegalEntity(tuple))
                {
                    var currentEntityDistance = GetDistance(sourcEntity, entities[i], DistanceType.Closest);
                    if (currentEntityDistance < currentShortestDistance)
                    {
                        currentShortestDistance = currentEntityDistance;
                        lastCloserIndex = i;
                    }
                }
            }
            return lastCloserIndex;
        }

        /// <summary>
        /// Selects which endpoints GetDistance measures between.
        /// </summary>
        public enum DistanceType
        {
            FromSourceEnd,
            FromDestinationEnd,
            /// <summary>
            /// The smaller of the FromSourceEnd and FromDestinationEnd measurements.
            /// </summary>
            Closest
        }
    }
}
