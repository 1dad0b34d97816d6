/*
 * Extends an arc to a line. The arc's circle is intersected with the line, and the hit nearest
 * closestPoint is chosen. The arc end nearer that hit is moved onto it, keeping the source's
 * layers, seam and dynamic entities.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities.Extends
{
    public static class ArcToLine
    {
        public static ContinuousEntity GetEntity(ArcEntity arcEntity, LineEntity lineEntity, Point2d closestPoint, ArcOutput output)
        {
            var circle = ArcHelper.ToCircle(arcEntity.Geometry);
            var intersectionPoint = ArcHelper.GetClosestIntersection(circle, lineEntity.Geometry, closestPoint);
            // No intersection yields null, which lets ArcTo fall through to its generic path.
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
