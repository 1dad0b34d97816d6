using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Graphs;
using Quaneren.Core.Plotting.Sorting;

namespace Quaneren.Core.Entities.Cycles
{
    /// <summary>
    /// Contains the results of grouping entities.
    /// </summary>
    public class EntityGroupResult
    {
        /// <summary>
        /// The continuous entities that make up the perimeter.
        /// </summary>
        public ReadOnlyCollection<ContinuousEntity> Perimeter { get; }

        /// <summary>
        /// The continuous entities that are not part of perimeter,
        /// containing a list for each path found in this order.
        /// </summary>
        public ReadOnlyCollection<ReadOnlyCollection<ContinuousEntity>> PathsResult { get; }

        /// <summary>
        /// The discrete entities in this order.
        /// </summary>
        public ReadOnlyCollection<DiscreteEntity> DiscreteEntities { get; }

        /// <summary>
        /// Perimeter entities come first, then discrete entities, then each path in order, so
        /// consumers see that sequence.
        /// </summary>
        public IEnumerable<Entity> AllEntities =>
            Enumerable.Concat(Enumerable.Concat(Perimeter, DiscreteEntities.Cast<Entity>()),
                PathsResult.SelectMany(p => p));

        /// <summary>
        /// Returns true is the perimeter is closed, false if open.
        /// </summary>
        public bool PerimeterIsClosed { get; }

