using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Plotting.Sorting.Collections;

namespace Quaneren.Core.Plotting.Sorting.Sorters
{
    /// <summary>
    /// Represents an abstract base class for all sorter types
    /// that provides common sorting functionality.
    /// </summary>
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://quaneren.com/xml/plotting")]
    public abstract class SorterBase : Sorter
    {
        /// <summary>
        /// Added to every candidate distance of a figure whose SkipNearestNeighborDistanceOffset is
        /// false, so those figures only win over figures that skip the offset when they are at
        /// least this much closer.
        /// </summary>
        private const double PrintedNearestNeighborOffset = 10000;

        /// <summary>
        /// Finds the figure nearest to the most recent point.
        /// </summary>
        /// <returns>
        /// The figure nearest to the most recent point.
        /// </returns>
        private static Figure FindFigureNearestToPosition(IList<Figure> figures, Point2d position)
        {
            // Starts at infinity so the first finite distance always wins; figures with no legal
            // points can never be chosen this way.
            var lowestDistance = double.PositiveInfinity;
            // Fallback when no figure offers a legal point; null only for an empty list.
            var nearestFigure = figures.FirstOrDefault();
            foreach (var figureToCheck in figures)
            {
                foreach (var destination in figureToCheck.GetLegalPointsToConsiderFigureDistance())
                {
                    var distance = position.DistanceTo(destination);
                    if (!figureToCheck.SkipNearestNeighborDistanceOffset)
                    {
                        distance += PrintedNearestNeighborOffset;
                    }

                    // Strict comparison keeps the earliest figure on ties, so input order breaks
                    // ties.
                    if (lowestDistance > distance)
                    {
                        nearestFigure = figureToCheck;
                        lowestDistance = distance;
                    }
                }
            }

            return nearestFigure;
        }

        /// <summary>
        /// Greedy nearest-neighbour walk over the top-level figures; each pick starts where the
        /// previous output ended.
        /// </summary>
        public virtual IList<Entity> GetSortedEntities(
            FigureCollection figureCollection,
            Point2d startPoint)
        {
            // Set the current point to the start point.
            var currentPosition = startPoint;

            var figuresToSort = new List<Figure>(figureCollection);
            var outputEntities = new List<Entity>();

            // Terminates because each pass removes one figure; an empty collection yields an empty
            // list.
            while (figuresToSort.Any())
            {
                var nearestFigure = FindFigureNearestToPosition(figuresToSort, currentPosition);

                // The nearest figure should not be sorted in the future
                figuresToSort.Remove(nearestFigure);

                // The path from the figure before to the current figure
                var nearestFigureEntities = this.GetFinalOutput(nearestFigure, currentPosition);

                // The final sorted entities.
                outputEntities.AddRange(nearestFigureEntities);

                //update the current location to the nearest end of the last figure processed.
                currentPosition = nearestFigureEntities.GetLastPoint();
            }

            return outputEntities;
        }

        #region protected methods

        /// <summary>
        /// Orders the figures inside parentFigure by order number, then nearest-neighbour within
        /// each order group.
        /// </summary>
        protected virtual IList<Entity> GetSortedInternalEntities(
            Figure parentFigure,
            Point2d startPoint)
        {
            //Do order first then nearest neighbor.
            var internalFigureGroups = parentFigure.Internals.GroupBy(figure => figure.EntityOrderNumber)
                .OrderBy(group => group.Key == -1 ? Int32.MaxValue : group.Key).ToList();

            //Set the current point to the start point.
            var currentPosition = startPoint;
            var outputEntities = new List<Entity>();
            foreach (var internalFigureGroup in internalFigureGroups)
            {
                var internalFigures = new List<Figure>(internalFigureGroup.Select(g => g));
                while (internalFigures.Any())
                {
                    //Find nearest figure
                    var nearestFigure = FindFigureNearestToPosition(internalFigures, currentPosition);
                    //The nearest figure in the list should not be sorted in the futures
                    internalFigures.Remove(nearestFigure);

                    // Exploded patterns are flattened entity by entity; otherwise each internal
                    // keeps its own external-then-internal handling.
                    var sortedInternalFigureEntities = parentFigure.PatternInfo.IsExploded
                        ? SortInternals(nearestFigure, currentPosition)
                        : GetFinalOutput(nearestFigure, currentPosition);

                    //The final sorted entities.
                    outputEntities.AddRange(sortedInternalFigureEntities);

                    //update the current location to the nearest end of the last figure processed.
                    currentPosition = sortedInternalFigureEntities.GetLastPoint();
                }
            }
            
            // Runs after all groups are joined, so only a trailing unordered entity can be moved.
            SortUtilities.RemoveOrphans(ref outputEntities);
            return outputEntities.AsReadOnly();
        }

