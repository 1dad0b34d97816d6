/*
 * Splits a set of continuous entities into chains whose end points meet within a fixed tolerance,
 * and returns one chain per GetNext call. The constructor copies the input into a working list.
 * Each GetNext takes the first entity left, follows matches forward from its end and backward from
 * its start, removes every chained entity from the list, and returns the chain in path order. A
 * matched entity may be reversed in place so that each entity's end meets the next one's start.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions
{
    using System.Collections.Generic;
    using System.Linq;

    class JoinIterator
    {
        #region Fields

        /// <summary>
        /// Entities not yet placed in a chain; GetNext shrinks this list, and the iterator is
        /// exhausted once it is empty.
        /// </summary>
        private List<Quaneren.Core.Entities.ContinuousEntity> remaining;
        #endregion Fields

        #region Constructors

        public JoinIterator(IEnumerable<Quaneren.Core.Entities.ContinuousEntity> entities)
        {
            this.remaining = entities.ToList();
        }

        #endregion Constructors

        #region Methods

        #region Tolerance Checks

        /// <summary>
        /// Which point of the second entity matched: none, its Start or its End.
        /// </summary>
        private enum PointSide
        {
            None,
            Start,
            End
        }

        /// <summary>
        /// Compares entity1's start with entity2's start first and then with its end, so Start wins
        /// when both lie within tolerance. Example: a start at (0,0) against an entity2 start at
        /// (0,0.00005) with tolerance 0.0001 gives Start.
        /// </summary>
        static PointSide IsStartInTolerance(Quaneren.Core.Entities.ContinuousEntity entity1,
            Quaneren.Core.Entities.ContinuousEntity entity2, double tolerance)
        {
            if (entity1.Start.IsWithinCircle(entity2.Start, tolerance))
            {
                return PointSide.Start;
            }

            if (entity1.Start.IsWithinCircle(entity2.End, tolerance))
            {
                return PointSide.End;
            }

            return PointSide.None;
        }

        /// <summary>
        /// Same test for entity1's end, again checking entity2's start before its end.
        /// </summary>
        static PointSide IsEndInTolerance(Quaneren.Core.Entities.ContinuousEntity entity1,
            Quaneren.Core.Entities.ContinuousEntity entity2, double tolerance)
        {
            if (entity1.End.IsWithinCircle(entity2.Start, tolerance))
            {
                return PointSide.Start;
            }

            if (entity1.End.IsWithinCircle(entity2.End, tolerance))
            {
                return PointSide.End;
            }

            return PointSide.None;
        }

        private static bool IsInTolerance(Quaneren.Core.Entities.ContinuousEntity entity1,
            Quaneren.Core.Entities.ContinuousEntity entity2, double tolerance)
        {
            var start = IsStartInTolerance(entity1, entity2, 0.0001);
            var end = IsEndInTolerance(entity1, entity2, 0.0001);

            return start != PointSide.None || end != PointSide.None;
        }

        #endregion Tolerance Checks

        #region Search for Joined Entities

        /// <summary>
        /// Returns the first entity in remaining that touches entity's start. An entity matched by
        /// its own start has Reverse called on it, so its end now meets entity's start and it can
        /// sit before entity in the chain.
        /// </summary>
        private static Quaneren.Core.Entities.ContinuousEntity FindEntityFromStartPoint(Quaneren.Core.Entities.ContinuousEntity entity,
            IEnumerable<Quaneren.Core.Entities.ContinuousEntity> remaining)
        {
            foreach (var lhandle in remaining)
            {
                var match = IsStartInTolerance(entity, lhandle, 0.0001);

                if (match == PointSide.None)
                {
                    continue;
                }

                if (match == PointSide.Start)
                {
                    lhandle.Reverse();
                }

                return lhandle;
            }

            return null;
        }

        /// <summary>
        /// Lazily walks backward: yields the entity found at the start, then recurses from that
        /// entity's start with it excluded. The sequence therefore runs outward from the seed and
        /// stops when nothing touches.
        /// </summary>
        private static IEnumerable<Quaneren.Core.Entities.ContinuousEntity> GetEntitiesFromStartPoint(
            Quaneren.Core.Entities.ContinuousEntity entity, IEnumerable<Quaneren.Core.Entities.ContinuousEntity> remaining)
        {
            var result = FindEntityFromStartPoint(entity, remaining);

            if (result == null)
            {
                yield break;
            }

            yield return result;

            // Excluding the found entity stops the walk from matching it again and looping back.
            var innerRemaining = remaining.Except(new[] { result });

            foreach (var ientity in GetEntitiesFromStartPoint(result, innerRemaining))
            {
                yield return ientity;
            }
        }

        /// <summary>
        /// Mirror of the start search: returns the first entity touching entity's end, reversing
        /// one matched by its own end so that its start follows entity's end.
        /// </summary>
        private static Quaneren.Core.Entities.ContinuousEntity FindEntityFromEndPoint(Quaneren.Core.Entities.ContinuousEntity entity,
            IEnumerable<Quaneren.Core.Entities.ContinuousEntity> remaining)
        {
            foreach (var lhandle in remaining)
            {
                var match = IsEndInTolerance(entity, lhandle, 0.0001);

                if (match == PointSide.None)
                {
                    continue;
                }

                if (match == PointSide.End)
                {
                    lhandle.Reverse();
                }

                return lhandle;
            }

            return null;
        }

        /// <summary>
        /// Forward walk from the seed's end, yielding entities in path order until nothing touches.
        /// </summary>
        private static IEnumerable<Quaneren.Core.Entities.ContinuousEntity> GetEntitiesFromEndPoint(
            Quaneren.Core.Entities.ContinuousEntity entity,
            IEnumerable<Quaneren.Core.Entities.ContinuousEntity> remaining)
        {
            var result = FindEntityFromEndPoint(entity, remaining);

            if (result == null)
            {
                yield break;
            }

            yield return result;

            var innerRemaining = remaining.Except(new[] { result });

            foreach (var ientity in GetEntitiesFromEndPoint(result, innerRemaining))
            {
                yield return ientity;
            }
        }

        #endregion Search for Joined Entities

        /// <summary>
        /// Returns the next chain, or null once the list is empty. With one entity left, that
        /// entity is dropped and null is returned, so a lone leftover never comes back as a chain.
        /// With two or more left, the result holds at least the seed.
        /// </summary>
        public Quaneren.Core.Entities.ContinuousEntity[] GetNext()
        {
            if (this.remaining.Count == 0)
            {
                return null;
            }

            if (this.remaining.Count == 1)
            {
                this.remaining.Clear();
                return null;
            }

            var entity = this.remaining[0];

            var result = new List<Quaneren.Core.Entities.ContinuousEntity> { entity };

            this.remaining.Remove(entity);

            // ToArray runs the lazy walk to completion before the loop below removes items from
            // this.remaining, which the walk enumerates; removing items mid-walk would make that
            // enumeration throw.
            var forward = GetEntitiesFromEndPoint(entity, this.remaining).ToArray();

            if (forward.Length > 0)
            {
                foreach (var newEntity in forward)
                {
                    result.Add(newEntity);
                    this.remaining.Remove(newEntity);
                }
            }

            // Skips the backward search when the forward walk used every entity.
            if (this.remaining.Count > 0)
            {
                var backward = GetEntitiesFromStartPoint(entity, this.remaining).ToArray();

                if (backward.Length > 0)
                {
                    foreach (var newEntity in backward)
                    {
                        // Backward entities come out nearest first, so inserting each at index 0
                        // puts the farthest first: seed S with backward B1 then B2 gives B2, B1,
                        // S, followed by the forward ones.
                        result.Insert(0, newEntity);
                        this.remaining.Remove(newEntity);
                    }
                }
            }

            return result.ToArray();
        }
        #endregion Methods
    }
}
