/*
 * Moves one end of a line onto the circle under an arc. GetEntity picks the hit nearest a point
 * and moves whichever line end is nearer it. The GetEntityFromEnd overloads pick the hit by
 * fraction along the line and move A when fromStart is set, otherwise B.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities.Extends
{
    public static class LineToArc
    {
        public static ContinuousEntity GetEntity(
            LineEntity lineEntity,
            ArcEntity arcEntity,
            Point2d closestPoint)
        {
            var circle = ArcHelper.ToCircle(arcEntity.Geometry);
            var intersectionPoint = ArcHelper.GetClosestIntersection(circle, lineEntity.Geometry, closestPoint);
            if (!intersectionPoint.HasValue)
                return null;

            var distanceToStart = lineEntity.A.DistanceTo(intersectionPoint.Value);
            var distanceToEnd = lineEntity.B.DistanceTo(intersectionPoint.Value);
            // Example: with A=(0,0), B=(10,0) and a hit at (2,0), A is 2 away and B is 8, so A is
            // replaced and the line becomes (2,0)-(10,0). On a tie, B is replaced.
            var geometry = distanceToStart < distanceToEnd
                ? new Line2d(intersectionPoint.Value, lineEntity.B)
                : new Line2d(lineEntity.A, intersectionPoint.Value);
            return lineEntity.WithGeometry(geometry);
        }

        public static ContinuousEntity GetEntityFromEnd(
            LineEntity lineEntity,
            ArcEntity arcEntity,
            bool fromStart,
            bool wantFirst)
        {
            var circle = ArcHelper.ToCircle(arcEntity.Geometry);
            var intersectionPoint = ArcHelper.GetIntersectionFromEnd(circle, lineEntity.Geometry, fromStart, wantFirst);
            if (!intersectionPoint.HasValue)
                return null;

            // The moved end follows fromStart rather than distance, matching the side
            // GetIntersectionFromEnd searched from.
            var geometry = fromStart
                ? new Line2d(intersectionPoint.Value, lineEntity.B)
                : new Line2d(lineEntity.A, intersectionPoint.Value);
            return lineEntity.WithGeometry(geometry);
        }

        public static ContinuousEntity GetEntityFromEnd(
            Line2d lineGeometry,
            ArcEntity arcEntity,
            bool fromStart,
            bool wantFirst)
        {
            var circle = ArcHelper.ToCircle(arcEntity.Geometry);
            var intersectionPoint = ArcHelper.GetIntersectionFromEnd(circle, lineGeometry, fromStart, wantFirst);
            if (!intersectionPoint.HasValue)
                return null;

            var geometry = fromStart
                ? new Line2d(intersectionPoint.Value, lineGeometry.B)
                : new Line2d(lineGeometry.A, intersectionPoint.Value);
            // With no source entity, the result gets the default layer, no secondary layers, an
            // empty seam and an empty dynamic entity collection.
            return new LineEntity(Layer.DefaultLayer, new ReadOnlyCollection<Layer>(new List<Layer>()), geometry, Seam.EmptySeam, new DynamicEntityCollection().AsReadOnly());
        }
    }
}
