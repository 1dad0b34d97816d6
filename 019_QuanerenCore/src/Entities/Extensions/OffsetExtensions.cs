/*
 * Offsets an ordered path of continuous entities one entity at a time, then repairs the joins
 * between neighbours so the result reads as a path again. GetExtendedOrTrimmedEntityOffsets drives
 * this. Each entity goes through GetOffsetEntity. RemoveExcessEntitiesTrim and
 * RemoveExcessEntitiesExtend then drop pieces that lie between two crossing pieces. Finally each
 * gap between neighbours is closed by trimming at a crossing, by extending both pieces, or by
 * inserting a bridging line. Negative offsets whose pieces cross the original path go instead to
 * ProcessInternalOffsets, which splits everything at its crossings and keeps only pieces lying at
 * the offset distance. The two GetEntitiesToReverse overloads are separate helpers that report
 * which entities must flip direction for a chain of entities to join end to start.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities.Extensions
{
    /// <summary>
    /// This offset function offsets the entities one by one rather than using polygons which has granted the ability to calculate a track and create NC code for as specific of a section as required. 
    /// </summary>
    public static class OffsetExtensions
    {
        /// <summary>
        /// Returns an IEnumerable set of IPolySegments that correctly represents an extended or trimmed offset of the given IEnumerable set path.
        /// </summary>
        /// <param name="originalPath">The IReadOnlyList<IPathSegement> where the path can be iterated from First to Last indexes to form a continuous and complete contour of type IPathSegment.</param>
        /// <param name="offset">The value of the offset in Inches.</param>
        /// <returns>An IEnumerable validated set of IPolySegments.</returns>
        public static IEnumerable<ContinuousEntity> GetExtendedOrTrimmedEntityOffsets(this IReadOnlyList<ContinuousEntity> originalPath, double offset)
        {
            #region Entity Offsetting

            // Result list; it is returned empty when the input path has no entities.
            List<ContinuousEntity> offsetEntities = new List<ContinuousEntity>();

            if (!originalPath.Any())
                return offsetEntities;            

            // The path counts as closed when the first start lies within 0.011 of the last end.
            // Every later pass uses this flag to decide whether the last piece wraps round to pair
            // with the first.
            bool isClosed = originalPath.First().Start.IsWithinCircle(originalPath.Last().End, 0.011);
            foreach (ContinuousEntity polySegment in originalPath)
            {
                // GetOffsetEntity returns null when the offset throws. Such nulls are skipped, and
                // so is any offset piece whose arc length is below 0.0195.
                ContinuousEntity offsetEntity = GetOffsetEntity(polySegment, offset);
                if (offsetEntity != null && offsetEntity.GetArcLength() >= 0.0195)
                    offsetEntities.Add(offsetEntity);
            }

            // With zero or one surviving piece there is no join to repair. Unlike the checks
            // further down, a lone open piece from a closed input is returned here rather than
            // cleared.
            if (offsetEntities.Count <= 1)
                return offsetEntities;

            #endregion

            #region Remove Excess Entities

            // Bounds of the original path. The trim pass uses them, for inward offsets of closed
            // paths, to discard pieces whose start, end and midpoint all fall outside.
            RectangularBounds originalBounds = new RectangularBounds(originalPath);
            // The trim pass works on offsetEntities in place and returns it; the new List copies
            // that result.
            List<ContinuousEntity> reducedEntities = new List<ContinuousEntity>(offsetEntities.RemoveExcessEntitiesTrim(originalBounds, offset, isClosed));            
            if (reducedEntities.Count <= 1)
            {
                // A closed input that has shrunk to one piece that is not itself closed cannot
                // form the contour, so an empty result is returned instead.
                if (reducedEntities.Any() && isClosed && reducedEntities[0].IsClosed == false)
                    reducedEntities.Clear();

                return reducedEntities;
            }

            // Second removal pass. It drops pieces that lie between two pieces which would cross
            // once the current piece's toe and the later piece's heel are extended by |offset|.
            List<ContinuousEntity> reducedListExtend = new List<ContinuousEntity>(reducedEntities.RemoveExcessEntitiesExtend(offset, isClosed));            
            if (reducedListExtend.Count <= 1)
            {
                // Same rule as above: a closed input reduced to a single open piece yields
                // nothing.
                if (reducedListExtend.Any() && isClosed && reducedListExtend[0].IsClosed == false)
                    reducedListExtend.Clear();

                return reducedListExtend;
            }

            // Inward offsets whose pieces touch or cross the original path take a separate route,
            // and the join loop below is skipped entirely.
            if (offset < 0 && reducedListExtend.HasIntersections(originalPath))
                return ProcessInternalOffsets(reducedListExtend, originalPath, offset, isClosed);

            #endregion

            #region Extend or Reduce Entities

            // Set when an outward bridging line crosses the original path; it triggers the
            // redundant check at the end.
            bool added = false;
            // Holds every bridging line inserted below, so they can be removed again if the result
            // crosses the original path.
            List<ContinuousEntity> addedEntities = new List<ContinuousEntity>();            
            // Count is re-read on every pass because bridging lines are inserted into the list
            // while it is being walked.
            for (int i = 0; i < reducedListExtend.Count; i++)
            {
                ContinuousEntity polySegment = reducedListExtend[i];
                int index = i + 1;
                // The last piece is paired with the first only for a closed path; an open path
                // stops here.
                if (i == reducedListExtend.Count - 1)
                {
                    if (!isClosed)
                        break;
                    index = 0;
                }
                ContinuousEntity nextPolySegment = reducedListExtend[index];

                // Only gaps are repaired. When a piece's end already meets the next piece's start,
                // within IsWithinCircle's default radius, nothing changes.
                if (!polySegment.End.IsWithinCircle(nextPolySegment.Start))
                {
                    // Crossings of the unextended pieces, found with a 0.001 tolerance.
                    List<Quaneren.Core.Geometry.Point2d> intersections = new List<Quaneren.Core.Geometry.Point2d>(polySegment.GetIntersectionPoints(nextPolySegment, 0.001));
                    // Two-piece closing join (i == 1 back to index 0), reached only when the pair
                    // has a gap. The first join was already handled by the branches below. Both
                    // ends are extended by 1.3 × |offset|, for example 0.325 for an offset of
                    // 0.25, and split at their mutual crossings.
                    if (reducedListExtend.Count == 2 && i == 1 && index == 0)
                    {
                        double intersectionConstraint = Math.Abs(offset) * 1.3;
                        ContinuousEntity redefinedEntity1a = polySegment.WithToeExtension(intersectionConstraint);
                        ContinuousEntity redefinedEntity2a = nextPolySegment.WithHeelExtension(intersectionConstraint);

                        // Split against the extended second piece before redefinedEntity2a is
                        // reassigned in the loop that follows.
                        EntitySplitResult splitResult = redefinedEntity1a.SplitAtIntersections(redefinedEntity2a);
                        // Picks the part of the second piece whose end meets the first piece's
                        // start; a degenerate part whose end meets its own start is rejected.
                        foreach (ContinuousEntity nextEntity in redefinedEntity2a.SplitAtIntersections(redefinedEntity1a).Result)
                        {
                            if (nextEntity.End.IsWithinCircle(redefinedEntity1a.Start))
                            {
                                if (!nextEntity.End.IsWithinCircle(nextEntity.Start))
                                {
                                    // redefinedEntity2a is updated so the next loop matches the
                                    // first piece's parts against the chosen part's ends.
                                    redefinedEntity2a = nextEntity;
                                    reducedListExtend[index] = nextEntity;
                                }
                            }
                        }

                        // Keeps the part of the first piece that runs from the chosen second
                        // part's end to its start, closing the loop between the two.
                        foreach (ContinuousEntity nextEntity in splitResult.Result)
                        {
                            if (nextEntity.End.IsWithinCircle(redefinedEntity2a.Start))
                            {
                                if (nextEntity.Start.IsWithinCircle(redefinedEntity2a.End))
                                {
                                    reducedListExtend[i] = nextEntity;
                                }
                            }
                        }                        
                    }
                    else if (intersections.Count >= 1)
                    {
                        // The next piece is trimmed against a copy of the current piece taken
                        // before the current piece's slot is replaced.
                        ContinuousEntity redefinedEntity1a = (polySegment.Clone() as ContinuousEntity);
                        // Direct crossing: arcs with exactly one crossing are rebuilt to the
                        // crossing point; other entities use GetTrimmedEntity.
                        reducedListExtend[i] = TrimCurrentEntity(polySegment, nextPolySegment, intersections);
                        reducedListExtend[index] = TrimNextEntity(redefinedEntity1a, nextPolySegment, intersections);                                              
                    }
                    else
                    {                  
                        // Create an extended version to check for intersections.                     
                        double intersectionConstraint = Math.Abs(offset) * 1.3;
                        // No direct crossing: both ends are extended by 1.3 × |offset| and tested
                        // again. A crossing within that reach lets the two extended pieces be
                        // trimmed against each other.
                        ContinuousEntity entity1a = polySegment.WithToeExtension(intersectionConstraint);
                        ContinuousEntity entity2a = nextPolySegment.WithHeelExtension(intersectionConstraint);
                        List<Quaneren.Core.Geometry.Point2d> intersections2 = new List<Quaneren.Core.Geometry.Point2d>(entity1a.GetIntersectionPoints(entity2a, 0.001));
                        if (intersections2.Count >= 1)
                        {
                            reducedListExtend[i] = entity1a.GetTrimmedEntity(entity2a, JoinStyle.StartToEnd);
                            reducedListExtend[index] = entity2a.GetTrimmedEntity(entity1a, JoinStyle.EndToStart);
                        }
                        else
                        {
                            // Still no crossing: both ends are extended by only |offset|, and the
                            // remaining gap is bridged by a straight line from entity1a.End to
                            // entity2a.Start.
                            entity1a = polySegment.WithToeExtension(Math.Abs(offset));
                            entity2a = nextPolySegment.WithHeelExtension(Math.Abs(offset));

                            // For when an external offset does not intersect with the original path we will need to insert an entity on the outside to form a corner. Since they are outside the original path, they should 
                            // never intersect with the original path.
                            LineEntity lineEntity = new LineEntity(entity1a.Layer, new List<Layer>().AsReadOnly(), entity1a.End, entity2a.Start, new Seam(entity1a.Layer, 0, SeamStyle.Extend), new List<DynamicEntity>().AsReadOnly());
                            // Only outward (positive) offsets flag a bridging line that crosses
                            // the original path.
                            if (offset > 0 && IntersectsPath(lineEntity, originalPath))
                            {
                                added = true;
                            }

                            // Check and see if the two extended entities intersect which means they separated by a reflex distance. If this happens then the entity must be divided into two seperate entities in this section.
                            if (GetPathIntersects(entity1a, new List<ContinuousEntity> { lineEntity }).Any()) 
                            {
                                // When the extended current piece crosses the line away from the
                                // piece's own ends, both are trimmed. The line reference is then
                                // re-read from the list so that addedEntities holds the same
                                // instance that sits in the list.
                                reducedListExtend[i] = entity1a.GetTrimmedEntity(lineEntity, JoinStyle.StartToEnd);
                                reducedListExtend.Insert(index, lineEntity.GetTrimmedEntity(entity1a, JoinStyle.EndToStart));
                                lineEntity = (LineEntity)reducedListExtend[index];
                            }
                            else
                            {
                                // Without such a crossing the extended piece and the untrimmed
                                // line are used as they are. On the closing wrap the line is
                                // inserted at index 0, so the last piece is visited once more, but
                                // its end already meets the line.
                                reducedListExtend[i] = entity1a;
                                reducedListExtend.Insert(index, lineEntity);
                            }

                            // Recorded so the redundant check can strip these lines out again.
                            addedEntities.Add(lineEntity);
                            // After the Insert the next piece has shifted to index + 1; its
                            // heel-extended form replaces it there.
                            reducedListExtend[index + 1] = entity2a;
                        }
                    }
                }
            }

            #endregion
            
            #region Redundant Check

            // Only when an outward bridging line crossed the original path is the whole result
            // rechecked.
            if (added)
            {
                // If the repaired result crosses the original, every bridging line is removed. The
                // trim pass is then rerun with findAnyIntersection set, so any crossing with the
                // piece two ahead drops the piece in between.
                if (originalPath.HasIntersections(reducedListExtend))
                {
                    foreach (ContinuousEntity addedEntity in addedEntities)
                    {
                        reducedListExtend.Remove(addedEntity);
                    }

                    List<ContinuousEntity> reducedListTrimSecond = new List<ContinuousEntity>(reducedListExtend.RemoveExcessEntitiesTrim(originalBounds, offset, isClosed, true));
                    for (int i = 0; i < reducedListTrimSecond.Count; i++)
                    {
                        ContinuousEntity polySegment = reducedListTrimSecond[i];
                        // Here the last piece is paired with the first whatever isClosed is.
                        int index = ((i + 1) == reducedListTrimSecond.Count) ? 0 : (i + 1);
                        ContinuousEntity nextEntity = reducedListTrimSecond[index];
                        // Crossings at the current piece's own start or end are ignored, so only
                        // true overlaps are trimmed.
                        List<Quaneren.Core.Geometry.Point2d> intersections2 = new List<Quaneren.Core.Geometry.Point2d>(polySegment.GetIntersectingNotConnectingPoints(nextEntity, 0.001));
                        if (intersections2.Count >= 1)
                        {
                            reducedListTrimSecond[i] = polySegment.GetTrimmedEntity(nextEntity, JoinStyle.StartToEnd);
                            reducedListTrimSecond[index] = nextEntity.GetTrimmedEntity(polySegment, JoinStyle.EndToStart);
                        }
                    }
                    return reducedListTrimSecond;
                }
                // The bridging lines crossed nothing in the final check, so they stay.
                return   reducedListExtend;
            }
            else
                return reducedListExtend;

            #endregion
        }

        /// <summary>
        /// For an arc with exactly one crossing, the arc is rebuilt from its own start to the
        /// crossing around the same centre and direction, so it stays an arc. Any other entity, or
        /// an arc with several crossings, is cut by GetTrimmedEntity with StartToEnd.
        /// </summary>
        private static ContinuousEntity TrimCurrentEntity(ContinuousEntity currentEntity, ContinuousEntity nextEntity, List<Quaneren.Core.Geometry.Point2d> intersectionPoints)
        {
            ArcEntity arcCurrentEntity = currentEntity as ArcEntity;
            if (arcCurrentEntity != null && intersectionPoints.Count == 1)
            {
                return arcCurrentEntity.WithGeometry(new Quaneren.Core.Geometry.Arc2d(
                    arcCurrentEntity.Geometry.Start, arcCurrentEntity.Geometry.Center, intersectionPoints[0],
                    arcCurrentEntity.Geometry.Direction == CircularDirection.Clockwise)
                );
            }

            return currentEntity.GetTrimmedEntity(nextEntity, JoinStyle.StartToEnd);
        }

        /// <summary>
        /// Mirror of TrimCurrentEntity: an arc next piece with one crossing is rebuilt from the
        /// crossing to its own end. Otherwise the next piece is trimmed against the current piece
        /// with EndToStart.
        /// </summary>
        private static ContinuousEntity TrimNextEntity(ContinuousEntity currentEntity, ContinuousEntity nextEntity, List<Quaneren.Core.Geometry.Point2d> intersectionPoints)
        {
            ArcEntity arcNextEntity = nextEntity as ArcEntity;
            if (arcNextEntity != null && intersectionPoints.Count == 1)
            {                
                return arcNextEntity.WithGeometry(new Quaneren.Core.Geometry.Arc2d(
                    intersectionPoints[0], arcNextEntity.Geometry.Center, arcNextEntity.Geometry.End,
                    arcNextEntity.Geometry.Direction == CircularDirection.Clockwise)
                );
            }

            return nextEntity.GetTrimmedEntity(currentEntity, JoinStyle.EndToStart);
        }

        /// <summary>
        /// Returns true on the first entity from offsets that meets any entity of the receiver, and
        /// false for an empty offsets. Callers pass the original path and the offsets in either
        /// position.
        /// </summary>
        private static bool HasIntersections(this IReadOnlyList<ContinuousEntity> originalPath, IEnumerable<ContinuousEntity> offsets)
        {
            foreach (ContinuousEntity entity in offsets)
            {
                if (IntersectsPath(entity, originalPath))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses GetIntersectionPoints' default tolerance and does no endpoint filtering, so any
        /// reported point counts.
        /// </summary>
        private static bool IntersectsPath(this ContinuousEntity entity, IEnumerable<ContinuousEntity> path)
        {
            foreach (ContinuousEntity pathEntity in path)
            {
                if (pathEntity.GetIntersectionPoints(entity).Any())
                {
                    return true;
                }
            }
            return false;
        }        

        /// <summary>
        /// Copies the crossing points at the given tolerance and drops those within
        /// IsWithinCircle's default radius of the source's start or end. The next entity's ends are
        /// not checked.
        /// </summary>
        private static IEnumerable<Quaneren.Core.Geometry.Point2d> GetIntersectingNotConnectingPoints(this ContinuousEntity sourceEntity, ContinuousEntity nextEntity, double constraint)
        {
            List<Quaneren.Core.Geometry.Point2d> intersectionPoints = new List<Quaneren.Core.Geometry.Point2d>(sourceEntity.GetIntersectionPoints(nextEntity, constraint));
            // Walks backwards so that RemoveAt does not shift entries that have yet to be checked.
            for (int i = intersectionPoints.Count - 1; i >= 0; i--)
            {
                Quaneren.Core.Geometry.Point2d intersectionPoint3 = intersectionPoints[i];
                if (intersectionPoint3.IsWithinCircle(sourceEntity.Start) || intersectionPoint3.IsWithinCircle(sourceEntity.End))
                {
                    intersectionPoints.RemoveAt(i);
                }
            }

            return intersectionPoints;
        }

        /// <summary>
        /// Unlike the GetAllPointsOfViolation function, this function makes no mention of a threshold or deviation value to determine if a deviation point is an intersection point. This function finds all entities within the offset set result (as additional offsets can affect the result) that intersect with the exact path with lines and between geometries.
        /// </summary>
        private static IEnumerable<ContinuousEntity> GetPathIntersects(this ContinuousEntity entity, IEnumerable<ContinuousEntity> path, bool ignoreEndpoints = true)
        {
            // Each path item is added at most once. The break below stops after its first
            // qualifying crossing.
            List<ContinuousEntity> results = new List<ContinuousEntity>();

            foreach (ContinuousEntity item in path)
            {
                List<Quaneren.Core.Geometry.Point2d> intersections = new List<Quaneren.Core.Geometry.Point2d>(item.GetIntersectionPoints(entity, 0.001));
                if (intersections.Any())
                {
                    if (ignoreEndpoints)
                    {
                        foreach (Quaneren.Core.Geometry.Point2d intersection in intersections)
                        {
                            // With ignoreEndpoints, an item counts only if at least one crossing
                            // lies away from both ends of entity.
                            if (!intersection.IsWithinCircle(entity.Start) && !intersection.IsWithinCircle(entity.End))
                            {
                                results.Add(item);
                                break;
                            }
                        }
                    }
                    else
                    {
                        results.Add(item);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Closes the gaps between neighbours by extension, splits all pieces at their crossings,
        /// and keeps only pieces whose midpoint sits at about |offset| from the original path.
        /// </summary>
        private static IEnumerable<ContinuousEntity> ProcessInternalOffsets(this IEnumerable<ContinuousEntity> offsetEntities, IEnumerable<ContinuousEntity> originalPath, double offset, bool isClosed)
        {
            // When the caller's list is already an IList it is modified in place rather than
            // copied.
            IList<ContinuousEntity> offsets = offsetEntities as IList<ContinuousEntity> ?? offsetEntities.ToList();
            IList<ContinuousEntity> originalEntities = originalPath as IList<ContinuousEntity> ?? originalPath.ToList();

            for (int polyIndex = 0; polyIndex < offsets.Count; polyIndex++   )
            {
                // Open paths do not pair the last piece with the first.
                if ((polyIndex + 1) == offsets.Count && isClosed == false)
                    break;

                int nextPolyIndex = (polyIndex + 1) == offsets.Count ? 0 : (polyIndex + 1);
                ContinuousEntity currentEntity = offsets[polyIndex];
                ContinuousEntity nextEntity = offsets[nextPolyIndex];
                // Skips pairing a piece with itself, which happens when a closed list holds only
                // one entity.
                if (currentEntity == nextEntity)
                    continue;
                if (currentEntity.End.IsWithinCircle(nextEntity.Start) == false)
                {
                    List<Quaneren.Core.Geometry.Point2d> nonConnectingPoints = new List<Quaneren.Core.Geometry.Point2d>(currentEntity.GetIntersectingNotConnectingPoints(nextEntity, 0.001));
                    // When the gapped pair has no crossing away from the current piece's ends,
                    // both are extended by |offset| so that they overlap. The split step can then
                    // cut them at the crossing.
                    if (nonConnectingPoints.Any() == false)
                    {
                        offsets[polyIndex] = currentEntity.WithToeExtension(Math.Abs(offset));
                        offsets[nextPolyIndex] = nextEntity.WithHeelExtension(Math.Abs(offset));
                    }
                }
            }

            // Splits every piece at its crossings with other pieces and discards parts that cross
            // the original path.
            List<ContinuousEntity> splitOffsets = new List<ContinuousEntity>(offsets.SplitUpAllIntersects(originalEntities));

            // The tolerance is 3% of |offset|, capped at 0.1. For an offset of -0.5 it is 0.015,
            // giving the open band (0.485, 0.515). For -5 the cap applies, giving (4.9, 5.1).
            double tolerance = Math.Min(0.1, Math.Abs(offset) * 0.03);
            double lowerTol = Math.Abs(offset) - tolerance;
            double upperTol = Math.Abs(offset) + tolerance;
            // The loop runs over a copy because splitOffsets shrinks while it is walked.
            List<ContinuousEntity> removeEntities = new List<ContinuousEntity>(splitOffsets.ToList());
            foreach (var entity in removeEntities)
            {
                // A piece survives only if the point halfway along it lies strictly inside the
                // band around |offset| from the nearest original entity.
                if (DistanceToClosestEntity(entity.GetPointAtDistance(entity.GetArcLength() / 2, 0.005), originalEntities).Between(lowerTol, upperTol) == false)
                    splitOffsets.Remove(entity);
            }

            return splitOffsets;
        }        

        /// <summary>
        /// Exclusive by default: 0.485.Between(0.485, 0.515) is false and becomes true only with
        /// inclusive set.
        /// </summary>
        public static bool Between(this double num, double lower, double upper, bool inclusive = false)
        {
            return inclusive
                ? lower <= num && num <= upper
                : lower < num && num < upper;
        }

        private static double DistanceToClosestEntity(this Quaneren.Core.Geometry.Point2d point, IEnumerable<ContinuousEntity> originalEntities)
        {
            // With no entities the result stays double.MaxValue, which falls outside any finite
            // band.
            double closestDistance = double.MaxValue;
            foreach (ContinuousEntity originalEntity in originalEntities)
            {
                // Distance from the point to the nearest point on each entity's curve; the
                // smallest one wins.
                double distance = originalEntity.ClosestCurvePoint(point).DistanceTo(point);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                }
            }

            return closestDistance;
        }

        /// <summary>
        /// Takes pieces from the front one at a time. Each is split at crossings with the pieces
        /// still waiting, then at crossings with earlier pieces that were themselves split. Parts
        /// that cross the original path are dropped.
        /// </summary>
        private static IEnumerable<ContinuousEntity> SplitUpAllIntersects(this IEnumerable<ContinuousEntity> offsetEntities, IEnumerable<ContinuousEntity> originalPath)
        {
            // An IList argument is consumed in place by the RemoveAt below, so the caller's list
            // ends empty.
            IList<ContinuousEntity> offsetEntityList = offsetEntities as IList<ContinuousEntity> ?? offsetEntities.ToList();
            IList<ContinuousEntity> originalPathList = originalPath as IList<ContinuousEntity> ?? originalPath.ToList();

            List<ContinuousEntity> finalEntityList = new List<ContinuousEntity>();
            List<ContinuousEntity> holdingBin = new List<ContinuousEntity>();
            while (offsetEntityList.Any())
            {
                ContinuousEntity entity = offsetEntityList[0];
                offsetEntityList.RemoveAt(0);

                // The whole, unsplit piece is kept so that later pieces are split against it
                // rather than against its fragments.
                ContinuousEntity entityClone = (ContinuousEntity)entity.Clone();

                List<ContinuousEntity> activeBin = new List<ContinuousEntity>();
                List<ContinuousEntity> finalisedBin = new List<ContinuousEntity>();
                List<ContinuousEntity> potentiallyFinalisedBin = new List<ContinuousEntity>();
                ContinuousEntity currentEntity;

                bool isPathIntersect = false;
                bool isOffsetIntersect = false;

                // Waiting pieces that cross this one away from its own ends.
                IEnumerable<ContinuousEntity> pathIntersects = new List<ContinuousEntity>(entity.GetPathIntersects(offsetEntityList));
                if (pathIntersects.Any())
                {
                    isPathIntersect = true;
                    activeBin.Add(entity);
                    foreach (ContinuousEntity nextItem in pathIntersects)
                    {
                        // activeBin works as a queue. Each fragment is split against the current
                        // crossing piece, and the results are queued again so they can be split
                        // further. A fragment that does not split moves to finalisedBin.
                        currentEntity = activeBin[0];
                        activeBin.RemoveAt(0);
                        while (currentEntity != null)
                        {
                            bool performSplit;
                            EntitySplitResult splitEntities = null;
                            if (currentEntity.GetIntersectingNotConnectingPoints(nextItem, 0.001).Any())
                            {
                                splitEntities = currentEntity.SplitAtIntersections(nextItem);
                                List<ContinuousEntity> results = splitEntities.Result.ToList();
                                // A split that returns only the input itself counts as no split,
                                // so the fragment is finalised instead of being queued forever.
                                if (results.Count == 1 && currentEntity.EqualWithTolerance(results[0]))
                                    performSplit = false;
                                else
                                    performSplit = true;
                            }
                            else
                            {
                                performSplit = false;
                            }

                            if (performSplit)
                            {
                                activeBin.AddRange(splitEntities.Result);
                                currentEntity = activeBin[0];
                                activeBin.RemoveAt(0);
                            }
                            else
                            {
                                finalisedBin.Add(currentEntity);

                                if (activeBin.Any())
                                {
                                    currentEntity = activeBin[0];
                                    activeBin.RemoveAt(0);
                                }
                                else
                                {
                                    currentEntity = null;
                                }
                            }
                        }

                        // Keep intersecting
                        activeBin.Clear();
                        // The finalised fragments become the working set for the next crossing
                        // piece, so every fragment is split against every crossing piece.
                        activeBin.AddRange(finalisedBin);
                        finalisedBin.Clear();
                    }

                    // Fragments left after all splits against waiting pieces are candidates for
                    // the result.
                    potentiallyFinalisedBin.AddRange(activeBin);
                    activeBin.Clear();
                }

                if (holdingBin.Any())
                {
                    // Earlier pieces, kept whole in holdingBin, that cross this one away from its
                    // own ends.
                    IEnumerable<ContinuousEntity> offsetIntersects = new List<ContinuousEntity>(entity.GetPathIntersects(holdingBin));
                    if (offsetIntersects.Any())
                    {
                        isOffsetIntersect = true;

                        // If this piece was already split, its candidate fragments are split
                        // further; otherwise the whole piece is the starting point.
                        if (isPathIntersect)
                        {
                            activeBin.Clear();
                            activeBin.AddRange(potentiallyFinalisedBin);
                            potentiallyFinalisedBin.Clear();
                        }
                        else
                        {
                            activeBin.Add(entity);
                        }

                        if (activeBin.Any())
                        {                            
                            // Same split queue as above, now against the earlier crossing pieces.
                            foreach (ContinuousEntity nextItem in offsetIntersects)
                            {                                
                                currentEntity = activeBin[0];
                                activeBin.RemoveAt(0);
                                while (currentEntity != null)
                                {
                                    bool performSplit;
                                    EntitySplitResult splitEntities = null;
                                    if (currentEntity.GetIntersectingNotConnectingPoints(nextItem, 0.001).Any())
                                    {
                                        splitEntities = currentEntity.SplitAtIntersections(nextItem);
                                        List<ContinuousEntity> results = splitEntities.Result.ToList();
                                        if (results.Count == 1 && currentEntity.EqualWithTolerance(results[0]))
                                            performSplit = false;
                                        else
                                            performSplit = true;
                                    }
                                    else
                                    {
                                        performSplit = false;
                                    }

                                    if (performSplit)
                                    {
                                        activeBin.AddRange(splitEntities.Result);
                                        currentEntity = activeBin[0];
                                        activeBin.RemoveAt(0);
                                    }
                                    else
                                    {
                                        finalisedBin.Add(currentEntity);

                                        if (activeBin.Any())
                                        {
                                            currentEntity = activeBin[0];
                                            activeBin.RemoveAt(0);
                                        }
                                        else
                                        {
                                            currentEntity = null;
                                        }
                                    }
                                }

                                // Keep intersecting
                                activeBin.Clear();
                                activeBin.AddRange(finalisedBin);
                                finalisedBin.Clear();
                            }
                        }

                        // potentiallyFinalisedBin was cleared above whenever its fragments moved
                        // into activeBin, so nothing is added twice.
                        potentiallyFinalisedBin.AddRange(activeBin);
                    }
                }

                // A piece that crossed anything goes into holdingBin whole for later pieces to
                // split against. Its fragments are kept only if they do not cross the original
                // path.
                if (isPathIntersect || isOffsetIntersect)
                {
                    holdingBin.Add(entityClone);                    
                    finalEntityList.AddRange(potentiallyFinalisedBin.ToList().Where(finalItems => IntersectsPath(finalItems, originalPathList) == false));
                }
                else
                {
                    // A piece with no crossings is kept whole unless it crosses the original path.
                    if (entity.IntersectsPath(originalPathList) == false)
                        finalEntityList.Add(entity);                    
                }
            }

            return finalEntityList;
        }

        /// <summary>
        /// Drops pieces that lie between the current piece i and a piece two or more ahead that it
        /// crosses. For pieces A, B, C, D: if A crosses C nearer A's end, B is dropped. If A also
        /// crosses D nearer its end, C goes too, and scanning resumes at D.
        /// </summary>
        private static IEnumerable<ContinuousEntity> RemoveExcessEntitiesTrim(this IEnumerable<ContinuousEntity> offsetEntities, RectangularBounds originalBounds, double offset, bool isClosed, bool findAnyIntersection = false)
        {
            // Works on the caller's list itself when it is an IList.
            IList<ContinuousEntity> offsetEntityList = offsetEntities as IList<ContinuousEntity> ?? offsetEntities.ToList();

            List<ContinuousEntity> toTrim = new List<ContinuousEntity>();

            // For inward offsets of a closed path, pieces whose start, end and midpoint all lie
            // outside the original bounds are discarded before the scan.
            if (offset < 0 & isClosed)
            {
                toTrim.AddRange(offsetEntityList.Where(
                    cEntity => (originalBounds.Contains(cEntity.Start) == false) && (originalBounds.Contains(cEntity.End) == false) && (originalBounds.Contains(cEntity.GetPointAtDistance(cEntity.GetArcLength() / 2, 0.005)) == false)));

                foreach (ContinuousEntity remove in toTrim)
                {
                    offsetEntityList.Remove(remove);
                }
                toTrim.Clear();
            }

            for (int i = 0; i < offsetEntityList.Count;)
            {
                ContinuousEntity currentEntity = offsetEntityList[i];

                bool isValid = false;
                int lastIndex = -1;

                bool usingEndpoint = false;

                // A piece needs one two places ahead. Past the end there is none, and i simply
                // advances.
                int index2 = i + 2;
                if (index2 > offsetEntityList.Count)
                {
                    i++;
                    continue;
                }

                if (index2 == offsetEntityList.Count)
                {
                    // At exactly Count an open path stops. So does i == 0, because Count is then 2
                    // and wrapping to index 0 would compare the piece with itself.
                    if (!isClosed || i == 0)
                    {
                        i++;
                        continue;
                    }
                    // When wrapping, lastIndex becomes Count, so the removal range runs to the
                    // last piece and scanning ends.
                    usingEndpoint = true;
                    index2 = 0;
                }

                ContinuousEntity nextEntity = offsetEntityList[index2];
                List<Quaneren.Core.Geometry.Point2d> intersections = new List<Quaneren.Core.Geometry.Point2d>(currentEntity.GetIntersectionPoints(nextEntity));
                if (intersections.Count >= 1)
                {
                    // With findAnyIntersection any crossing counts; otherwise the first crossing
                    // must lie nearer the current piece's end than its start.
                    if (findAnyIntersection)
                    {
                        isValid = true;
                        lastIndex = usingEndpoint ? offsetEntityList.Count : index2;
                    }
                    else
                    {
                        double distanceToStart = intersections[0].DistanceTo(currentEntity.Start);
                        double distanceToEnd = intersections[0].DistanceTo(currentEntity.End);

                        if (distanceToStart > distanceToEnd)
                        {
                            isValid = true;
                            lastIndex = usingEndpoint ? offsetEntityList.Count : index2;
                        }
                    }
                }

                // The run of removed pieces is extended only when no wrap was used.
                if (isValid && usingEndpoint == false)
                {
                    bool crossingPath = true;
                    int index3 = index2 + 1;
                    while (crossingPath)
                    {
                        // The run stops at the list end; it never wraps past the last piece.
                        if (index3 >= offsetEntityList.Count)
                        {
                            crossingPath = false;
                            continue;
                        }

                        if (index2 == offsetEntityList.Count)
                        {
                            if (!isClosed || i == 0)
                            {
                                crossingPath = false;
                                continue;
                            }

                            crossingPath = false;
                            usingEndpoint = true;
                            index3 = 0;
                        }

                        ContinuousEntity thirdEntity = offsetEntityList[index3];
                        List<Quaneren.Core.Geometry.Point2d> intersections2 = new List<Quaneren.Core.Geometry.Point2d>(currentEntity.GetIntersectionPoints(thirdEntity));
                        if (intersections2.Count >= 1)
                        {
                            // The nearness test uses the first crossing found with the third
                            // piece.
                            double distanceToStart = intersections2[0].DistanceTo(currentEntity.Start);
                            double distanceToEnd = intersections2[0].DistanceTo(currentEntity.End);

                            if (distanceToStart > distanceToEnd) // intersection is closer to the end
                            {
                                lastIndex = usingEndpoint ? offsetEntityList.Count : index3;
                                index3++;
                            }
                            else
                            {
                                crossingPath = false;
                            }
                        }
                        else
                        {
                            crossingPath = false;
                        }
                    }
                }

                if (isValid)
                {
                    // The range excludes lastIndex: for i = 0 and lastIndex = 2 only piece 1 is
                    // collected.
                    for (var j = i + 1; j < lastIndex; j++)
                    {
                        toTrim.Add(offsetEntityList[j]);
                    }

                    // Scanning resumes at the far piece, so the dropped ones are never used as a
                    // current piece.
                    i = lastIndex;
                }
                else
                {
                    i++;
                }


            }

            // Removal is deferred so that indices stay stable during the scan; Remove deletes the
            // first equal item.
            foreach (ContinuousEntity trim in toTrim)
            {
                offsetEntityList.Remove(trim);
            }

            return offsetEntityList;
        }

        /// <summary>
        /// Same scan as RemoveExcessEntitiesTrim, with two differences. Crossings are tested after
        /// extending the current piece's toe and the later piece's heel by |offset|. A piece that
        /// already crosses its immediate neighbour is skipped.
        /// </summary>
        private static IEnumerable<ContinuousEntity> RemoveExcessEntitiesExtend(this IEnumerable<ContinuousEntity> offsetEntities, double offset, bool isClosed)
        {
            IList<ContinuousEntity> offsetEntityList = offsetEntities as IList<ContinuousEntity> ?? offsetEntities.ToList();

            List<ContinuousEntity> toExtend = new List<ContinuousEntity>();

            // A closed path also checks the last piece against the first; an open path stops one
            // short.
            for (int i = 0; i < (isClosed ? offsetEntityList.Count : (offsetEntityList.Count - 1));)
            {
                // The neighbour index wraps to 0 for the last piece.
                int l = (i == (offsetEntityList.Count - 1)) ? 0 : (i + 1);
                List<Quaneren.Core.Geometry.Point2d> d2 = new List<Quaneren.Core.Geometry.Point2d>(offsetEntityList[i].GetIntersectionPoints(offsetEntityList[l]));
                // The piece already meets its neighbour, so nothing between them needs removing.
                if (d2.Count >= 1)
                {
                    i++;
                    continue;
                }

                ContinuousEntity currentEntity = offsetEntityList[i];

                bool isValid = false;
                int lastIndex = -1;

                bool usingEndpoint = false; //not using the endpoint as an index

                int index2 = i + 2;
                if (index2 > offsetEntityList.Count)
                {
                    i++;
                    continue;
                }

                if (index2 == offsetEntityList.Count)
                {
                    if (!isClosed || i == 0)
                    {
                        i++;
                        continue;
                    }
                    usingEndpoint = true;
                    index2 = 0;
                }

                ContinuousEntity nextEntity = offsetEntityList[index2];

                // check that they intersect and if they do, cross intersect
                double intersectionConstraint = Math.Abs(offset);
                ContinuousEntity redefinedEntity1a = currentEntity.WithToeExtension(intersectionConstraint);
                ContinuousEntity redefinedEntity2a = nextEntity.WithHeelExtension(intersectionConstraint);
                List<Quaneren.Core.Geometry.Point2d> intersections = new List<Quaneren.Core.Geometry.Point2d>(redefinedEntity1a.GetIntersectionPoints(redefinedEntity2a));
                if (intersections.Count >= 1)
                {
                    // Distances are measured to the unextended piece's start and end, even though
                    // the crossing was found on the extended forms.
                    double distanceToStart = intersections[0].DistanceTo(currentEntity.Start);
                    double distanceToEnd = intersections[0].DistanceTo(currentEntity.End);

                    if (distanceToStart > distanceToEnd) // intersection is closer to the end
                    {
                        isValid = true;
                        lastIndex = usingEndpoint ? offsetEntityList.Count : index2;
                    }
                }

                if (isValid && usingEndpoint == false)
                {
                    bool crossingPath = true;
                    int index3 = index2 + 1;
                    while (crossingPath)
                    {
                        if (index3 >= offsetEntityList.Count)
                        {
                            crossingPath = false;                            
                            continue;
                        }

                        if (index2 == offsetEntityList.Count)
                        {
                            if (!isClosed || i == 0)
                            {
                                crossingPath = false;
                                continue;
                            }

                            crossingPath = false;
                            usingEndpoint = true;
                            index3 = 0;
                        }

                        ContinuousEntity thirdEntity = offsetEntityList[index3];

                        // check that they intersect and if they do, cross intersect
                        redefinedEntity1a = currentEntity.WithToeExtension(intersectionConstraint);
                        // Each further candidate's heel is extended by the same |offset| before
                        // testing.
                        redefinedEntity2a = thirdEntity.WithHeelExtension(intersectionConstraint);
                        List<Quaneren.Core.Geometry.Point2d> intersections2 = new List<Quaneren.Core.Geometry.Point2d>(redefinedEntity1a.GetIntersectionPoints(redefinedEntity2a));
                        if (intersections2.Count >= 1)
                        {
                            // As in the trim pass, the nearness test uses the crossing with the
                            // third piece.
                            double distanceToStart = intersections2[0].DistanceTo(currentEntity.Start);
                            double distanceToEnd = intersections2[0].DistanceTo(currentEntity.End);

                            if (distanceToStart > distanceToEnd) // intersection is closer to the end
                            {
                                lastIndex = usingEndpoint ? offsetEntityList.Count : index3;
                                index3++;
                            }
                            else
                            {
                                crossingPath = false;
                            }
                        }
                        else
                        {
                            crossingPath = false;
                        }
                    }
                }

                if (isValid)
                {
                    // The collected pieces are removed from the list, not extended.
                    for (var j = i + 1; j < lastIndex; j++)
                    {
                        toExtend.Add(offsetEntityList[j]);
                    }

                    i = lastIndex;
                }
                else
                {
                    i++;
                }
            }

            foreach (ContinuousEntity entity in toExtend)
            {
                offsetEntityList.Remove(entity);
            }

            return offsetEntityList;
        }

        /// <summary>
        /// Offsets the given entity and repairs the result where possible, handling any exceptions. Returns null when an offset entity could not be determined.
        /// </summary>
        /// <param name="entity">The ContinuousEntity who will undergo the offset calculation.</param>
        /// <param name="offset">The perpendicular offset in inches.</param>        
        /// <returns>The ContinuousEntity derived from the original with extra dimensional information such as Layer and Seam updated.</returns>
        public static ContinuousEntity GetOffsetEntity(this ContinuousEntity entity, double offset)
        {
            try
            {
                // The spline branch below applies to splines, and to Beziers converted to splines.
                SplineEntity splineEntity = entity as SplineEntity;

                // Both the bezier and the spline code support the possibility of a bezier or bezier group object which has handles to be equivalent
                ContinuousEntity originalEntity = entity;

                SplineEntity redefinedEntity = splineEntity;
                // A Bezier whose start equals its start handle is flattened at
                // Bezier2d.OffsetDeviation. Points within 0.0195 of each other are removed, and it
                // is rebuilt as an open spline through MinimumViablePoly so the spline offset can
                // be used.
                if (originalEntity is BezierEntity bezierEntity && bezierEntity.Geometry.Start == bezierEntity.Geometry.StartHandle)
                {                                        
                    Poly2d poly = bezierEntity.GetPoly(Bezier2d.OffsetDeviation);                    
                    poly = new Poly2d(Poly2d.RemoveDuplicatePoints(poly.Points, 0.0195), false);
                    redefinedEntity = new SplineEntity(entity.Layer, entity.SecondaryLayers, new Spline2d(Bezier2d.MinimumViablePoly(poly), false), null, new DynamicEntityCollection().AsReadOnly());
                }
                else if (originalEntity is BezierGroupEntity bezierGroupEntity)
                {
                    List<Quaneren.Core.Geometry.Point2d> handles = new List<Quaneren.Core.Geometry.Point2d>(bezierGroupEntity.ControlPoints);                    
                    // A Bezier group is converted the same way when its first two control points
                    // are equal. With fewer than two points this indexer throws, and the catch
                    // returns null.
                    if (handles[0] == handles[1])
                    {
                        Poly2d poly = bezierGroupEntity.GetPoly(Bezier2d.OffsetDeviation);                        
                        poly = new Poly2d(Poly2d.RemoveDuplicatePoints(poly.Points, 0.0195), false);
                        redefinedEntity = new SplineEntity(entity.Layer, entity.SecondaryLayers, new Spline2d(Bezier2d.MinimumViablePoly(poly), false), null, new DynamicEntityCollection().AsReadOnly());                        
                    }
                }

                if (redefinedEntity != null)
                {
                    SplineEntity redefinedEntity1a = redefinedEntity;
                    // The offset spline gets a zero-width seam and no dynamic entities. Its
                    // geometry is the spline expanded by offset, keeping its closed flag.
                    Seam seam = redefinedEntity.Seam.WithWidth(0);
                    ReadOnlyCollection<DynamicEntity> dynamicEntities = new List<DynamicEntity>().AsReadOnly();
                    redefinedEntity1a = redefinedEntity1a.With(null, null, new Spline2d(redefinedEntity.Geometry.Expand(offset), redefinedEntity.IsClosed), null, seam, dynamicEntities, null);

                    // For splines, extended spline paths could be created which may have start and end handles with different values which aren't possible for this form of alorithm or for reporting.                    
                    return redefinedEntity1a.TryRepairEntity(out ContinuousEntity firstOffset) ? firstOffset : redefinedEntity1a;
                }
                else
                {
                    // Any other entity receives a seam of width offset with Extend style, and
                    // GetSeamEntity's result is taken as the offset entity.
                    entity = entity.With(null, new Seam(entity.Layer, offset, SeamStyle.Extend), new List<DynamicEntity>().AsReadOnly()).GetSeamEntity();
                }

                ContinuousEntity offsetEntity;
                // Repairable entities are repaired when possible; otherwise the unrepaired result
                // is returned.
                if (entity is IRepairableEntity repairable)
                {
                    return repairable.TryRepairEntity(out offsetEntity) ? offsetEntity : entity;
                }
                else
                {
                    return entity;
                }                               
            }
            catch (Exception)
            {
                // Any exception yields null, which GetExtendedOrTrimmedEntityOffsets skips.
                return null;
            }
        }

        /// <summary>
        /// Returns a list of entities that need to be re-ordered in the same order as in the current list to create a continuous path between entities.
        /// <example>
        /// (Input) E -> C -> D -> A -> E: (Output) C -> D
        /// (Input) E -> A -> D -> C -> E: (Output) A -> D -> C
        /// (Input) E -> E -> A -> B -> E: (Output) A -> B
        /// </example>
        /// </summary>
        /// <param name="entities">The PolySegments to check for continuity.</param>
        /// <returns>Returns a list of entities that are reversed to create a continuous path.</returns>
        public static List<ContinuousEntity> GetEntitiesToReverse(this IEnumerable<ContinuousEntity> entities)
        {
            List<ContinuousEntity> reverseToContinuousPath = new List<ContinuousEntity>();
            IList<ContinuousEntity> originalPath = entities as IList<ContinuousEntity> ?? entities.ToList();            
            if (originalPath.Count <= 1)
                return reverseToContinuousPath;

            // The Stack constructor pushes in list order, so pops start from the last entity, and
            // mainHolder is the last entity.
            Stack<ContinuousEntity> internalPath = new Stack<ContinuousEntity>(originalPath);

            ContinuousEntity mainHolder = internalPath.Pop();
            ContinuousEntity lastFoundEntity = mainHolder;
            bool firstInstanceFound = true;
            bool secondInstanceFound = false;
            Stack<ContinuousEntity> holdingBin = new Stack<ContinuousEntity>();
            // Each popped entity is tested against the chain tip. End to start extends the chain.
            // End to end records the entity for reversal and makes its reversed clone the new tip.
            // Anything else is held back.
            while (internalPath.Any())
            {
                ContinuousEntity next = internalPath.Pop();
                if (lastFoundEntity.End.IsWithinCircle(next.Start))
                {
                    lastFoundEntity = next;
                    // If a join only appeared after the starting entity was reversed, the starting
                    // entity itself is reported for reversal.
                    if (firstInstanceFound && secondInstanceFound)
                        reverseToContinuousPath.Add(mainHolder);
                    firstInstanceFound = false;
                    // Held entities go back on the stack after every join so they are retried
                    // against the new tip.
                    while (holdingBin.Any())
                    {
                        internalPath.Push(holdingBin.Pop());
                    }
                }
                else if (lastFoundEntity.End.IsWithinCircle(next.End))
                {
                    if (firstInstanceFound && secondInstanceFound)
                        reverseToContinuousPath.Add(mainHolder);
                    firstInstanceFound = false;
                    reverseToContinuousPath.Add(next);
                    lastFoundEntity = (ContinuousEntity)next.Clone();
                    lastFoundEntity.Reverse();
                    while (holdingBin.Any())
                    {
                        internalPath.Push(holdingBin.Pop());
                    }
                }
                else
                {
                    holdingBin.Push(next);
                }

                // When every remaining entity is held, the held ones are restored.
                if (!internalPath.Any() && holdingBin.Any())
                {
                    while (holdingBin.Any())
                        internalPath.Push(holdingBin.Pop());
                    // If nothing has joined the starting entity yet, its direction is flipped once
                    // and the search retried.
                    if (firstInstanceFound && !secondInstanceFound)
                    {
                        lastFoundEntity = (ContinuousEntity)lastFoundEntity.Clone();
                        lastFoundEntity.Reverse();
                        secondInstanceFound = true;
                    }
                    else if (internalPath.Count >= 1)
                    {
                        // Otherwise the next popped entity starts a new chain without being
                        // recorded.
                        lastFoundEntity = internalPath.Pop();
                    }
                }
            }

            return reverseToContinuousPath;
        }

        /// <summary>
        /// Returns a list of entities that need to be re-ordered in the same order as in the current list to create a continuous path between entities.
        /// <example>
        /// (Input) E -> C -> D -> A -> E: (Output) C -> D
        /// (Input) E -> A -> D -> C -> E: (Output) A -> D -> C
        /// (Input) E -> E -> A -> B -> E: (Output) A -> B
        /// </example>
        /// </summary>
        /// <param name="entities">The PolySegments to check for continuity.</param>
        /// <returns>Returns a list of entities that are reversed to create a continuous path.</returns>
        public static List<ContinuousEntity> GetEntitiesToReverse(this IEnumerable<ContinuousEntity> entities, ContinuousEntity startEntity, ContinuousEntity endEntity)
        {
            List<ContinuousEntity> reverseToContinuousPath = new List<ContinuousEntity>();
            IList<ContinuousEntity> originalPath = entities as IList<ContinuousEntity> ?? entities.ToList();
            // Needs more than two entities, and both start and end must be in the list; otherwise
            // the result is empty.
            if (originalPath.Count <= 2)
                return reverseToContinuousPath;

            if (!originalPath.Contains(startEntity) || !originalPath.Contains(endEntity))
                return reverseToContinuousPath;

            Stack<ContinuousEntity> internalPath = new Stack<ContinuousEntity>();
            foreach (ContinuousEntity item in originalPath)
            {
                // The start entity is the first tip and is excluded from the stack by reference.
                if (item != startEntity)
                    internalPath.Push(item);
            }

            ContinuousEntity lastFoundEntity = startEntity;
            bool isDone = false;
            bool firstInstanceFound = true;
            bool secondInstanceFound = false;
            Stack<ContinuousEntity> holdingBin = new Stack<ContinuousEntity>();
            while (internalPath.Any() && !isDone)
            {
                ContinuousEntity next = internalPath.Pop();
                if (lastFoundEntity.End.IsWithinCircle(next.Start))
                {
                    if (firstInstanceFound && secondInstanceFound)
                        reverseToContinuousPath.Add(startEntity);
                    firstInstanceFound = false;
                    // The walk stops as soon as the end entity joins the chain, in either
                    // direction.
                    isDone = next == endEntity;
                    lastFoundEntity = next;
                    while (holdingBin.Any())
                    {
                        internalPath.Push(holdingBin.Pop());
                    }
                }
                else if (lastFoundEntity.End.IsWithinCircle(next.End))
                {
                    if (firstInstanceFound && secondInstanceFound)
                        reverseToContinuousPath.Add(startEntity);
                    firstInstanceFound = false;
                    isDone = next == endEntity;
                    reverseToContinuousPath.Add(next);
                    lastFoundEntity = (ContinuousEntity)next.Clone();
                    lastFoundEntity.Reverse();
                    while (holdingBin.Any())
                    {
                        internalPath.Push(holdingBin.Pop());
                    }
                }
                else
                {
                    holdingBin.Push(next);
                }

                // The start entity is reversed only once. If the chain stalls again, the stack
                // empties, the loop ends with isDone false and the result is cleared.
                if (!internalPath.Any() && holdingBin.Any() && firstInstanceFound && !secondInstanceFound)
                {
                    while (holdingBin.Any())
                        internalPath.Push(holdingBin.Pop());
                    lastFoundEntity = (ContinuousEntity)lastFoundEntity.Clone();
                    lastFoundEntity.Reverse();
                    secondInstanceFound = true;
                }
            }

            // An end entity that was never reached means no continuous path, so nothing is
            // reported for reversal.
            if (!isDone)
                reverseToContinuousPath.Clear();

            return reverseToContinuousPath;
        }
    }
}
