/*
 * Builds the draggable handles for a poly entity's vertices and turns a dragged vertex position
 * into both a preview figure and a replacement entity. Build yields one GeometryPoint per handle,
 * and each one carries the same Translate, BuildFigureWithPoint and BuildEntityWithPoint delegates
 * plus a PolyGeometryPointMutationSource holding the entity and the vertex index. During a drag
 * those delegates run GetPointsWithTranslation, which applies the minimum-length constraint, keeps
 * the ends of closed polys coupled and removes duplicate vertices. A result of two points becomes
 * a LineEntity instead of a poly.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Elements.Poly;

public static class PolyGeometryPointBuilder
{
    /// <summary>
    /// Moves only the rendered handle; changes to the entity geometry come from the build
    /// delegates.
    /// </summary>
    private static void Translate(GeometryPoint geometryPoint, SharpDX.Vector2 position) => geometryPoint.SetPosition(position);

    /// <summary>
    /// Returns the poly's points with the vertex at pointIndex moved to point, then tidied so the
    /// result can form a line or poly.
    /// </summary>
    private static List<Point2d> GetPointsWithTranslation(PolyEntity entity, int pointIndex, Point2d point)
    {
            // Works on a new list, so the entity's own points are not modified by the edits below.
            var newPoints = entity.Points.ToList();

        // Now that the point is being moved, constrain it to the minimum length rules
        var updatedPoint = MultiPointUtilities.GetPointConstrainedToMinimumLength(newPoints, pointIndex, point);
        // When the constraint yields no point, the points are returned unchanged, so the preview
        // and the entity keep the original shape.
        if (updatedPoint == null)
        {
            return newPoints;
        }
        newPoints[pointIndex] = updatedPoint.Value;

        // For a closed poly, the first and last entries are kept coupled so the shape stays
        // closed.
        if (entity.IsClosed)
        {
            if (pointIndex == 0)
            {
                // Move end point of closed poly entity whenever the start point is moved.
                newPoints[newPoints.Count - 1] = updatedPoint.Value;
            }
            else if (pointIndex == newPoints.Count - 1)
            {
                // Translate start point accordingly when the end point is moved.
                // Translation necessary to prevent the poly from deforming.
                newPoints[0] += point;
            }
        }
        else
        {
            // Dragging an open poly's start or end returns the constrained list as is, without the
            // duplicate removal below.
            if (pointIndex == 0 || pointIndex == newPoints.Count - 1)   // Index at an endpoint
            {
                return newPoints;
            }

            // If a mutation has moved the only segment point slightly, it can cause multiple instances of the same neighboring point to be created
            // This is particularly bad for poly's because only 2 points make a valid open entity

            // Drag-n-drop exception handling
            //
            // Sometimes, a poly entity suffers from the same multi-point exception that occurs
            // with lines during drag-n-drop mutation. Try and resolve when this happens.

            var polyPoints = newPoints.Distinct().ToList();    // remove extra points, if any

            // Distinct can collapse everything to one point, e.g. [A,B,A] with B dragged onto A
            // gives [A]; a second point offset along x is added so a two-point line remains.
            if (polyPoints.Count == 1)   // corner case: poly with 1 point
            {
                // Create a new point at a small offset from the remaining one
                polyPoints.Add(polyPoints[0] + new Point2d(0.0195, 0));
            }

            return polyPoints;
        }

        // Only closed polys reach here, because the open branch always returns. Middle vertices
        // are deduplicated, while the first and last entries are both kept even when equal.
        List<Point2d> pointsMovedMiddle = newPoints.Skip(1).Take(newPoints.Count - 2).Distinct().ToList();
        List<Point2d> pointsMovedTemp = new[] { newPoints[0] }.Concat(pointsMovedMiddle).Concat(new[] { newPoints.Last() }).ToList();

        // Dropping the last entry and deduplicating tests whether only two distinct vertices
        // remain. For example, [A,B,C,A] with C dragged onto B gives middle [B], temp [A,B,A],
        // then [A,B], so the collapsed shape is returned as two points, which BuildEntityWithPoint
        // turns into a line.
        List<Point2d> pointsMoved = pointsMovedTemp.Take(pointsMovedTemp.Count - 1).Distinct().ToList();
        if (pointsMoved.Count == 2)
        {
            return pointsMoved;
        }

        // Otherwise the closed list with its repeated end entry is returned; for example,
        // [A,B,C,A] with no coincident points comes back unchanged.
        return pointsMovedTemp;
    }

    /// <summary>
    /// Produces the drag preview. It shares GetPointsWithTranslation with BuildEntityWithPoint, so
    /// the preview matches the entity committed from the same position. The cast expects the
    /// mutation source created by the Build methods below.
    /// </summary>
    private static SharpDX.Direct2D1.Geometry BuildFigureWithPoint(GeometryPointMutationSource source, Point2d point)
    {
        var typedSource = (PolyGeometryPointMutationSource)source;
        var points = GetPointsWithTranslation(typedSource.Entity, typedSource.PointIndex, point);
        return PolylineBuilder.Make(points);
    }

    /// <summary>
    /// Builds the replacement entity for a dragged vertex, using the same point list as the
    /// preview.
    /// </summary>
    private static Entity BuildEntityWithPoint(GeometryPointMutationSource source, Point2d point)
    {
        var typedSource = (PolyGeometryPointMutationSource)source;
        var points = GetPointsWithTranslation(typedSource.Entity, typedSource.PointIndex, point);
        // Two points become a LineEntity that copies the layers, seam, dynamic entities, extension
        // styles, order, identifiers and perimeter flag from the original.
        if (points.Count == 2)
        {
            return new LineEntity(
                typedSource.Entity.Layer,
                typedSource.Entity.SecondaryLayers,
                new Line2d(points[0], points[1]),
                typedSource.Entity.Seam,
                typedSource.Entity.DynamicEntities,
                typedSource.Entity.ExtensionStyles,
                typedSource.Entity.Order,
                typedSource.Entity.PersistentId,
                typedSource.Entity.PartTemplateId,
                typedSource.Entity.ExcludeFromPerimeter);
        }
        // Three or more points keep the entity as a poly with only its geometry replaced.
        return typedSource.Entity.With(geometry: new Poly2d(points));
    }

    /// <summary>
    /// Start handle for an open poly, fixed at index 0 and drawn with the start marker.
    /// </summary>
    private static GeometryPoint BuildStart(GeometryPointBuildProperties properties, PolyEntity entity)
    {
        var rendering = GeometryPointBuilder.BuildStartGeometryPoint(
            properties.VisualBuilder.Editor,
            entity.Start,
            properties.GeometryPointBrush,
            properties.IsVisible);

        return new GeometryPoint(
            properties.VisualBuilder,
            PolyGeometryPointProperty.Start,
            GeometryPointType.Start,
            entity.Start,
            Cursors.Cross,
            rendering,
            translationMethod: Translate,
            buildFigureMethod: BuildFigureWithPoint,
            buildEntityMethod: BuildEntityWithPoint,
            mutationSource: new PolyGeometryPointMutationSource(entity, 0),
            priority: PolyGeometryPointPriority.Start,
            pointIndex: 0,
            tangentAngleFunction: e => EntityHelpers.GetTangentAngle(e, 0));
    }

    /// <summary>
    /// Mid-vertex handle, also used for index 0 of a closed poly. The lambda captures pointIndex,
    /// so the tangent is taken at this vertex of whichever entity it is given.
    /// </summary>
    private static GeometryPoint BuildPoint(GeometryPointBuildProperties properties, PolyEntity entity, int pointIndex)
    {
        var point = entity.Geometry[pointIndex];
        var rendering = GeometryPointBuilder.BuildMidGeometryPoint(properties.VisualBuilder.Editor, point, properties.GeometryPointBrush, properties.BackgroundBrush, properties.IsVisible);

        return new GeometryPoint(
            properties.VisualBuilder,
            PolyGeometryPointProperty.Point,
            GeometryPointType.Point,
            point,
            Cursors.Cross,
            rendering,
            translationMethod: Translate,
            buildFigureMethod: BuildFigureWithPoint,
            buildEntityMethod: BuildEntityWithPoint,
            mutationSource: new PolyGeometryPointMutationSource(entity, pointIndex),
            priority: PolyGeometryPointPriority.Point,
            pointIndex: pointIndex,
            tangentAngleFunction: e => EntityHelpers.GetTangentAngle(e, pointIndex));
    }

    private static GeometryPoint BuildEnd(GeometryPointBuildProperties properties, PolyEntity entity)
    {
        var rendering = GeometryPointBuilder.BuildEndGeometryPoint(
            properties.VisualBuilder.Editor,
            entity.End,
            properties.GeometryPointBrush,
            properties.BackgroundBrush,
            properties.IsVisible);
        // Despite its name, this is the last vertex index, e.g. 3 for a four-point geometry; it is
        // used for the mutation source, the point index and the tangent.
        var geometryPointCount = entity.Geometry.Count - 1;
        return new GeometryPoint(
            properties.VisualBuilder,
            PolyGeometryPointProperty.End,
            GeometryPointType.End,
            entity.End,
            Cursors.Cross,
            rendering,
            translationMethod: Translate,
            buildFigureMethod: BuildFigureWithPoint,
            buildEntityMethod: BuildEntityWithPoint,
            mutationSource: new PolyGeometryPointMutationSource(entity, geometryPointCount),
            priority: PolyGeometryPointPriority.End,
            pointIndex: geometryPointCount,
            tangentAngleFunction: e => EntityHelpers.GetTangentAngle(e, geometryPointCount));
    }

    /// <summary>
    /// Yields handles lazily, in vertex order.
    /// </summary>
    public static IEnumerable<GeometryPoint> Build(GeometryPointBuildProperties properties, PolyEntity entity)
    {
        // A closed poly has no start or end, so index 0 gets a plain point handle.
        yield return entity.IsClosed ? BuildPoint(properties, entity, 0) : BuildStart(properties, entity);
        // Covers indices 1 to Count-2. A closed poly gets no handle at its last index, because
        // moving index 0 moves that entry too.
        for (var i = 1; i < entity.Geometry.Count - 1; i++)
        {
            yield return BuildPoint(properties, entity, i);
        }
        // Open polys finish with an end handle at the last index.
        if (!entity.IsClosed)
        {
            yield return BuildEnd(properties, entity);
        }
    }
}