        /// <summary>
        /// Returns the point at the beginning of the perimeter break, if the perimeter is not closed,
        /// otherwise returns Point2d.MinValue.
        /// <para />
        /// Performance intensive, should not be used in a loop.
        /// </summary>
        public Point2d PerimeterBreakStart
        {
            get
            {
                // Sentinel with both coordinates at double.MinValue, returned when the perimeter
                // is closed or empty.
                var result = new Point2d(double.MinValue, double.MinValue);
                var pathToProcess = Perimeter.FirstOrDefault();
                if (!PerimeterIsClosed && pathToProcess != null)
                {
                    // With a single entity there is no neighbour to compare against, so its start
                    // is taken as the break start.
                    if (Perimeter.Count > 1)
                    {
                        var nextEntity = Perimeter[1];
                        // If the first entity touches the second at its start (within 0.011), the
                        // entity runs backwards along the path and its end is the free end at the
                        // break.
                        if (pathToProcess.Start.IsWithinCircle(nextEntity.Start, 0.011) ||
                            pathToProcess.Start.IsWithinCircle(nextEntity.End, 0.011))
                        {
                            result = pathToProcess.End;
                        }
                        else
                        {
                            result = pathToProcess.Start;
                        }
                    }
                    else
                    {
                        result = pathToProcess.Start;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the point at the end of the perimeter break, if the perimeter is not closed,
        /// otherwise returns Point2d.MinValue.
        /// <para />
        /// Performance intensive, should not be used in a loop.
        /// </summary>
        public Point2d PerimeterBreakEnd
        {
            get
            {
                // Same sentinel as PerimeterBreakStart when the perimeter is closed or empty.
                var result = new Point2d(double.MinValue, double.MinValue);

                var pathToProcess = Perimeter.LastOrDefault();
                if (!PerimeterIsClosed && pathToProcess != null)
                {
                    if (Perimeter.Count > 1)
                    {
                        // Compares against the second-to-last entity, mirroring the start logic
                        // from the other end of the perimeter.
                        var nextEntity = Perimeter[Perimeter.Count - 2];
                        // If the last entity's end touches its neighbour (within 0.011), the
                        // entity is reversed and its start is the free end at the break.
                        if (pathToProcess.End.IsWithinCircle(nextEntity.Start, 0.011) ||
                            pathToProcess.End.IsWithinCircle(nextEntity.End, 0.011))
                        {
                            result = pathToProcess.Start;
                        }
                        else
                        {
                            result = pathToProcess.End;
                        }
                    }
                    else
                    {
                        result = pathToProcess.End;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityGroupResult"/> class
        /// with a defined closed / open perimeter.
        /// </summary>
        /// <param name="perimeter">The perimeter.</param>
        /// <param name="pathsResult">The paths result.</param>
        /// <param name="discreteEntities">The discrete entities.</param>
        /// <exception cref="ArgumentNullException">perimeter or pathsResult</exception>
        public EntityGroupResult(ReadOnlyCollection<ContinuousEntity> perimeter,
            ReadOnlyCollection<ReadOnlyCollection<ContinuousEntity>> pathsResult,
            ReadOnlyCollection<DiscreteEntity> discreteEntities,
            bool perimeterIsClosed)
        {
            // All three collections are required; the debugger break only stops an attached
            // debugger before the throw.
            if (perimeter == null)
            {
                Debugger.Break();
                throw new ArgumentNullException(nameof(perimeter));
            }

            if (pathsResult == null)
            {
                Debugger.Break();
                throw new ArgumentNullException(nameof(pathsResult));
            }

            if (discreteEntities == null)
            {
                Debugger.Break();
                throw new ArgumentNullException(nameof(discreteEntities));
            }

            Perimeter = perimeter;
            PathsResult = pathsResult;
            DiscreteEntities = discreteEntities;
            PerimeterIsClosed = perimeterIsClosed;
        }

        /// <summary>
        /// Executes the action on every contiguous entity in the perimiter and paths.
        /// </summary>
        /// <param name="directionOptimization">The direction optimization.</param>
        /// <param name="action">The action.</param>
        public void DoContinuousPathAction(DirectionOptimization directionOptimization,
            Action<ContinuousEntity> action)
        {
            // The perimeter is always visited before the paths, and each set is ordered separately
            // by the direction optimization.
            var path = Perimeter.GetContinuousPath(directionOptimization);
            foreach (var entity in path)
            {
                action(entity);
            }

            foreach (var set in this.PathsResult)
            {
                path = set.GetContinuousPath(directionOptimization);
                foreach (var entity in path)
                {
                    action(entity);
                }
            }
        }

        /// <summary>
        /// Gets entities that are associated with a seam.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>EntityCollection.</returns>
        public EntityCollection SeamAsEntities(ContinuousEntity entity)
        {
            // Finds the entity's neighbours in the given path and returns the seam entities built
            // from them; an empty result means the entity is not in that path.
            IReadOnlyCollection<ContinuousEntity> SeamEntities(ContinuousEntity continuousEntity, ReadOnlyCollection<ContinuousEntity> path,
                bool pathIsClosed)
            {
                var index = path.IndexOf(continuousEntity);
                // not found
                if (index < 0)
                {
                    return new List<ContinuousEntity>().AsReadOnly();
                }

                ContinuousEntity previousEntity = null;
                // On an open path the first entity has no previous neighbour and null is passed;
                // on a closed path it wraps to the last entity.
                if (index > 0)
                {
                    previousEntity = path[index - 1];
                }
                else if (pathIsClosed)
                {
                    previousEntity = path.Last();
                }

                ContinuousEntity nextEntity = null;
                // Likewise the last entity wraps to the first only when the path is closed.
                if (index < path.Count - 1)
                {
                    nextEntity = path[index + 1];
                }
                else if (pathIsClosed)
                {
                    nextEntity = path[0];
                }

                var perimeterPathOptions = new PerimeterPathOptions();
                return entity.GetSeamEntities(previousEntity, nextEntity, perimeterPathOptions);
            }

            if (!entity.HasSeam)
            {
                return new EntityCollection();
            }

            // get seam entities from path
            var entities = SeamEntities(entity, Perimeter, PerimeterIsClosed).ToList();
            // The perimeter is searched first; paths are tried only if nothing was found there,
            // and the first path that yields entities wins.
            if (entities.Count == 0)
            {
                foreach (var set in this.PathsResult)
                {
                    entities = SeamEntities(entity, set, set.IsClosed()).ToList();
                    if (entities.Count > 0)
                    {
                        break;
                    }
                }
            }

            if (entities.Count == 0)
            {
                return new EntityCollection();
            }

            // now adjust entities within notch, this sets up the projector so
            // that it notches very precisely on the output. Without this adjustment
            // there are cases where a seam, even if really close, is placed on the
            // opposite side of the notches.
            foreach (var notch in entity.DynamicEntities.Where(e => e is Notch).Cast<Notch>())
            {
                // Each notch is moved onto the seam entity whose closest curve point lies within
                // 0.01 of the notch location; notches with no such entity are dropped from the
                // result.
                var notchPoint = entity.GetPosition(notch).Location;
                var matchingEntity = entities.FirstOrDefault(e =>
                    e.ClosestCurvePoint(notchPoint).IsWithinCircle(notchPoint, 0.01));
                if (matchingEntity != null)
                {
                    // The notch distance is recomputed relative to the matching seam entity, since
                    // the original distance was measured along the parent entity.
                    var newNotchDistance = matchingEntity.GetNotchDistance(notchPoint);
                    var newNotch = notch.WithNewDistanceFromStart(newNotchDistance, matchingEntity);
                    var newDynamicEntitites = matchingEntity.DynamicEntities.ToList();
                    newDynamicEntitites.Add(newNotch);
                    // Replaces the entry in place so later notches on the same seam entity build
                    // on the already updated copy.
                    var index = entities.IndexOf(matchingEntity);
                    if (index > -1)
                    {
                        entities[index] = matchingEntity.With(dynamicEntities: newDynamicEntitites.AsReadOnly());
                    }
                }
            }

            return new EntityCollection(entities);
        }
    }
}
