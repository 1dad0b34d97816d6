/*
 * Builds the two draggable geometry points for a circle: a center point and a radius handle. Both
 * points share one CircleGeometryPointMutationSource that holds the circle entity. Each point gets
 * four callbacks: a drag handler that moves the point, a figure builder for the live preview, an
 * optional fiducial preview builder, and an entity builder that makes a new CircleEntity through
 * With. The figure and entity builders cast the mutation source back to
 * CircleGeometryPointMutationSource, so they only work with sources created by Build.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using System.Collections.Generic;
using System.Windows.Input;
using Geometry = SharpDX.Direct2D1.Geometry;

namespace Quaneren.Presentation.Pattern.Elements.Circle
{
    /// <summary>
    /// Passed as the last GeometryPoint argument; the center takes 0 and the radius handle takes 1.
    /// </summary>
    public static class CircleGeometryPointPriority
    {
        public static readonly int Center = 0;
        public static readonly int Radius = 1;
    }

    /// <summary>
    /// Holds the entity the callbacks read. A null entity throws ArgumentNullException.
    /// </summary>
    public class CircleGeometryPointMutationSource : GeometryPointMutationSource
    {
        public CircleGeometryPointMutationSource(CircleEntity entity)
        {
            Entity = entity ?? throw new System.ArgumentNullException("entity");
        }

        public CircleEntity Entity { get; }
    }

    public static class CircleGeometryPointBuilder
    {
        /// <summary>
        /// Lower bound that GetRadius applies to every dragged radius.
        /// </summary>
        public static readonly double MinimumRadius = 0.01;

        #region Center

        /// <summary>
        /// Drag handler for the center point. It sets the center to the drag position, then shifts
        /// the related radius handle by a delta, as the comment below describes.
        /// </summary>
        private static void TranslateCenter(GeometryPoint geometryPoint, Vector2 position)
        {
            geometryPoint.SetPosition(position);

            // Translate the radius geometry point by the same amount (as we need to maintain the current radius on the circle entity) and move it.
            var radiusPoint = geometryPoint.GetRelatedGeometryPoint(CircleGeometryPointProperty.Radius);
            var delta = position - geometryPoint.Position.ToVector2();
            radiusPoint.SetPositionWithDelta(delta);
        }

        private static Geometry BuildFigureWithCenter(GeometryPointMutationSource source, Point2d point)
        {
            var circleSource = (CircleGeometryPointMutationSource)source;
            return CircleBuilder.Make(point.ToVector2(), (float)circleSource.Entity.Radius);
        }

        private static Geometry BuildFiducialFigureWithCenter(GeometryPointMutationSource source, Point2d point)
        {
            var circleSource = (CircleGeometryPointMutationSource)source;
            var vectorPoint = point.ToVector2();

            // Subtracting half of the radius leaves half of it, so a radius of 10 draws a fiducial
            // preview of radius 5 around the dragged center.
            var radius = (float)(circleSource.Entity.Radius - circleSource.Entity.Radius * 0.5);

            return CircleBuilder.Make(vectorPoint, radius);
        }

        private static Entity BuildEntityWithCenter(GeometryPointMutationSource source, Point2d point)
        {
            var circleSource = (CircleGeometryPointMutationSource)source;
            return circleSource.Entity.With(geometry: new Circle2d(point, circleSource.Entity.Radius, circleSource.Entity.Direction));
        }

        /// <summary>
        /// Places the center point at the entity's current center and gives it the SizeAll cursor.
        /// </summary>
        private static GeometryPoint BuildCenter(GeometryPointBuildProperties properties, CircleGeometryPointMutationSource source)
        {
            // Fiducials have a distinct colour for their center.
            var isFiducial = FiducialLayer.EntityIsFiducial(source.Entity, out CircleEntity _);

            // Fiducial circles use the background brush and pass -1 as the compare brush. Other
            // circles use the geometry point brush and compare it against the background brush.
            var brush = isFiducial ? properties.BackgroundBrush : properties.GeometryPointBrush;
            var compareBrush = isFiducial ? -1 : properties.BackgroundBrush;

            var center = GeometryPointBuilder.BuildCenterGeometryPoint(properties.VisualBuilder.Editor,
                                                                       source.Entity.Center,
                                                                       brush,
                                                                       compareBrush,
                                                                       properties.IsVisible);

            // Registers an alternative preview builder under the Fiducial key, next to the default
            // BuildFigureWithCenter.
            var figureBuilderMethods = new Dictionary<object, GeometryPointBuildFigureMethod>
                                       {
                                           { GeometryBuilderKeys.Fiducial, BuildFiducialFigureWithCenter }
                                       };

            return new GeometryPoint(properties.VisualBuilder,
                                     CircleGeometryPointProperty.Center,
                                     GeometryPointType.Center,
                                     source.Entity.Center,
                                     Cursors.SizeAll,
                                     center,
                                     null,
                                     TranslateCenter,
                                     BuildFigureWithCenter,
                                     BuildEntityWithCenter,
                                     figureBuilderMethods,
                                     source,
                                     CircleGeometryPointPriority.Center);
        }

        #endregion

        #region Radius

        /// <summary>
        /// Distance from the circle's center to the point, raised to MinimumRadius when smaller.
        /// For example, center (0,0) and point (0.003,0.004) give 0.005, which becomes 0.01.
        /// </summary>
        private static double GetRadius(CircleEntity entity, Point2d point)
        {
            var radius = (point - entity.Center).Abs();

            return radius < MinimumRadius ? MinimumRadius : radius;
        }

        private static void TranslateRadius(GeometryPoint geometryPoint, Vector2 position)
        {
            // Reads the circle from the parent visual's entity, not from the mutation source.
            var entity = (CircleEntity)geometryPoint.ParentVisual.Entity;

            // The difference between the new radius and the entity's current radius is added to
            // the handle's X only, so the handle slides horizontally. For example, if the radius
            // is 5 and the drag is 7 away from the center, the handle moves +2 in X.
            var radius = GetRadius(entity, position.ToPoint2d()) - entity.Radius;
            geometryPoint.SetPosition(new Vector2((float)geometryPoint.Position.X + (float)radius, (float)geometryPoint.Position.Y));
        }

        private static Geometry BuildFigureWithRadius(GeometryPointMutationSource source, Point2d point)
        {
            var circleSource = (CircleGeometryPointMutationSource)source;

            var radius = GetRadius(circleSource.Entity, point);

            return CircleBuilder.Make(circleSource.Entity.Center.ToVector2(), (float)radius);
        }

        private static Geometry BuildFiducialFigureWithRadius(GeometryPointMutationSource source, Point2d point)
        {
            var circleSource = ((CircleGeometryPointMutationSource)source);
            var radius = GetRadius(circleSource.Entity, point);

            // Halves the clamped radius, matching the halved center preview. The float cast
            // narrows the value before it is widened back to double.
            radius = (float)(radius - radius * 0.5);

            return CircleBuilder.Make(circleSource.Entity.Center.ToVector2(), (float)radius);
        }

        /// <summary>
        /// The center and direction are kept, and only the radius changes to the clamped distance
        /// from the drag point.
        /// </summary>
        private static Entity BuildEntityWithRadius(GeometryPointMutationSource source, Point2d point)
        {
            var circleSource = (CircleGeometryPointMutationSource)source;
            var radius = GetRadius(circleSource.Entity, point);
            return circleSource.Entity.With(geometry: new Circle2d(circleSource.Entity.Center, radius, circleSource.Entity.Direction));
        }

        private static GeometryPoint BuildRadius(GeometryPointBuildProperties properties, CircleGeometryPointMutationSource source)
        {
            // Places the handle on the +X side at center.X + radius. For example, center (2,3)
            // with radius 4 gives (6,3). This matches the SizeWE cursor and the horizontal-only
            // TranslateRadius.
            var point = new Point2d(source.Entity.Center.X + source.Entity.Radius, source.Entity.Center.Y);

            var handle = GeometryPointBuilder.BuildHandleGeometryPoint(properties.VisualBuilder.Editor, point, properties.GeometryPointBrush, properties.IsVisible);

            var figureBuilderMethods = new Dictionary<object, GeometryPointBuildFigureMethod>
                                       {
                                           { GeometryBuilderKeys.Fiducial, BuildFiducialFigureWithRadius }
                                       };

            return new GeometryPoint(properties.VisualBuilder,
                                     CircleGeometryPointProperty.Radius,
                                     GeometryPointType.Start,
                                     point,
                                     Cursors.SizeWE,
                                     handle,
                                     null,
                                     TranslateRadius,
                                     BuildFigureWithRadius,
                                     BuildEntityWithRadius,
                                     figureBuilderMethods,
                                     source,
                                     CircleGeometryPointPriority.Radius);
        }

        #endregion

        /// <summary>
        /// Creates a new mutation source on each enumeration, then yields the center point before
        /// the radius handle. Nothing is built until the sequence is enumerated.
        /// </summary>
        public static IEnumerable<GeometryPoint> Build(GeometryPointBuildProperties properties, CircleEntity entity)
        {
            var source = new CircleGeometryPointMutationSource(entity);

            yield return BuildCenter(properties, source);
            yield return BuildRadius(properties, source);
        }
    }
}
