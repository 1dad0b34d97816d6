/*
 * Computes tangent directions and angles on drawing entities, scales a continuous entity when one
 * of its ends is dragged, turns user length input into scale factors, tells which side of a curve
 * a point lies on, and computes bounds for rendering. The public GetTangentVector and
 * GetTangentAngle methods switch on the runtime entity type and hand off to private per-type
 * overloads. Most curve types find the curve parameter closest to the point and ask the curve for
 * its tangent there. Poly and Bezier-group entities instead look for an exact vertex or
 * control-point match first. All members are static and share no state.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Converters;
using JetBrains.Annotations;
using LineGroup = System.Collections.Generic.IEnumerable<Quaneren.Core.Entities.LineEntity>;


namespace Quaneren.Presentation.Pattern
{
    /// <summary>   Helper-Klasse für Entities beim Zeichnen. </summary>
    [Localizable(false)]
    public static class EntityHelpers
    {
        private static Point2d? GetTangentVector(ArcEntity entity, Point2d point)
        {
            // Searching for the closest parameter means the point need not lie exactly on the arc.
            var t = entity.Curve.GetClosestTval(point);
            return entity.Curve.TangentAtT(t);
        }

        private static Point2d? GetTangentVector(BezierEntity entity, Point2d point)
        {
            var t = entity.Geometry.GetClosestTval(point);
            return entity.Geometry.TangentAtT(t);
        }

        /// <summary>
        /// Maps a control-point index to the neighbouring index that is a multiple of three. For
        /// example, 4 gives 3, 5 gives 6 and 6 stays 6. For any non-negative index, one of the
        /// three checks matches.
        /// </summary>
        private static int GetCurvePointIndex(int controlIndex)
        {
            if (controlIndex % 3 == 0) return controlIndex;
            if ((controlIndex - 1) % 3 == 0) return controlIndex - 1;
            if ((controlIndex + 1) % 3 == 0) return controlIndex + 1;
            return -1;
        }

        private static Point2d GetTangentAtIndex(BezierGroupEntity entity, int index, int count)
        {
            // Spreads indices linearly over the range 0 to 1. For example, index 3 with 7 control
            // points gives t = 3 / 6 = 0.5.
            var t = (double)index / (count - 1);
            return entity.Curve.TangentAtT(t);
        }

        private static Point2d? GetTangentVector(BezierGroupEntity entity, Point2d point)
        {
            var controlPoints = entity.Geometry.ControlPoints.ToList();
            // The point is found only if it equals a control point exactly; otherwise the closest
            // curve parameter is used.
            var index = controlPoints.IndexOf(point);
            if (index == -1)
            {
                var t = entity.Curve.GetClosestTval(point);
                return entity.Curve.TangentAtT(t);
            }

            // Punkt an den Enden
            if (index == 0 || index == 1) return entity.StartVector;
            // The last two control points likewise share the end direction.
            if (index == controlPoints.Count - 1 || index == controlPoints.Count - 2)
                return entity.EndVector;

            // Punkt dazwischen
            var curvePointIndex = EntityHelpers.GetCurvePointIndex(index);
            return curvePointIndex == -1
                ? Point2d.Zero
                : GetTangentAtIndex(entity, curvePointIndex, controlPoints.Count);
        }

        private static Point2d? GetTangentVector(CircleEntity entity, Point2d point)
        {
            var t = entity.Geometry.GetClosestTval(point);
            return entity.Geometry.TangentAtT(t);
        }

        private static Point2d? GetTangentVector(EllipseEntity entity, Point2d point)
        {
            var t = entity.Geometry.GetClosestTval(point);
            return entity.Geometry.TangentAtT(t);
        }

        /// <summary>
        /// A line has one direction everywhere, so the point is not needed.
        /// </summary>
        private static Point2d? GetTangentVector(LineEntity entity)
        {
            return entity.StartVector;
        }

        private static Point2d? GetTangentVector(PolyEntity entity, Point2d point)
        {
            var geometry = entity.Geometry;
            var index = geometry.IndexOf(point);
            if (index == -1)
            {
                // For a point that is not a vertex, the unit direction of the closest segment is
                // returned. No segment found gives the zero vector.
                var segmentIndex = geometry.ClosestSegment(point);
                return segmentIndex == -1 ? Point2d.Zero : geometry.Segments.ElementAt(segmentIndex).V.Unit();
            }

            // At the first vertex there is no incoming segment, so the start vector is used.
            if (index == 0) return entity.StartVector;

            // At any other vertex the incoming segment is returned without normalising. For
            // example, previous (0,0) and vertex (3,4) give (3,4).
            var prev = geometry[index - 1];
            return geometry[index] - prev;
        }

        private static Point2d? GetTangentVector(SplineEntity entity, Point2d point)
        {
            var t = entity.Curve.GetClosestTval(point);
            return entity.Curve.TangentAtT(t);
        }

        public static Point2d? GetTangentVector(Entity entity, Point2d point)
        {
            // A rectangle is measured through its poly form. Unhandled types give the zero vector
            // rather than null.
            switch (entity)
            {
                case ArcEntity arc:
                    return GetTangentVector(arc, point);
                case BezierEntity bezier:
                    return GetTangentVector(bezier, point);
                case BezierGroupEntity bezierGroup:
                    return GetTangentVector(bezierGroup, point);
                case CircleEntity circle:
                    return GetTangentVector(circle, point);
                case EllipseEntity ellipse:
                    return GetTangentVector(ellipse, point);
                case LineEntity line:
                    return GetTangentVector(line);
                case PolyEntity poly:
                    return GetTangentVector(poly, point);
                case RectangleEntity rect:
                    return GetTangentVector(rect.AsPoly, point);
                case SplineEntity spline:
                    return GetTangentVector(spline, point);
                default:
                    return Point2d.Zero;
            }
        }

        public static double GetTangentAngle(Entity entity, Point2d point)
        {
            var vector = GetTangentVector(entity, point);
            // A null vector yields an angle of 0.
            return vector?.Angle ?? 0;
        }

        public static double GetTangentAngle([NotNull] PolyEntity entity, int pointIndex)
        {
            if (pointIndex == 0)
            {
                // On a closed poly the first point is also the last, so the start and end angles
                // are averaged. They are averaged as unit vectors, so angles on either side of the
                // wrap-around still give the bisector.
                return entity.IsClosed
                    ? (entity.StartVector.Unit() + entity.EndVector.Unit()).Angle
                    : entity.StartVector.Angle;
            }

            // The last vertex takes the angle of the end vector reversed, that is, turned by 180
            // degrees.
            if (pointIndex == entity.Geometry.Count - 1)
            {
                var point = entity.EndVector;
                return (-point).Angle;
            }

            var precedingPoint = entity.Geometry[pointIndex - 1];
            var centerPoint = entity.Geometry[pointIndex];
            var followingPoint = entity.Geometry[pointIndex + 1];

            // Both neighbouring segments are normalised so that the longer one does not dominate
            // the average.
            var startV = (centerPoint - precedingPoint).Unit();
            var endV = (followingPoint - centerPoint).Unit();

            // The average of the two unit vectors bisects the corner. For example, incoming (1,0)
            // and outgoing (0,1) give (0.5,0.5), which is 45 degrees. Halving the sum does not
            // change the angle.
            return ((startV + endV) / 2).Angle;
        }


        public static double GetTangentAngle(BezierGroupEntity entity, int pointIndex)
        {
            // The control point is projected onto the curve, and the tangent is then taken from
            // the geometry at that parameter.
            var point = entity.Geometry.GetControlPoint(pointIndex);
            var t = entity.Curve.GetClosestTval(point);
            var tangent = entity.Geometry.TangentAtT(t);
            return tangent.Angle;
        }

        public static double GetTangentAngle(SplineEntity entity, int pointIndex)
        {
            var point = entity.Geometry.GetControlPoint(pointIndex);
            var t = entity.Curve.GetClosestTval(point);
            var tangent = entity.Geometry.TangentAtT(t);
            return tangent.Angle;
        }

        /// <summary>
        /// Only these three types have index-based angles; every other entity gets 0.
        /// </summary>
        public static double GetTangentAngle([NotNull] Entity entity, int pointIndex)
        {
            switch (entity)
            {
                case PolyEntity poly:
                    return GetTangentAngle(poly, pointIndex);
                case BezierGroupEntity bezierGroup:
                    return GetTangentAngle(bezierGroup, pointIndex);
                case SplineEntity spline:
                    return GetTangentAngle(spline, pointIndex);
                default:
                    return 0d;
            }
        }

        /// <summary>
        /// The end that is not dragged is the pivot. The entity is scaled by new length over old
        /// length and rotated by the change in direction about the pivot, and this is applied to a
        /// clone so the original is left unchanged. Example: start (0,0), end (10,0), end dragged
        /// to (0,5): the pivot is (0,0), scale is 5 / 10 = 0.5, and the rotation is 90 degrees.
        /// Rectangles are returned unchanged.
        /// </summary>
        [NotNull]
        public static Entity GetScaledEntity([NotNull] ContinuousEntity entity, Point2d position, bool isPositionStart, Point2d displacement)
        {
            // ReSharper disable once InvertIf
            if (entity is RectangleEntity)
            {
                return entity;
            }

            var point = position + displacement;
            var scalePoint = isPositionStart ? entity.End : entity.Start;
            var distanceWas = (entity.End - entity.Start).Abs();
            var distanceNow = (point - scalePoint).Abs();
            var scale = distanceNow / distanceWas;

            if (isPositionStart)
            {
                // Dragging the start measures the old direction from the end, so both angles are
                // taken from the pivot.
                var angleWas = (entity.Start - entity.End).Angle;
                var angleNow = (point - scalePoint).Angle;
                var rotation = angleNow - angleWas;
                var transform = new Transform2d();
                // The transform moves the pivot to the origin, scales, rotates, then moves back,
                // so the pivot stays where it is.
                transform.Translate(-scalePoint);
                transform.Scale(scale);
                transform.Rotate(rotation);
                transform.Translate(scalePoint);
                var scaledEntity = entity.Clone();
                scaledEntity.Transform(transform);
                return scaledEntity;
            }
            else
            {
                var angleWas = (entity.End - entity.Start).Angle;
                var angleNow = (point - scalePoint).Angle;
                var rotation = angleNow - angleWas;
                var transform = new Transform2d();
                transform.Translate(-scalePoint);
                transform.Scale(scale);
                transform.Rotate(rotation);
                transform.Translate(scalePoint);
                var scaledEntity = entity.Clone();
                scaledEntity.Transform(transform);
                return scaledEntity;
            }
        }

        [NotNull]
        public static Transform2d GetScaleTransform(Point2d point, double scale)
        {
            // Scales about the given point by moving it to the origin and back.
            var transform = new Transform2d();
            transform.Translate(-point);
            transform.Scale(scale);
            transform.Translate(point);
            return transform;
        }

        public static double GetScalar([NotNull] ContinuousEntity entity, string lengthString, DistanceUnits lengthUnits)
        {
            // Input that cannot be parsed gives 1, which leaves the size unchanged. Native lengths
            // become a ratio to the entity's arc length, percentages are divided by 100 (50 gives
            // 0.5), and fractional units throw.
            if (!double.TryParse(lengthString, out var length)) return 1;
            switch (lengthUnits)
            {
                case DistanceUnits.Native:
                    return LengthUnitsConverter.CurrentConverter.ToNative(length) / entity.GetArcLength();
                case DistanceUnits.Fractional:
                    throw new NotSupportedException();
                case DistanceUnits.Percentage:
                    return length / 100d;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Same conversion as the string overload, without the parsing step.
        /// </summary>
        public static double GetScalar([NotNull] ContinuousEntity entity, double length, DistanceUnits lengthUnits)
        {
            switch (lengthUnits)
            {
                case DistanceUnits.Native:
                    return LengthUnitsConverter.CurrentConverter.ToNative(length) / entity.GetArcLength();
                case DistanceUnits.Fractional:
                    throw new NotSupportedException();
                case DistanceUnits.Percentage:
                    return length / 100d;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static int GetSign(ContinuousEntity entity, Point2d point)
        {
            // Approximates the entity as a Poly2d built with 0.1 and tests the side against it.
            return EntityHelpers.GetSign(entity.GetPoly(new PositiveDouble(0.1)), point);
        }

        public static int GetSign(Poly2d poly, Point2d point)
        {
            var segmentIndex = poly.ClosestSegment(point);
            var curveSegment = poly.GetSegment(segmentIndex);

            var p = curveSegment.A;
            var a = (curveSegment.B - p).Angle;

            // Rotates the point into the closest segment's frame, so the segment runs along +X
            // from A.
            var pInSystem = (point - p).Rotate(-a);

            // A negative local Y gives +1; a point on the segment's line or above it gives -1. For
            // example, segment (0,0)-(1,0) and point (0.5,-2) give Y = -2, so +1.
            return pInSystem.Y < 0 ? +1 : -1;
        }

        /// <summary>
        /// Point entities without a label, or on a drill or punch layer, use bare point bounds; the
        /// others use the entity's full bounds. The tool map is consulted only when the label is
        /// not blank.
        /// </summary>
        public static RectangularBounds GetBoundsForRendering(this Entity entity, ToolMap toolMap, out bool isPointEntity)
        {
            if (entity is PointEntity pointEntity)
            {
                isPointEntity = true;

                // ReSharper disable once ComplexConditionExpression
                return string.IsNullOrWhiteSpace(pointEntity.Label) || toolMap[entity.Layer].ProcessType == ProcessType.Drill
                                                                    || toolMap[entity.Layer].ProcessType == ProcessType.Punch
                           ? pointEntity.GetPointBounds()
                           : entity.GetBounds();
            }

            isPointEntity = false;
            return entity.GetBounds();
        }

        public static RectangularBounds GetBoundsForRendering(this System.Collections.Generic.IEnumerable<Entity> entities, ToolMap toolMap)
        {
            // Combines the rendering bounds of all entities and ignores the point-entity flag.
            return new RectangularBounds(entities.Select(e => GetBoundsForRendering(e, toolMap, out var _)));
        }
    }
}
