/*
 * Groups continuous entities into chains whose ends meet within 0.011 on the same layer. Each
 * GetNext call takes the first remaining entity, walks forward from its end and backward from its
 * start, and removes every entity it links from a shared pool. Entities are reversed in place
 * where needed so the whole chain runs in one direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;

// ReSharper disable once CheckNamespace
namespace Quaneren.Core.Tools
{
    public class CombineEntitiesIterator
    {
        /// <summary>
        /// ToList leaves the caller's collection unchanged, but Reverse still alters the entities
        /// themselves.
        /// </summary>
        private readonly List<ContinuousEntity> _remainingEntities;
        private readonly bool _returnAllEntities;

        public CombineEntitiesIterator(IEnumerable<ContinuousEntity> entities, Boolean returnAllEntities = false)
        {
            _remainingEntities = entities.ToList();
            _returnAllEntities = returnAllEntities;
        }

        private enum PointSide
        {
            NotConnected,
            Start,
            End
        }

        /// <summary>
        /// entity2's Start is tested before its End, so if both its ends lie within tolerance of
        /// entity1's chosen end, Start wins.
        /// </summary>
        private static PointSide GetConnectedSide(ContinuousEntity entity1, ContinuousEntity entity2,
            PointSide desiredSide)
        {
            switch (desiredSide)
            {
                case PointSide.Start:
                    if (entity1.Start.IsWithinCircle(entity2.Start, 0.011))
                    {
                        return PointSide.Start;
                    }

                    if (entity1.Start.IsWithinCircle(entity2.End, 0.011))
                    {
                        return PointSide.End;
                    }

                    break;
                case PointSide.End:
                    if (entity1.End.IsWithinCircle(entity2.Start, 0.011))
                    {
                        return PointSide.Start;
                    }

                    if (entity1.End.IsWithinCircle(entity2.End, 0.011))
                    {
                        return PointSide.End;
                    }

                    break;
                case PointSide.NotConnected:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(desiredSide), desiredSide, null);
            }

            return PointSide.NotConnected;
        }

        private static ContinuousEntity FindEntityOnSide(ContinuousEntity entity, PointSide desiredSide,
            List<ContinuousEntity> remainingEntities)
        {
            foreach (var connectedEntity in remainingEntities.Where(e => e.Layer == entity.Layer))
            {
                var side = GetConnectedSide(entity, connectedEntity, desiredSide);

                if (side != PointSide.NotConnected)
                {
                    // Matching side names mean head-to-head or tail-to-tail contact; if entity's
                    // End touches the candidate's End, reversing the candidate lets the chain
                    // carry on from its new End.
                    if (side == desiredSide)
                    {
                        connectedEntity.Reverse();
                    }

                    return connectedEntity;
                }
            }

            return null;
        }

        /// <summary>
        /// Each entity is removed only when the caller moves past it, so the sequence must be
        /// enumerated to the end, as both walks in GetNext do.
        /// </summary>
        private static IEnumerable<ContinuousEntity> GetEntitiesOnSide(ContinuousEntity entity, PointSide desiredSide,
            List<ContinuousEntity> remainingEntities)
        {
            var lastEntity = entity;

            while (true)
            {
                var connectedEntity = FindEntityOnSide(lastEntity, desiredSide, remainingEntities);
                if (connectedEntity == null)
                {
                    yield break;
                }

                yield return connectedEntity;
                remainingEntities.Remove(connectedEntity);
                lastEntity = connectedEntity;
            }
        }

        /// <summary>
        ///     Gets the next set of connected entities or null if the current collection does not have any entities remaining.
        /// </summary>
        /// <returns>List of ContinuousEntity objects that are connected (if there is only one entity it may not be connected)</returns>
        public List<ContinuousEntity> GetNext()
        {
            if (_remainingEntities.Count == 0)
            {
                return null;
            }

            // A single leftover entity is dropped unless returnAllEntities was set; with more
            // remaining, an unconnected entity still comes back as a one-item list.
            if ((_remainingEntities.Count == 1) && !_returnAllEntities)
            {
                _remainingEntities.Clear();
                return null;
            }

            // Start
            var initialEntity = _remainingEntities[0];
            var output = new List<ContinuousEntity> {initialEntity};
            // Removing it first keeps it from matching itself during the walks.
            _remainingEntities.Remove(initialEntity);
            output.AddRange(GetEntitiesOnSide(initialEntity, PointSide.End, _remainingEntities));
            // ToList completes the backward walk first; inserting each at index 0 puts the
            // farthest first, so X then Y give [Y, X, initial, …].
            foreach (var entity in GetEntitiesOnSide(initialEntity, PointSide.Start, _remainingEntities).ToList())
            {
                output.Insert(0, entity);
            }

            return output;
        }
    }
}
