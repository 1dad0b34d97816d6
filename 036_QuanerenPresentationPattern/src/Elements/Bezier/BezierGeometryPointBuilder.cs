/*
 * Builds the four draggable control points of a cubic Bezier entity: start, start handle, end
 * handle and end. Each point gets three callbacks: a translate callback that updates its visuals
 * during a drag, a figure builder that returns a preview Direct2D geometry, and an entity builder
 * that returns a new entity with the moved point. All four points share one
 * BezierGeometryPointMutationSource that wraps the entity. Every figure and entity builder goes
 * through GetPointsWithTranslation. Moving an endpoint carries its neighbouring handle by the same
 * offset, while moving a handle changes only that handle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;

namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
    public static class BezierGeometryPointBuilder
    {
        /// <summary>
        /// Drag callback for the start point. It moves the point, then shifts the related start
        /// handle by dragDelta so the handle travels with the endpoint, as GetPointsWithTranslation
        /// does for the final geometry.
        /// </summary>
        private static void TranslateStart(GeometryPoint geometryPoint, Vector2 position)
        {
            geometryPoint.SetPosition(position);
            var startHandleGeometryPoint = geometryPoint.GetRelatedGeometryPoint(BezierGeometryPointProperty.StartHandle);
            var dragDelta = position - geometryPoint.Position.ToVector2();
            startHandleGeometryPoint.SetPositionWithDelta(dragDelta);

            // The handle's display line is moved by a translation transform rather than being
            // rebuilt, so it keeps its shape and follows the handle by the same offset.
            startHandleGeometryPoint.DisplayLineRenderDescription.ElementAs<GeometryElement>(g =>
            {
                g.SetTransform(Matrix3x2.Translation(dragDelta));
            });
        }

        /// <summary>
        /// Returns the four control points with the one named by property replaced by point. Start
        /// and End also shift their adjacent handle by the same offset. Example: start (0,0), start
        /// handle (1,1); dragging start to (2,0) gives start (2,0) and start handle (3,1). Any
        /// other enum value throws ArgumentOutOfRangeException.
        /// </summary>
        private static List<Point2d> GetPointsWithTranslation(BezierEntity entity, BezierGeometryPointProperty property, Point2d point)
        {
            // The list order is start, start handle, end handle, end, and both BezierBuilder.Make
            // and the Bezier2d constructor receive it in this order. The indices in the switch
            // below depend on it.
            var points = new List<Point2d>
            {
                entity.Geometry.Start,
                entity.Geometry.StartHandle,
                entity.Geometry.EndHandle,
                entity.Geometry.End
            };
            switch (property)
            {
                case BezierGeometryPointProperty.Start:
                    points[0] = point;
                    points[1] += point - entity.Geometry.Start;
                    break;
                case BezierGeometryPointProperty.StartHandle:
                    points[1] = point;
                    break;
                case BezierGeometryPointProperty.EndHandle:
                    points[2] = point;
                    break;
                case BezierGeometryPointProperty.End:
                    points[2] += point - entity.Geometry.End;
                    points[3] = point;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(property), property, null);
            }
            return points;
        }

        /// <summary>
        /// Builds the preview figure for a drag of the start point. The cast throws
        /// InvalidCastException if the source is not a BezierGeometryPointMutationSource.
        /// </summary>
        private static SharpDX.Direct2D1.Geometry BuildFigureWithStart(GeometryPointMutationSource source, Point2d point)
        {
            return BezierBuilder.Make(GetPointsWithTranslation(((BezierGeometryPointMutationSource)source).Entity, BezierGeometryPointProperty.Start, point));
        }

        /// <summary>
        /// Builds the resulting entity for a start-point drag through WithGeometry, using the same
        /// shifted points as the preview figure.
        /// </summary>
        private static Entity BuildEntityWithStart(GeometryPointMutationSource source, Point2d point)
        {
            var bezierGeometryPointMutationSource = (BezierGeometryPointMutationSource)source;
            return bezierGeometryPointMutationSource.Entity.WithGeometry(
                new Bezier2d(GetPointsWithTranslation(bezierGeometryPointMutationSource.Entity, BezierGeometryPointProperty.Start, point)));
        }

        /// <summary>
        /// Creates the start marker at the entity's Start, read through a ContinuousEntity cast. It
        /// has no display line, which is passed as default, and it is wired to the start callbacks
        /// with the Start priority.
        /// </summary>
        private static GeometryPoint BuildStart(GeometryPointBuildProperties properties, BezierGeometryPointMutationSource source)
        {
            var renderDescription = GeometryPointBuilder.BuildStartGeometryPoint(
                properties.VisualBuilder.Editor, ((ContinuousEntity)source.Entity).Start, properties.GeometryPointBrush, properties.IsVisible);
            var geometryPoint = new GeometryPoint(properties.VisualBuilder, BezierGeometryPointProperty.Start,
                GeometryPointType.Start, ((ContinuousEntity)source.Entity).Start, Cursors.Cross, renderDescription, default,
                TranslateStart, BuildFigureWithStart, BuildEntityWithStart,
                default, source, BezierGeometryPointPriority.Start, -1);
            return geometryPoint;
        }

        /// <summary>
        /// Drag callback for the start handle. It moves the handle and replaces its display line's
        /// geometry function with a line from the start point to the new position. The lambda
        /// captures startGeometryPoint, so that point's Position is read when the function runs,
        /// not when it is assigned.
        /// </summary>
        private static void TranslateStartHandle(GeometryPoint geometryPoint, Vector2 position)
        {
            geometryPoint.SetPosition(position);
            var startGeometryPoint = geometryPoint.GetRelatedGeometryPoint(BezierGeometryPointProperty.Start);
            geometryPoint.DisplayLineRenderDescription.ElementAs<GeometryElement>(e =>
            {
                e.MutateGeometryFunction = () => LineBuilder.Make(startGeometryPoint.Position.ToVector2(), position);
            });
        }

        /// <summary>
        /// Preview figure for a start-handle drag; only index 1 changes.
        /// </summary>
        private static SharpDX.Direct2D1.Geometry BuildFigureWithStartHandle(GeometryPointMutationSource source, Point2d point)
        {
            return BezierBuilder.Make(GetPointsWithTranslation(((BezierGeometryPointMutationSource)source).Entity, BezierGeometryPointProperty.StartHandle, point));
        }

        /// <summary>
        /// Resulting entity for a start-handle drag; the endpoints are left as they are.
        /// </summary>
        private static Entity BuildEntityWithStartHandle(GeometryPointMutationSource source, Point2d point)
        {
            var bezierGeometryPointMutationSource = (BezierGeometryPointMutationSource)source;
            return bezierGeometryPointMutationSource.Entity.WithGeometry(
                new Bezier2d(GetPointsWithTranslation(bezierGeometryPointMutationSource.Entity, BezierGeometryPointProperty.StartHandle, point)));
        }

        /// <summary>
        /// Creates the start-handle marker together with a display line from Start to StartHandle.
        /// Both the marker and the line use the same IsVisible flag.
        /// </summary>
        private static GeometryPoint BuildStartHandle(GeometryPointBuildProperties properties, BezierGeometryPointMutationSource source)
        {
            var renderDescription = GeometryPointBuilder.BuildHandleGeometryPoint(
                properties.VisualBuilder.Editor, source.Entity.Geometry.StartHandle, 
                properties.GeometryPointBrush, properties.IsVisible);
            var displayLine = GeometryPointBuilder.BuildDisplayLine(properties.VisualBuilder.Editor,
                source.Entity.Geometry.Start, source.Entity.Geometry.StartHandle, properties.DisplayLineBrush, properties.IsVisible);
            var geometryPoint = new GeometryPoint(properties.VisualBuilder, BezierGeometryPointProperty.StartHandle,
                GeometryPointType.Handle, source.Entity.Geometry.StartHandle, Cursors.Cross, renderDescription, displayLine,
                TranslateStartHandle, BuildFigureWithStartHandle, BuildEntityWithStartHandle, default, 
                source, BezierGeometryPointPriority.StartHandle, -1);
            return geometryPoint;
        }

        /// <summary>
        /// Mirror of TranslateStartHandle: the display line is rebuilt from the end point's
        /// Position at evaluation time to the new handle position.
        /// </summary>
        private static void TranslateEndHandle(GeometryPoint geometryPoint, Vector2 position)
        {
            geometryPoint.SetPosition(position);
            var endGeometryPoint = geometryPoint.GetRelatedGeometryPoint(BezierGeometryPointProperty.End);
            geometryPoint.DisplayLineRenderDescription.ElementAs<GeometryElement>(e =>
            {
                e.MutateGeometryFunction = () => LineBuilder.Make(endGeometryPoint.Position.ToVector2(), position);
            });
        }

        /// <summary>
        /// Preview figure for an end-handle drag; only index 2 changes.
        /// </summary>
        private static SharpDX.Direct2D1.Geometry BuildFigureWithEndHandle(GeometryPointMutationSource source, Point2d point)
        {
            return BezierBuilder.Make(GetPointsWithTranslation(((BezierGeometryPointMutationSource)source).Entity, BezierGeometryPointProperty.EndHandle, point));
        }

        /// <summary>
        /// Resulting entity for an end-handle drag; the endpoints are left as they are.
        /// </summary>
        private static Entity BuildEntityWithEndHandle(GeometryPointMutationSource source, Point2d point)
        {
            var bezierGeometryPointMutationSource = (BezierGeometryPointMutationSource)source;
            return bezierGeometryPointMutationSource.Entity.WithGeometry(
                new Bezier2d(GetPointsWithTranslation(bezierGeometryPointMutationSource.Entity, BezierGeometryPointProperty.EndHandle, point)));
        }

        /// <summary>
        /// Creates the end-handle marker and a display line. The line is passed End first and
        /// EndHandle second, matching the End-to-handle line that TranslateEndHandle builds.
        /// </summary>
        private static GeometryPoint BuildEndHandle(GeometryPointBuildProperties properties, BezierGeometryPointMutationSource source)
        {
            var renderDescription = GeometryPointBuilder.BuildHandleGeometryPoint(
                properties.VisualBuilder.Editor, source.Entity.Geometry.EndHandle, properties.GeometryPointBrush, properties.IsVisible);
            var displayLine = GeometryPointBuilder.BuildDisplayLine(properties.VisualBuilder.Editor,
                source.Entity.Geometry.End, source.Entity.Geometry.EndHandle, properties.DisplayLineBrush, properties.IsVisible);
            var geometryPoint = new GeometryPoint(properties.VisualBuilder, BezierGeometryPointProperty.EndHandle,
                GeometryPointType.Handle, source.Entity.Geometry.EndHandle, Cursors.Cross, renderDescription, displayLine,
                TranslateEndHandle, BuildFigureWithEndHandle, BuildEntityWithEndHandle, default, 
                source, BezierGeometryPointPriority.EndHandle, -1);
            return geometryPoint;
        }

        /// <summary>
        /// Mirror of TranslateStart: the end handle and its display line are shifted by the same
        /// dragDelta as the end point.
        /// </summary>
        private static void TranslateEnd(GeometryPoint geometryPoint, Vector2 position)
        {
            geometryPoint.SetPosition(position);
            var endHandleGeometryPoint = geometryPoint.GetRelatedGeometryPoint(BezierGeometryPointProperty.EndHandle);
            var dragDelta = position - geometryPoint.Position.ToVector2();
            endHandleGeometryPoint.SetPositionWithDelta(dragDelta);

            endHandleGeometryPoint.DisplayLineRenderDescription.ElementAs<GeometryElement>(g =>
            {
                g.SetTransform(Matrix3x2.Translation(dragDelta));
            });
        }

        /// <summary>
        /// Preview figure for an end-point drag; the end handle moves by the same offset.
        /// </summary>
        private static SharpDX.Direct2D1.Geometry BuildFigureWithEnd(GeometryPointMutationSource source, Point2d point)
        {
            return BezierBuilder.Make(GetPointsWithTranslation(((BezierGeometryPointMutationSource)source).Entity, BezierGeometryPointProperty.End, point));
        }

        /// <summary>
        /// Resulting entity for an end-point drag, built from the same points as the preview.
        /// </summary>
        private static Entity BuildEntityWithEnd(GeometryPointMutationSource source, Point2d point)
        {
            var bezierGeometryPointMutationSource = (BezierGeometryPointMutationSource)source;
            return bezierGeometryPointMutationSource.Entity.WithGeometry(
                new Bezier2d(GetPointsWithTranslation(bezierGeometryPointMutationSource.Entity, BezierGeometryPointProperty.End, point)));
        }

        /// <summary>
        /// Creates the end marker. Unlike the start marker, it is also given BackgroundBrush, and
        /// it has no display line.
        /// </summary>
        private static GeometryPoint BuildEnd(GeometryPointBuildProperties properties, BezierGeometryPointMutationSource source)
        {
            var renderDescription = GeometryPointBuilder.BuildEndGeometryPoint(properties.VisualBuilder.Editor, ((ContinuousEntity)source.Entity).End, 
                properties.GeometryPointBrush, properties.BackgroundBrush, properties.IsVisible);
            var geometryPoint = new GeometryPoint(properties.VisualBuilder, BezierGeometryPointProperty.End,
                GeometryPointType.End, ((ContinuousEntity)source.Entity).End, Cursors.Cross, renderDescription, default,
                TranslateEnd, BuildFigureWithEnd, BuildEntityWithEnd, default, source, BezierGeometryPointPriority.End, -1);
            return geometryPoint;
        }

        /// <summary>
        /// Iterator that creates one mutation source when enumeration starts and yields the points
        /// in control-point order. Enumerating again builds a new source and four new points.
        /// </summary>
        public static IEnumerable<GeometryPoint> Build(GeometryPointBuildProperties properties, BezierEntity entity)
        {
            var source = new BezierGeometryPointMutationSource(entity);
            yield return BuildStart(properties, source);
            yield return BuildStartHandle(properties, source);
            yield return BuildEndHandle(properties, source);
            yield return BuildEnd(properties, source);
        }
    }

    /// <summary>
    /// Carries the Bezier entity to the figure and entity callbacks, which cast their
    /// GeometryPointMutationSource argument back to this type.
    /// </summary>
    public class BezierGeometryPointMutationSource : GeometryPointMutationSource
    {
        public BezierGeometryPointMutationSource(Entity entity)
        {
            // The as-cast yields null for null or for any non-Bezier entity, so both cases throw
            // ArgumentNullException.
            Entity = entity as BezierEntity ?? throw new ArgumentNullException(nameof(entity));
        }

        public BezierEntity Entity { get; }
    }
}
