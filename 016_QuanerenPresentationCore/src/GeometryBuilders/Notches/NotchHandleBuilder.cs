/*
 * Builds the single drag handle for a notch on a continuous entity and turns each dragged point
 * into a new notch position. The point is projected onto the entity to get its arc distance from
 * the start (GetDistance). ToNotchDistance then converts that distance into the notch's placement
 * and units and clamps it, and WithDistanceFromPoint wraps the result in a new notch.
 * MutatePosition uses this to redraw the notch and move the handle during a drag, and
 * CreateEntityWithPosition returns the entity with the notch replaced. Both measure against the
 * entity and notch captured at construction.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.VisualModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using RectEntity = Quaneren.Core.Entities.RectangleEntity;

namespace Quaneren.Presentation.Core.GeometryBuilders.Notches
{
    internal sealed class NotchHandleBuilder : GeometryHandleBuilder, IGeometryHandleBuilder
    {
        private readonly IToolHost _host;
        private readonly Notch _notch;
        private readonly ContinuousEntity _entity;
        private readonly IToolMapSource _toolMapSource;

        public NotchHandleBuilder(IToolHost host, EntityVisual visual, Notch notch, IToolMapSource toolMapSource) : base(visual)
        {
            _host = host;
            _notch = notch;
            // The cast throws if the visual's entity is not a ContinuousEntity, so this builder is
            // only usable for continuous entities.
            _entity = (ContinuousEntity)visual.Entity;
            _toolMapSource = toolMapSource;
        }

        private static double GetDistanceAsLine(LineEntity entity, Point2d point)
        {
            // The distance runs from A to the closest point on the line. For example, with A at
            // (0,0), B at (10,0) and a point at (4,3), the closest point is (4,0) and the distance
            // is 4.
            var p = entity.Geometry.ClosestCurvePoint(point);
            var l = new Line2d(entity.A, p);
            return l.Length;
        }

        private static double GetDistanceAsPoly(PolyEntity entity, Point2d point)
        {
            Poly2d poly = entity.Geometry;
            var n = poly.ClosestSegment(point);
            Line2d l = poly.GetSegment(n);

            Point2d p = l.ClosestCurvePoint(point);

            // Sums the lengths of the n segments before the closest one and adds the partial
            // length along that segment. For example, with segment lengths 5 and 5, a point one
            // unit along segment 2 gives 5 + 5 + 1 = 11.
            double distance = poly.PolygonSegments
                .Take(n)
                .Sum(s => s.Length) + new Line2d(l.A, p).Length;

            return distance;
        }

        private static double GetDistanceAsCurve(CurveEntity entity, Point2d point)
        {
            // Finds the curve parameter nearest the point, then measures the arc length from the
            // curve's start up to that parameter.
            var t = entity.Curve.GetClosestTval(point);
            return entity.Curve.ArcLengthAtT(t);
        }

        /// <summary>
        /// Gets the distance of the point from the start of the entity.
        /// </summary>
        public static double GetDistance(Entity entity, Point2d point)
        {
            // Rectangles are measured through their poly form. Any entity type not listed here
            // throws, so a new notchable entity type needs its own branch.
            if (entity is LineEntity line)
            {
                return GetDistanceAsLine(line, point);
            }

            if (entity is PolyEntity poly)
            {
                return GetDistanceAsPoly(poly, point);
            }

            if (entity is RectangleEntity rectangle)
            {
                return GetDistanceAsPoly(rectangle.AsPoly, point);
            }

            if (entity is CurveEntity curve)
            {
                return GetDistanceAsCurve(curve, point);
            }

            throw new NotSupportedException($"Notches not fully supported on entity type: {entity.GetType()}");
        }

        private static double ConstrainDistance(double distance, double minimum, double maximum)
        {
            if (distance < minimum)
            {
                return minimum;
            }

            return distance > maximum ? maximum : distance;
        }

        private static double ConvertToFractional(double length, double distance)
        {
            return distance / length;
        }

        private static double ConvertToPercentage(double length, double distance)
        {
            return (distance / length) * 100;
        }

        /// <summary>
        /// Converts an arc distance from the start into the notch's own reference. Example with
        /// length 200 and distance 150: Start gives 150, 0.75 or 75; Middle uses center 100 and
        /// gives 50, 0.25 or 25; End gives 50, 0.25 or 25. Out-of-range input is clamped, so
        /// distance 250 with Start in Native units gives 200. With a length of 0, the fractional
        /// units divide by zero, and a NaN result passes through ConstrainDistance unchanged
        /// because every comparison with NaN is false.
        /// </summary>
        public static double ToNotchDistance(Placement placement, DistanceUnits units, double length, double distance)
        {
            switch (placement)
            {
                case Placement.Start:
                    switch (units)
                    {
                        case DistanceUnits.Native:
                            return ConstrainDistance(distance, 0, length);
                        case DistanceUnits.Fractional:
                            return ConstrainDistance(ConvertToFractional(length, distance), 0, 1);
                        case DistanceUnits.Percentage:
                            return ConstrainDistance(ConvertToPercentage(length, distance), 0, 100);
                    }

                    break;

                case Placement.Middle:
                    var center = length / 2;

                    switch (units)
                    {
                        case DistanceUnits.Native:
                            return ConstrainDistance(distance - center, -center, center);
                        case DistanceUnits.Fractional:
                            return ConstrainDistance(ConvertToFractional(length, distance - center), -0.5, 0.5);
                        case DistanceUnits.Percentage:
                            return ConstrainDistance(ConvertToPercentage(length, distance - center), -50, 50);
                    }

                    break;

                case Placement.End:
                    switch (units)
                    {
                        case DistanceUnits.Native:
                            return ConstrainDistance(length - distance, 0, length);
                        case DistanceUnits.Fractional:
                            return ConstrainDistance(ConvertToFractional(length, length - distance), 0, 1);
                        case DistanceUnits.Percentage:
                            return ConstrainDistance(ConvertToPercentage(length, length - distance), 0, 100);
                    }

                    break;
            }

            // Reached only for placement or unit values that have no case above.
            throw new NotSupportedException("Notch placement or distance units not supported.");
        }

        /// <summary>
        /// Keeps the notch's placement and units and replaces only its distance. The total length
        /// comes from GetArcLength, so it has to agree with the measure that GetDistance uses.
        /// </summary>
        public static Notch WithDistanceFromPoint(ContinuousEntity entity, Notch notch, Point2d point)
        {
            return notch.WithPosition(
                notch.Position.WithDistance(
                    ToNotchDistance(
                        notch.Position.Placement,
                        notch.Position.DistanceUnits,
                        entity.GetArcLength(),
                        GetDistance(entity, point))));
        }

        private void MutatePosition(GeometryHandle handle, Point2d point)
        {
            // Throws instead of updating a shape that is no longer in the visual's dynamic entity
            // shapes.
            if (!Visual.DynamicEntityShapes.ContainsKey(_notch))
            {
                throw new InvalidOperationException("The mutation notch is no longer part of the entity visual's dynmaic entity shapes.");
            }

            Notch notch = WithDistanceFromPoint(_entity, _notch, point);

            // Removes the captured notch and appends the new one, so the notch moves to the end of
            // the list. Remove depends on the list still containing an entry equal to _notch.
            List<DynamicEntity> updated = _entity.DynamicEntities.ToList();
            updated.Remove(_notch);
            updated.Add(notch);

            var entity = _entity.With(
                null,
                null,
                updated.AsReadOnly());

            // Cast throws if any primitive of the new notch is not a ContinuousEntity.
            IEnumerable<PathFigure> notchFigures = GeometryBuilder.GetPrimitiveFigures(entity
                .GetDynamicEntityPrimitives(notch).Cast<ContinuousEntity>(), _toolMapSource);

            // The shape stays keyed by the original _notch, because every drag step replaces that
            // same captured notch.
            Visual.DynamicEntityShapes[_notch].Data = new PathGeometry(notchFigures);

            // The handle is placed at the notch's computed location on the updated entity, not at
            // the raw pointer, so it stays on the outline.
            Point2d current = entity.GetPosition(notch).Location;
            handle.Shape.RenderTransform = CanvasManager.MakeMatrixTransform(current);
            // Metadata carries the latest notch, which differs from NotchHandle.Notch once
            // dragging starts.
            handle.Metadata = notch;
        }

        /// <summary>
        /// Repeats the replacement done in MutatePosition without any drawing, and returns the
        /// resulting entity for the handle to commit.
        /// </summary>
        private Entity CreateEntityWithPosition(Point2d point)
        {
            Notch notch = WithDistanceFromPoint(_entity, _notch, point);

            var updated = _entity.DynamicEntities.ToList();
            updated.Remove(_notch);
            updated.Add(notch);

            var entity = _entity.With(
                null,
                null,
                updated.AsReadOnly());

            return entity;
        }

        private GeometryHandle BuildPosition()
        {
            Point2d current = _entity.GetPosition(_notch).Location;

            // The handle starts at the notch's current location, uses a rectangle shape with the
            // start-handle brushes, and shows a cross cursor.
            return new NotchHandle(
                Visual,
                _notch,
                current,
                MakeRectangleShape(GeometryHandle.DefaultSize, current, _host, "StartHandleFillBrush", "StartHandleStrokeBrush"),
                MakeRectangleCursorShape(current, Cursors.Cross),
                MutatePosition,
                CreateEntityWithPosition);
        }

        public IEnumerable<GeometryHandle> Make()
        {
            yield return BuildPosition();
        }
    }
}
