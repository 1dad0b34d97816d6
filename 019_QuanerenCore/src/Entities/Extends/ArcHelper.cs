/*
 * Extends arcs and lines against each other using the full circle an arc lies on. Circle-line
 * intersections are found, and one is chosen either by distance to a point or by fraction along
 * the line. GetGeometry then rebuilds the arc so that one of its ends sits on the chosen point.
 */
using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities.Extends
{
    public static class ArcHelper
    {
        /// <summary>
        /// Keeps the arc's layers, seam and dynamic entities but drops its angular span; the
        /// resulting circle is always counterclockwise.
        /// </summary>
        public static CircleEntity ToCircle(ArcEntity entity)
        {
            return new CircleEntity(
                entity.Layer,
                entity.SecondaryLayers,
                new Circle2d(
                    entity.Center,
                    entity.Radius,
                    CircularDirection.Counterclockwise),
                entity.Seam,
                entity.DynamicEntities);
        }

        public static Circle2d ToCircle(Arc2d geometry)
        {
            return new Circle2d(geometry.Center, geometry.Radius, CircularDirection.Counterclockwise);
        }

        /// <summary>
        /// Uses the Ray intersection style with a 0.001 tolerance and returns the hit nearest
        /// point, or null when there is none.
        /// </summary>
        public static Point2d? GetClosestIntersection(Circle2d circle, Line2d line, Point2d point)
        {
            var items = from value in circle.IntersectLine(line, 0.001, Curve2d.LineIntersectionStyle.Ray)
                    select circle.AtT(value)
                    into p
                    select new
                    {
                        Point = p,
                        Distance = p.DistanceTo(point)
                    }
                    into a
                    orderby a.Distance
                    select a;

            var first = items.FirstOrDefault();

            return first?.Point;
        }

        /// <summary>
        /// Chooses by fraction along the line instead of by distance. Hits at or before 0 are
        /// ignored when fromStart is set, and hits at or beyond 1 otherwise. With fractions -0.2,
        /// 0.3 and 0.8: fromStart with wantFirst gives 0.3, fromStart alone gives 0.8, wantFirst
        /// alone gives 0.8, and neither gives -0.2.
        /// </summary>
        public static Point2d? GetIntersectionFromEnd(Circle2d circle, Line2d line, bool fromStart, bool wantFirst)
        {
            var sortedItems = (from value in circle.IntersectLine(line, 0.001, Curve2d.LineIntersectionStyle.Ray)
                        select circle.AtT(value)
                        into p
                        select new
                        {
                            Point = p,
                            Fraction = line.FractionOf(p)
                        }
                        into a
                        orderby a.Fraction
                        select a).ToList();

            if (!sortedItems.Any())
                return null;

            if (fromStart)
            {
                var first = wantFirst ? sortedItems.FirstOrDefault(i => i.Fraction > 0) : sortedItems.LastOrDefault(i => i.Fraction > 0);
                if (first != null)
                    return first.Point;
            }
            else
            {
                var first = wantFirst ? sortedItems.LastOrDefault(i => i.Fraction < 1) : sortedItems.FirstOrDefault(i => i.Fraction < 1);
                if (first != null)
                    return first.Point;
            }

            return null;
        }

        public static Arc2d GetGeometry(ArcEntity entity, Point2d point, Point2d intersectionPoint, ArcOutput output)
        {
            // Only a point within 0.001 of Start takes this branch, where the intersection
            // replaces Start. Passing through Middle keeps the rebuilt arc running through the old
            // middle.
            if (entity.Start.IsWithinCircle(point, 0.001))
            {
                var other = new Arc2d(intersectionPoint, entity.Middle, entity.End);
                // ExtensionOnly returns just the added piece: it begins at the new start angle and
                // sweeps the new sweep minus the old one.
                return output == ArcOutput.ExtensionOnly
                    ? new Arc2d(
                        entity.Center,
                        entity.Radius,
                        other.StartAngle,
                        other.SweepAngle - entity.SweepAngle,
                        false)
                    : other;
            }

            // Otherwise Start stays and the intersection becomes the end; the added piece starts
            // at the old end angle.
            var internalArc = new Arc2d(entity.Start, entity.Middle, intersectionPoint);
            return output == ArcOutput.ExtensionOnly
                ? new Arc2d(
                    entity.Center,
                    entity.Radius,
                    entity.StartAngle + entity.SweepAngle,
                    internalArc.SweepAngle - entity.SweepAngle,
                    false)
                : internalArc;
        }
    }
}