        /// <summary>
        /// Depth-first: nested internals are emitted before this figure's own entities.
        /// </summary>
        private static IList<Entity> SortInternals(Figure figure, Point2d startPoint)
        {
            if (figure == null)
                throw new ArgumentNullException(nameof(figure));
            var output = new List<Entity>();
            if (figure.HasInternals)
            {
                foreach (var internalFigure in figure.Internals)
                {
                    // Every nested internal receives the same startPoint, not the end of the
                    // previous one.
                    output.AddRange(SortInternals(internalFigure, startPoint));
                }
            }
            var entitiesGroups = figure.Entities.GroupBy(entity => entity.Order).OrderBy(group => group.Key == -1
                ? Int32.MaxValue
                : group.Key).ToList();
            foreach (var entityGroup in entitiesGroups)
            {
                // startPoint is passed by ref, so each order group starts where the sorter left
                // the previous group.
                var sortedEntities = NearestNeighborEntitySorter.SortEntities(new List<Entity>(entityGroup.Select(e=>e)), figure.SortingOptions, ref startPoint).ToList();
                output.AddRange(sortedEntities);
            }
            return output;
        }

        #endregion protected methods

        /// <summary>
        /// Gets the sorted export entities.
        /// </summary>
        private IList<Entity> GetFinalOutput(Figure figure, Point2d startPoint)
        {
            if (figure == null)
                throw new ArgumentNullException(nameof(figure));

            // A figure without internals only needs its own entities walked from the start point.
            if (!figure.Internals.Any())
            {
                return GetExternalFigureEntities(figure, startPoint);
            }

            var currentPosition = startPoint;
            var allowReversal = figure.SortingOptions.ElementOptimization == ElementOptimization.AllowReversal;
            var optimizeOpenCycle = figure.SortingOptions.CycleOptimization == CycleOptimization.Optimize;
            var markFirst = figure.SortingOptions.MarkingOrder == MarkSortOrder.MarkFirstEachPattern;
            var output = new List<Entity>();
            // A container with no entities of its own contributes only its sorted internals.
            if (!figure.Entities.Any())
            {
                return GetSortedInternalEntities(figure, startPoint);
            }

            var distanceToInternal = double.PositiveInfinity;
            var nearestInternalStart = startPoint;
            foreach (var internalStart in figure.GetInternalStartPoints())
            {
                var difference = internalStart.DistanceTo(startPoint);
                if (difference < distanceToInternal)
                {
                    nearestInternalStart = internalStart;
                    distanceToInternal = difference;
                }
            }

            // Clamped to 0 so ElementAt cannot throw when GetStartIndex returns an index past the
            // end.
            var firstRadiusIndex = figure.GetStartIndex(currentPosition);
            if (firstRadiusIndex >= figure.Entities.Count)
                firstRadiusIndex = 0;
            var startEntity = figure.Entities.ElementAt(firstRadiusIndex);
            var startEntityStartPoints = new List<Point2d>();
            // A discrete entity can only be entered at its center; a continuous one at its start,
            // or also its end when reversal is allowed.
            if (startEntity is DiscreteEntity discreteEntity)
            {
                startEntityStartPoints.Add(discreteEntity.Center);
            }
            else if (startEntity is ContinuousEntity continuousEntity)
            {
                startEntityStartPoints.Add(continuousEntity.Start);
                if (allowReversal)
                {
                    startEntityStartPoints.Add(continuousEntity.End);
                }
            }

            // The outline runs first only when marking-first is off, open-cycle optimisation is
            // on, and the nearest internal start is farther than every entry point of the start
            // entity.
            if (!markFirst && optimizeOpenCycle && startEntityStartPoints.All(startEntityStartPoint =>
                nearestInternalStart.DistanceTo(startPoint) >
                startEntityStartPoint.DistanceTo(startPoint)))
            {//the internal figure should be run first
                output.AddRange(GetExternalFigureEntities(figure, startPoint));
                output.AddRange(GetSortedInternalEntities(figure, output.GetLastPoint()));
            }
            else
            {
                output.AddRange(GetSortedInternalEntities(figure, startPoint));
                currentPosition = output.GetLastPoint();
                // A specified start entity overrides the end of the internals as the outline's
                // entry point.
                var entityToStartWith = figure.GetSpecifiedStartEntity();
                if (entityToStartWith != null)
                    currentPosition = entityToStartWith.Start;
                output.AddRange(GetExternalFigureEntities(figure, currentPosition));
            }

            return output.AsReadOnly();
        }

