/*
 * Moves one end of a polyline onto the circle under an arc. It works only on the end segment
 * nearest closestPoint and then rebuilds the polyline's vertex list around the changed segment.
 */
using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities.Extends
{
    public static class PolyToArc
    {
        public static ContinuousEntity GetEntity(
            PolyEntity polyEntity,
            ArcEntity arcEntity,
            Point2d closestPoint)
        {
            var circle = ArcHelper.ToCircle(arcEntity.Geometry);
            var polyStart = polyEntity.Start;
            var polyEnd = polyEntity.End;
            var startDistance = polyStart.DistanceTo(closestPoint);
            var endDistance = polyEnd.DistanceTo(closestPoint);
            var lineToUse = startDistance < endDistance
                ? polyEntity.Geometry.Segments.First()
                : polyEntity.Geometry.Segments.Last();
            var intersectionPoint = ArcHelper.GetClosestIntersection(circle, lineToUse, closestPoint);

            if (!intersectionPoint.HasValue)
                return null;

            var startDistanceToInt = lineToUse.A.DistanceTo(intersectionPoint.Value);
            var endDistanceToInt = lineToUse.B.DistanceTo(intersectionPoint.Value);
            // Within the chosen segment, the endpoint nearer the intersection is replaced, which
            // can shorten or lengthen that segment.
            var geometry = startDistanceToInt < endDistanceToInt
                ? new Line2d(intersectionPoint.Value, lineToUse.B)
                : new Line2d(lineToUse.A, intersectionPoint.Value);

            // Hack to set up all points correctly
            var segments = polyEntity.Geometry.Segments.ToList();
            // The new Poly2d is built from every segment's A plus the last segment's B. A moved
            // first-segment B must therefore be copied into segments[1].A or it would be lost. A
            // moved last-segment A needs no such step, since it is read directly.
            if (startDistance < endDistance)
            {
                segments[0] = geometry;
                if (segments.Count > 1)
                    segments[1] = new Line2d(geometry.B, segments[1].B);
            }
            else
                segments[segments.Count - 1] = geometry;
            var newPoly =
                new Poly2d(
                    segments.Select(s => s.A)
                        .Concat(new []{ segments.Last().B }));

            return polyEntity.With(null, null, newPoly, null, null, null, null, null, null, null);
        }
    }
}
