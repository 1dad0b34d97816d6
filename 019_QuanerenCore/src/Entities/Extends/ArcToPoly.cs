/*
 * Extends an arc to a polyline by treating only the poly's end segment nearest closestPoint as the
 * target line. The nearer arc end is then moved onto the chosen intersection, as for a single
 * line.
 */
using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities.Extends
{
    public static class ArcToPoly
    {
        public static ContinuousEntity GetEntity(
            ArcEntity arcEntity,
            PolyEntity polyEntity,
            Point2d closestPoint,
            ArcOutput output)
        {
            var circle = ArcHelper.ToCircle(arcEntity.Geometry);
            var polyStart = polyEntity.Start;
            var polyEnd = polyEntity.End;
            var startDistance = polyStart.DistanceTo(closestPoint);
            var endDistance = polyEnd.DistanceTo(closestPoint);
            // A tie between the two distances selects the last segment. Only this segment is
            // tested, so hits on inner segments are never found here.
            var lineToUse = startDistance < endDistance
                ? polyEntity.Geometry.Segments.First()
                : polyEntity.Geometry.Segments.Last();
            var intersectionPoint = ArcHelper.GetClosestIntersection(circle, lineToUse, closestPoint);

            // Null here still reaches ArcTo's Fallback, which intersects the whole poly.
            if (!intersectionPoint.HasValue)
                return null;

            var distanceToStart = intersectionPoint.Value.DistanceTo(arcEntity.Start);
            var distanceToEnd = intersectionPoint.Value.DistanceTo(arcEntity.End);
            var endToKeep = distanceToStart < distanceToEnd ? arcEntity.Start : arcEntity.End;

            var geometry = ArcHelper.GetGeometry(arcEntity, endToKeep, intersectionPoint.Value, output);

            return new ArcEntity(
                arcEntity.Layer,
                arcEntity.SecondaryLayers,
                geometry,
                arcEntity.Seam,
                arcEntity.DynamicEntities);
        }
    }
}