        private static IList<Entity> GetExternalFigureEntities(Figure figure, Point2d localStart)
        {
            var entities = new List<Entity>();
            if (!figure.Entities.Any())
            {
                return entities.AsReadOnly();
            }

            // Reversal of reconnected elements is attempted only when the figure's options allow
            // it.
            var directionToReconnectFigureTo = figure.SortingOptions.ElementOptimization == ElementOptimization.AllowReversal
                ? DirectionOptimization.AllowReversal
                : DirectionOptimization.EnforceDirection;
            var startIndex = figure.GetStartIndex(localStart);
            // A closed figure is walked from startIndex to the end, then wraps round to the
            // entities before startIndex.
            if (figure.IsClosed)
            {
                // Set the current startpoint to continue on the next
                // entity.
                entities.AddRange(figure.Entities.Skip(startIndex).Cast<ContinuousEntity>().GetContinuousPath(localStart, directionToReconnectFigureTo));
                // Connect and visit the other entities on the figure up
                // to but not including the entity whose index is equal
                // to the number of visited entities.
                
                if (startIndex > 0)
                {
                    // Run path on any missing entities.
                    var currentPosition = entities.GetLastPoint();
                    var firstEntity = (ContinuousEntity)figure.Entities.First();
                    // When the walk began at the last entity and the first entity's end is closer,
                    // the leading entities are walked in reverse so the loop closes without a
                    // jump.
                    if (startIndex == figure.Entities.Count - 1 && currentPosition.DistanceTo(firstEntity.Start) > currentPosition.DistanceTo(firstEntity.End))
                    {//The first entity is actually circle that connects back to the last entity and scanning it after the last is not ideal.
                        entities.AddRange(figure.Entities.Take(startIndex).Reverse().Cast<ContinuousEntity>().GetContinuousPath(currentPosition, directionToReconnectFigureTo));
                    }
                    else
                        entities.AddRange(figure.Entities.Take(startIndex).Cast<ContinuousEntity>().GetContinuousPath(currentPosition, directionToReconnectFigureTo));
                }
            }
            else
            {
                // An open figure entered at index 0 keeps its stored order unchanged.
                if (startIndex == 0)
                {
                    entities.AddRange(figure.Entities);
                    return entities.AsReadOnly();
                }
                // No sense in running it _backwards_ if the first entity is
                // being sorted toward first. Instead, the innaplicable
                // entities will be removed during processing since they dont
                // have a meaningful spot in the figure anyway.

                foreach (var entity in figure.Entities.Reverse())
                {
                    if (entity is PointEntity pointEntity)
                    {
                        entities.Add(pointEntity);
                    }

                    if (entity is ContinuousEntity continuousEntity)
                    {
                        // Run path up until we reach the internal figure
                        // so that we can run the internal figure
                        var clone = (ContinuousEntity)continuousEntity.Clone();
                        clone.Reverse();
                        @entities.Add(clone);
                    }
                }
            }

            return entities.AsReadOnly();
        }
    }
}
