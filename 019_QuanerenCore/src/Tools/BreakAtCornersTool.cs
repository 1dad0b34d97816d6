/*
 * Splits a polyline or rectangle into separate entities at each joint where the direction turns by
 * at least a given angle. Rectangles are first converted to a PolyEntity, break indices are
 * collected from adjacent segment pairs, and the entity's own Split produces the pieces, which are
 * yielded lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

// ReSharper disable once CheckNamespace
namespace Quaneren.Core.Tools
{
    public class BreakAtCornersTool
    {
        /// <summary>
        /// Matches the cases GetPolyEntity accepts; other types throw InvalidOperationException
        /// once enumeration starts, because BreakAtCorners is an iterator.
        /// </summary>
        public static bool IsSupportedEntityType(Entity entity)
        {
            return entity is PolyEntity || entity is RectangleEntity;
        }

        private static PolyEntity GetPolyEntity(Entity entity)
        {
            switch (entity)
            {
                case PolyEntity e:
                    return e;

                case RectangleEntity e:
                    return e.AsPoly;

                default:
                    throw new InvalidOperationException("Type not supported.");
            }
        }

        public static IEnumerable<Entity> BreakAtCorners(Entity entity, double minimumAngle)
        {
            var polyEntity = GetPolyEntity(entity);

            // First find all locations where the angle between segments reaches the minimum angle.
            var segmentList = polyEntity.Geometry.Segments.ToList();
            var segmentsToBreakAfterList = new List<Int32>();
            for (int i = 0; i < (segmentList.Count - 1); i++)
            {
                var segment1 = segmentList[i];
                var segment2 = segmentList[i + 1];

                var p1 = segment1.V;
                var p2 = segment2.V;

                var dTheta = Point2d.AngleBetween(p1, p2);

                // The 0.001 allowance lets angles that fall just short of minimumAngle through
                // rounding still count.
                if (dTheta >= (minimumAngle - 0.001))
                {
                    // Stores the index of the second segment of the pair, so a turn between
                    // segments 0 and 1 records 1.
                    segmentsToBreakAfterList.Add(i + 1);
                }
            }

            // With no corners nothing is yielded, not even the input entity.
            if (segmentsToBreakAfterList.Count == 0)
            {
                yield break;
            }

            var result = polyEntity.Split(segmentsToBreakAfterList.ToArray());
            if (result.Type == EntitySplitResult.SplitType.None)
            {
                yield break;
            }

            foreach (ContinuousEntity entity2 in result.Result)
            {
                yield return entity2;
            }
        }
    }
}
