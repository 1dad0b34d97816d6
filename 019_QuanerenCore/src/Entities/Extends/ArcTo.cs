/*
 * Extends an arc toward a destination entity, trying the line and poly handlers first and falling
 * back to intersecting the arc's circle with the whole destination.
 */
using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities.Extends
{
    public static class ArcTo
    {
        /// <summary>
        /// Uses a looser 0.011 tolerance and the hit nearest closestPoint, returning null when
        /// nothing intersects. The arc end nearer that hit is passed to GetGeometry, which moves
        /// that end onto it.
        /// </summary>
        private static ContinuousEntity Fallback(
            ArcEntity source,
            ContinuousEntity destination,
            Point2d closestPoint,
            ArcOutput output)
        {
            var circle = ArcHelper.ToCircle(source);
            var intersections = circle.GetIntersectionPoints(destination, 0.011).ToArray();

            if (intersections.Length == 0)
                return null;

            var intersection = intersections.OrderBy(p => p.DistanceTo(closestPoint)).First();

            var distanceToStart = intersection.DistanceTo(source.Start);
            var distanceToEnd = intersection.DistanceTo(source.End);
            var endToKeep = distanceToStart < distanceToEnd ? source.Start : source.End;

            var geometry = ArcHelper.GetGeometry(source, endToKeep, intersection, output);

            return new ArcEntity(
                source.Layer,
                source.SecondaryLayers,
                geometry,
                source.Seam,
                source.DynamicEntities);
        }

        public static ContinuousEntity GetExtendedArc(
            ArcEntity source,
            ContinuousEntity destination,
            Point2d closestPoint,
            ArcOutput output)
        {
            // Each ?? step runs only when the previous one yields null, so a line or poly handler
            // that finds no intersection still reaches Fallback.
            return destination.As(
                       (LineEntity entity) => ArcToLine.GetEntity(source, entity, closestPoint, output))
                   ?? destination.As(
                       (PolyEntity entity) => ArcToPoly.GetEntity(source, entity, closestPoint, output))
                   ?? Fallback(source, destination, closestPoint, output);
        }
    }
}
