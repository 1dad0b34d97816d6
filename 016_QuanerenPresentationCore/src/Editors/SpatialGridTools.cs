/*
 * Measures distances from a point to drawing entities and maps points to cells of a spatial grid
 * sized by a SpatialGridBuilder. Each supported entity type is reduced to a curve or polygon
 * outline, and the closest point on that outline gives the distance. GetClosestEntitiesToPoint
 * ranks the entities of one type by that distance. The cell lookups turn a point into a row and
 * column from the builder's bounds and cell sizes, then ask the grid for that cell.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using System.Linq;

namespace Quaneren.Presentation.Core.Editors
{
    public static class SpatialGridTools
    {
        /// <summary>
        /// Uses the bounding rectangle of the entity's primitives, transformed by the entity's
        /// rotation and a translation to its center. The distance is measured to that outline, not
        /// to the individual primitives.
        /// </summary>
        static Point2d GetClosestPointOnTextEntity(DiscreteEntity entity, Point2d point)
        {
            var bounds = new RectangularBounds(entity.Primitives).AsPoly;
            var transform = new Transform2d();
            transform.Rotate(entity.Rotation);
            transform.Translate(entity.Center);

            var source = (Poly2d)bounds.Transform(transform).Result;

            return source.ClosestCurvePoint(point);
        }

        /// <summary>
        /// Any entity type not matched below throws NotSupportedException, and the exception also
        /// escapes the distance and ranking methods.
        /// </summary>
        static Point2d GetClosestPointOnEntity(Entity entity, Point2d point)
        {
            switch (entity)
            {
                case CurveEntity curveEntity:
                    return curveEntity.ClosestCurvePoint(point);
                case LineEntity lineEntity:
                    return lineEntity.Geometry.ClosestCurvePoint(point);
                case PolyEntity polyEntity:
                    return polyEntity.ClosestCurvePoint(point);
                case RectangleEntity rectangleEntity:
                    return rectangleEntity.AsPoly.Geometry.ClosestCurvePoint(point);
                case TextEntity textEntity:
                    return GetClosestPointOnTextEntity(textEntity, point);
                case PointEntity pointEntity:
                    return pointEntity.GetBounds().AsPoly.ClosestCurvePoint(point);
                case BarcodeEntity barcodeEntity:
                    return barcodeEntity.GetBounds().AsPoly.ClosestCurvePoint(point);
                case FontEntity fontEntity:
                    return GetClosestPointOnTextEntity(fontEntity, point);
                default:
                    throw new NotSupportedException($"Entity type {entity.GetType()} not supported.");
            }
        }

        static double GetDistanceToEntity(Entity entity, Point2d point)
        {
            var result = GetClosestPointOnEntity(entity, point);

            // The distance is the Abs of the difference vector between the point and the closest
            // point.
            return (point - result).Abs();
        }

        /// <summary>
        /// Keeps only entities of type T, computes each distance in parallel and orders the results
        /// by distance before building the dictionary. The same entity appearing twice makes
        /// ToDictionary throw.
        /// </summary>
        public static Dictionary<T, double> GetClosestEntitiesToPoint<T>(IEnumerable<Entity> entities, Point2d point)
            where T : Entity
        {
            IEnumerable<T> GetEntities()
            {
                foreach (var entity in entities.AsParallel().OfType<T>())
                    yield return entity;
            }

            return GetEntities().AsParallel()
                .Select(e => new { Entity = e, Distance = GetDistanceToEntity(e, point) })
                .OrderBy(a => a.Distance)
                .ToDictionary(a => a.Entity, a => a.Distance);
        }

        /// <summary>
        /// Example: with bounds minimum (10, 20), cells 2.5 wide and 4 high, the point (17, 30)
        /// gives the offset (7, 10), so row 2 and column 2. Unlike AddToGrid in the builder,
        /// nothing is clamped here, so points outside the bounds give indices below 0 or past the
        /// last row or column.
        /// </summary>
        public static (int row, int column) GetRowAndColumn<T>(SpatialGridBuilder builder, SpatialGrid<T> grid, Point2d point)
        {
            var p = point - builder.Bounds.Min;

            return ((int)Math.Floor(p.Y / builder.CellHeight), (int)Math.Floor(p.X / builder.CellWidth));
        }

        public static SpatialCell<T> GetCell<T>(SpatialGridBuilder builder, SpatialGrid<T> grid, Point2d point, out int row, out int column)
        {
            (row, column) = GetRowAndColumn(builder, grid, point);

            return grid.GetCell(row, column);
        }

        /// <summary>
        /// Same lookup as the overload above, discarding the row and column.
        /// </summary>
        public static SpatialCell<T> GetCell<T>(SpatialGridBuilder builder, SpatialGrid<T> grid, Point2d point)
        {
            return GetCell(builder, grid, point, out _, out _);
        }
    }
}
