/*
 * Measures how far along an entity a point lies. It finds the nearest location on the entity to
 * the point and takes the path length from the entity's start to that location. GetDistance picks
 * the method by entity type, and rectangles are measured in their polygon form. Any other type
 * throws NotSupportedException.
 */
using System;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Pattern
{
    public static class NotchUtilities
    {
        private static double GetDistanceAsLine(LineEntity entity, Point2d point)
        {
            Point2d closestPointOnCurve = entity.Geometry.ClosestCurvePoint(point);
            // On a straight line, the distance from A to the projected point equals the path
            // length up to it.
            var line = new Line2d(entity.A, closestPointOnCurve);
            return line.Length;
        }

        private static double GetDistanceAsPoly(PolyEntity entity, Point2d point)
        {
            Poly2d geometry = entity.Geometry;
            int segmentIndex = geometry.ClosestSegment(point);
            Line2d segment = geometry.GetSegment(segmentIndex);
            Point2d closestPointOnCurve = segment.ClosestCurvePoint(point);

            // The lengths of all segments before the closest one, plus the partial length within
            // it. For example, segments of 3 and 4 with the point projecting 1 into the second
            // give 3 + 1 = 4.
            return geometry.PolygonSegments.Take(segmentIndex).Sum(s => s.Length) + new Line2d(segment.A, closestPointOnCurve).Length;
        }

        private static double GetDistanceAsCurve(CurveEntity entity, Point2d point)
        {
            // Finds the curve parameter of the nearest point, then turns it into arc length from
            // the curve's start.
            double tValue = entity.Curve.GetClosestTval(point);
            return entity.Curve.ArcLengthAtT(tValue);
        }

        public static double GetDistance(Entity entity, Point2d point)
        {
            switch (entity)
            {
                case LineEntity lineEntity:
                    return GetDistanceAsLine(lineEntity, point);
                case PolyEntity polyEntity:
                    return GetDistanceAsPoly(polyEntity, point);
                case RectangleEntity rectangleEntity:
                    return GetDistanceAsPoly(rectangleEntity.AsPoly, point);
                case CurveEntity curveEntity:
                    return GetDistanceAsCurve(curveEntity, point);
                default:
                    throw new NotSupportedException("Entity type not supported for notch utility function.");
            }
        }
    }
}
