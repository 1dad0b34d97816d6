/*
 * Builds the draggable handles of a spline and the handlers that turn a drag into a preview figure
 * or a new entity. For an open spline, Build yields a start handle, the interior control points
 * and an end handle; for a closed spline it yields a plain point at index 0 and no end handle.
 * Every handle carries a SplineGeometryPointMutationSource holding the entity and one
 * control-point index, and all handles share Translate, BuildFigureWith and BuildEntityWith. Both
 * builders route through GetEntityWithPoint, so the preview and the committed entity come from the
 * same constrained control points.
 */
namespace Quaneren.Presentation.Pattern.Elements.Spline
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Quaneren.Core.Mathematics;
    using Quaneren.Presentation.Core.Rendering.Builders;
    using Quaneren.Presentation.Pattern.Properties;
    using SharpDX.Direct2D1;
    using Vector2 = SharpDX.Vector2;
    using Geometry = SharpDX.Direct2D1.Geometry;

    /// <summary>
    /// Supplies builders for the geometry points of spline entities.
    /// </summary>
    public static class SplineGeometryPointBuilder
    {
        #region Private Methods

        #region Generic handlers

        private static void Translate(GeometryPoint geometryPoint, Vector2 position)
        {
            // Moves the handle only; the spline itself is rebuilt through BuildFigureWith and
            // BuildEntityWith.
            geometryPoint.SetPosition(position);
        }

        private static SplineEntity GetEntityWithPoint(SplineEntity entity, int pointIndex, Point2d point)
        {
            var result = (SplineEntity)entity.Clone();
            // The constraint works on the input entity's control points, not the clone's. A null
            // result takes the early return below, and the clone is discarded.
            var pointConstrainedToMinimumLength = entity.ControlPoints.ToList().GetPointConstrainedToMinimumLength(pointIndex, point);

            if (pointConstrainedToMinimumLength == null)
            {
                // The caller gets the original instance back, so the drag leaves the spline as it
                // was.
                return entity;
            }

            result.Geometry.SetControlPoint(pointIndex, pointConstrainedToMinimumLength.Value);

            // An open spline has no twin end to keep in step, so only the one point changes before
            // the notches are refreshed.
            if (!entity.IsClosed)
            {
                result.UpdateNotchesFromGeometryChange();
                return result;
            }

            if (pointIndex == 0)
            {
                // The twin gets the constrained point, so the two ends stay identical.
                result.Geometry.SetControlPoint(result.Geometry.GetControlPointCount() - 1, pointConstrainedToMinimumLength.Value);
            }
            else if (pointIndex == result.Geometry.GetControlPointCount() - 1)
            {
                // Dragging the last index writes index 0 as well. An interior index of a closed
                // spline changes only itself: with five control points, index 2 touches only index
                // 2, while index 4 also sets index 0.
                result.Geometry.SetControlPoint(0, pointConstrainedToMinimumLength.Value);
            }

            // Notches are refreshed after both ends are written, so they see the final geometry.
            result.UpdateNotchesFromGeometryChange();

            return result;
        }

        private static Geometry BuildFigureWith(GeometryPointMutationSource source, Point2d point)
        {
            // The cast throws InvalidCastException for any other mutation source; every handle
            // built here supplies this type.
            var splineGeometryPointMutationSource = (SplineGeometryPointMutationSource)source;
            // The preview is drawn from the same constrained entity that BuildEntityWith returns.
            return SplineBuilder.Make(GetEntityWithPoint(splineGeometryPointMutationSource.Entity, splineGeometryPointMutationSource.PointIndex, point));
        }

        private static Entity BuildEntityWith(GeometryPointMutationSource source, Point2d point)
        {
            var splineGeometryPointMutationSource = (SplineGeometryPointMutationSource)source;
            return GetEntityWithPoint(splineGeometryPointMutationSource.Entity, splineGeometryPointMutationSource.PointIndex, point);
        }

        #endregion // Generic handlers

        #region Build

        private static GeometryPoint BuildStart(GeometryPointBuildProperties properties, SplineEntity entity)
        {
            var renderDescription = GeometryPointBuilder.BuildStartGeometryPoint(
                properties.VisualBuilder.Editor,
                entity.Start,
                properties.GeometryPointBrush,
                properties.IsVisible);

            // Index 0 is paired with the Start type and priority, and its tangent is taken at the
            // start of the rebuilt spline.
            return new GeometryPoint(
                properties.VisualBuilder,
                SplineGeometryPointProperty.Start,
                GeometryPointType.Start,
                entity.Start,
                Cursors.Cross,
                renderDescription,
                translationMethod: Translate,
                buildFigureMethod: BuildFigureWith,
                buildEntityMethod: BuildEntityWith,
                mutationSource: new SplineGeometryPointMutationSource(entity, 0),
                priority: SplineGeometryPointPriority.Start,
                pointIndex: 0,
                tangentAngleFunction: e => ((SplineEntity)e).Geometry.TangentAtStart().Angle.ConstrainAngle());
        }

        private static GeometryPoint BuildPoint(GeometryPointBuildProperties properties, SplineEntity entity, int pointIndex)
        {
            // The tangent function below captures this position, so it keeps the build-time
            // position even after a drag.
            var point = entity.Geometry.GetControlPoint(pointIndex);

            var renderDescription = GeometryPointBuilder.BuildMidGeometryPoint(
                properties.VisualBuilder.Editor,
                point,
                properties.GeometryPointBrush,
                properties.BackgroundBrush,
                properties.IsVisible);

            return new GeometryPoint(
                properties.VisualBuilder,
                SplineGeometryPointProperty.Point,
                GeometryPointType.Point,
                position: point,
                cursor: Cursors.Cross,
                renderDescription: renderDescription,
                translationMethod: Translate,
                buildFigureMethod: BuildFigureWith,
                buildEntityMethod: BuildEntityWith,
                mutationSource: new SplineGeometryPointMutationSource(entity, pointIndex),
                priority: SplineGeometryPointPriority.Point,
                pointIndex: pointIndex,
                tangentAngleFunction: newEntity =>
                {
                    var spline = (SplineEntity)newEntity;
                    // The tangent is taken at the parameter on the rebuilt spline that lies
                    // closest to that build-time position.
                    var t = spline.Geometry.GetClosestTval(point);
                    return spline.Geometry.TangentAtT(t).Angle.ConstrainAngle();
                });
        }

        private static GeometryPoint BuildEnd(GeometryPointBuildProperties properties, SplineEntity entity)
        {
            var renderDescription = GeometryPointBuilder.BuildEndGeometryPoint(
                properties.VisualBuilder.Editor,
                entity.End,
                properties.GeometryPointBrush,
                properties.BackgroundBrush,
                properties.IsVisible);

            // The end handle edits the last control point, for example index 4 of five.
            var index = entity.Geometry.GetControlPointCount() - 1;

            return new GeometryPoint(
                 properties.VisualBuilder,
                 SplineGeometryPointProperty.End,
                 GeometryPointType.End,
                 entity.End,
                 Cursors.Cross,
                 renderDescription,
                 translationMethod: Translate,
                 buildFigureMethod: BuildFigureWith,
                 buildEntityMethod: BuildEntityWith,
                 mutationSource: new SplineGeometryPointMutationSource(entity, index),
                 priority: SplineGeometryPointPriority.End,
                 pointIndex: index,
                 tangentAngleFunction: n => ((SplineEntity)n).Geometry.TangentAtEnd().Angle.ConstrainAngle());
        }

        #endregion // Build

        #endregion // Private Methods

        #region Public Methods

        /// <summary>
        /// A builder for the <see cref="GeometryPoint"/>s of a <see cref="SplineEntity"/>.
        /// </summary>
        /// <param name="properties">The properties for building the geometry points.</param>
        /// <param name="entity">The entity from which the geometry points are built.</param>
        /// <returns>An enumerable of geometry points.</returns>
        public static IEnumerable<GeometryPoint> Build(GeometryPointBuildProperties properties, SplineEntity entity)
        {
            // A closed spline has no distinct start, so index 0 is built as an ordinary point.
            yield return entity.IsClosed ? BuildPoint(properties, entity, 0) : BuildStart(properties, entity);

            // The loop skips the first and last indices; with five control points it yields
            // indices 1 to 3.
            for (int i = 1, controlPointCount = entity.Geometry.GetControlPointCount(); i < controlPointCount - 1; i++)
            {
                yield return BuildPoint(properties, entity, i);
            }

            // On a closed spline the last index gets no handle of its own and follows index 0
            // through GetEntityWithPoint. With five control points, an open spline yields five
            // handles and a closed one yields four.
            if (!entity.IsClosed)
            {
                yield return BuildEnd(properties, entity);
            }
        }

        #endregion // Public Methods
    }
}
