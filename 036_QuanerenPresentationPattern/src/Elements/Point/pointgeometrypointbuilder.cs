/*
 * Supplies the two draggable handles shown when a point element is edited: a center handle and a
 * radius handle. Build creates one PointGeometryPointMutationSource and hands it to both handles,
 * so they read the same entity, visual builder and tool map. Each handle gets three callbacks. The
 * Translate callback places the handle while it is dragged. The BuildFigure callback updates the
 * on-screen preview. The BuildEntity callback returns a copy of the PointEntity with the changed
 * center or radius. The center handle previews by shifting the already rendered element with a
 * transform, while the radius handle rebuilds the figure through PointBuilder.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Geometry = SharpDX.Direct2D1.Geometry;

namespace Quaneren.Presentation.Pattern.Elements.Point
{
    /// <summary>
    /// Приоритеты геометрических точек элемента точки.
    /// </summary>
    public static class PointGeometryPointPriority
    {
        /// <summary>
        /// Приоритет геометрической точки геометрии точки,
        /// представляющей центр.
        /// </summary>
        public static readonly int Center = 0;

        /// <summary>
        /// Приоритет геометрической точки геометрии точки,
        /// представляющей радиус.
        /// </summary>
        public static readonly int Radius = 1;
    }

    /// <summary>
    /// Предоставляет информацию, необходимую для синхронизации представления
    /// геометрии точки с ассоциированной сущностью точки.
    /// </summary>
    public class PointGeometryPointMutationSource : GeometryPointMutationSource
    {
        /// <summary>
        /// Инициализирует новый экземпляр
        /// класса <see cref="PointGeometryPointMutationSource"/>.
        /// </summary>
        /// <param name="visualBuilder">
        /// Построитель визуального представления сущности, за изменениями которой
        /// нужно следить.
        /// </param>
        /// <param name="entity">
        /// Сущность точки, за изменениями которой нужно следить.
        /// </param>
        public PointGeometryPointMutationSource(EntityVisualBuilder visualBuilder, PointEntity entity)
        {
            // Both arguments are required, so a null visual builder or entity fails here rather
            // than later inside a drag callback.
            this.VisualBuilder = visualBuilder
                ?? throw new ArgumentNullException(nameof(visualBuilder));
            this.Entity = entity
                ?? throw new ArgumentNullException(nameof(entity));
        }

        /// <summary>
        /// Получает построитель визуального представления сущности, за
        /// изменениями которой нужно следить.
        /// </summary>
        public EntityVisualBuilder VisualBuilder { get; }

        /// <summary>
        /// Получает сущность точки, за изменениями которой нужно следить.
        /// </summary>
        public PointEntity Entity { get; }

        /// <summary>
        /// Получает карту инструментов построителя визуального представления.
        /// </summary>
        public ToolMap ToolMap => ((VisualBuilder)this.VisualBuilder).ToolMap;
    }

    /// <summary>
    /// Строит геометрические точки для геометрии элемента точки.
    /// </summary>
    public static class PointGeometryPointBuilder
    {
        /// <summary>
        /// Moves the center handle to the dragged position, then shifts the handle registered under
        /// PointGeometryPointProperty.Point by a delta, so the radius handle follows the center.
        /// </summary>
        private static void TranslateCenter(GeometryPoint geometryPoint, Vector2 position)
        {
            geometryPoint.SetPosition(position);

            var relatedGeometryPoint = geometryPoint
                .GetRelatedGeometryPoint(PointGeometryPointProperty.Point);

            // The delta is the requested position minus this handle's Position as read after the
            // SetPosition call above.
            var delta = position
                - geometryPoint.Position.ToVector2();
            relatedGeometryPoint.SetPositionWithDelta(delta);
        }

        /// <summary>
        /// Previews a center move without rebuilding the figure. It casts the first render
        /// description's element to GeometryElement and applies a translation equal to the new
        /// point minus the entity's stored center. For example, center (2,3) dragged to (5,7) gives
        /// a translation of (3,4).
        /// </summary>
        private static Geometry BuildFigureWithCenter(
            GeometryPointMutationSource source,
            Point2d point)
        {
            var pointGeometryPointMutationSource
                = (PointGeometryPointMutationSource)source;

            var geometryElement = (GeometryElement)pointGeometryPointMutationSource
                .VisualBuilder.EntityRenderDescriptions.First().Element;

            var delta = point
                - pointGeometryPointMutationSource.Entity.Center;
            geometryElement.SetTransform(
                Matrix3x2.Translation(delta.ToVector2()));

            // Returns null because this preview is shown through the element transform rather than
            // through a new geometry.
            return null;
        }

        /// <summary>
        /// Produces the committed result: a copy of the entity with only its center replaced.
        /// </summary>
        private static Entity BuildEntityWithCenter(GeometryPointMutationSource source, Point2d point)
        {
            var entity = ((PointGeometryPointMutationSource)source).Entity;
            return entity.With(center: point);
        }

        private static GeometryPoint BuildCenter(
            GeometryPointBuildProperties properties,
            PointGeometryPointMutationSource source)
        {
            // The handle is anchored at the entity's current center and uses the center visual
            // style with both the point and background brushes.
            var center = GeometryPointBuilder.BuildCenterGeometryPoint(
                properties.VisualBuilder.Editor,
                source.Entity.Center,
                properties.GeometryPointBrush,
                properties.BackgroundBrush,
                properties.IsVisible);

            return new GeometryPoint(
                properties.VisualBuilder,
                PointGeometryPointProperty.Center,
                GeometryPointType.Center,
                source.Entity.Center,
                Cursors.SizeAll,
                center,
                null,
                TranslateCenter,
                BuildFigureWithCenter,
                BuildEntityWithCenter,
                null,
                source,
                PointGeometryPointPriority.Center,
                -1,
                null,
                null,
                true);
        }

        /// <summary>
        /// Limits the radius handle to the point's rotation axis. Only the distance from the center
        /// is kept, not the direction of the drag.
        /// </summary>
        private static void TranslateRadius(
            GeometryPoint geometryPoint,
            Vector2 position)
        {
            var point = (PointEntity)geometryPoint.ParentVisual.Entity;

            var radius = (position.ToPoint2d() - point.Center).Abs();
            // Distances below 0.0195 are raised to 0.0195, so the handle never collapses onto the
            // center.
            if (radius < 0.0195)
            {
                radius = 0.0195;
            }

            // The handle is placed at center + (radius, 0) rotated about the center by the
            // entity's rotation. With center (0,0), rotation 0 and a drag to (3,4), the radius is
            // 5 and the handle lands at (5,0).
            var newPosition = (point.Center + new Point2d(radius, 0)).RotateAbout(point.Center, point.Rotation).ToVector2();
            geometryPoint.SetPosition(newPosition);
        }

        /// <summary>
        /// Builds the live preview for a radius drag. It measures the distance from the entity's
        /// center to the dragged point, applies the same 0.0195 floor, and renders a copy of the
        /// entity through PointBuilder.Make using the source's tool map.
        /// </summary>
        private static Geometry BuildFigureWithRadius(
            GeometryPointMutationSource source,
            Point2d point)
        {
            var pointGeometryPointMutationSource
                = (PointGeometryPointMutationSource)source;

            // The radius calculation and floor here match TranslateRadius and
            // BuildEntityWithRadius. If one of them changes and the others do not, the preview,
            // the handle position and the committed entity can disagree.
            var radius = new NonnegativeDouble((point - pointGeometryPointMutationSource.Entity.Center).Abs(), 0.00001);
            if (radius < 0.0195)
            {
                radius = new NonnegativeDouble(0.0195, 0.00001);
            }

            var entity = pointGeometryPointMutationSource.Entity.With(radius: radius);
            return PointBuilder.Make(entity, pointGeometryPointMutationSource.ToolMap);
        }

        /// <summary>
        /// Returns the committed entity for a radius drag, using the same distance and floor as the
        /// preview so the result matches what was shown.
        /// </summary>
        private static Entity BuildEntityWithRadius(GeometryPointMutationSource source, Point2d point)
        {
            var pointGeometryPointMutationSource = (PointGeometryPointMutationSource)source;

            var radius = new NonnegativeDouble((point - pointGeometryPointMutationSource.Entity.Center).Abs(), 0.00001);
            if (radius < 0.0195)
            {
                radius = new NonnegativeDouble(0.0195, 0.00001);
            }

            return pointGeometryPointMutationSource.Entity.With(radius: radius);
        }

        private static GeometryPoint BuildRadius(
            GeometryPointBuildProperties properties,
            PointGeometryPointMutationSource source)
        {
            // The handle starts one radius to the right of the center along the local X axis, then
            // is rotated by the entity's rotation. This is the same placement TranslateRadius
            // applies during a drag.
            var center = source.Entity.Center;
            var geometryPointMutationSourceCenter = new Point2d(center.X + source.Entity.Radius, center.Y).RotateAbout(center, source.Entity.Rotation);
            var handle = GeometryPointBuilder.BuildHandleGeometryPoint(
                properties.VisualBuilder.Editor,
                geometryPointMutationSourceCenter,
                properties.GeometryPointBrush,
                properties.IsVisible);

            // The handle is registered under PointGeometryPointProperty.Point, which is the
            // property TranslateCenter looks up to move it together with the center.
            return new GeometryPoint(
                properties.VisualBuilder,
                PointGeometryPointProperty.Point,
                GeometryPointType.Point,
                geometryPointMutationSourceCenter,
                Cursors.SizeWE,
                handle,
                null,
                TranslateRadius,
                BuildFigureWithRadius,
                BuildEntityWithRadius,
                null,
                source,
                PointGeometryPointPriority.Radius,
                -1,
                null,
                null,
                false);
        }

        /// <summary>
        /// Создает коллекцию геометрических точек для геометрии
        /// элемента точки.
        /// </summary>
        /// <param name="properties">
        /// Свойства, влияющие на создаваемые геометрические точки.
        /// </param>
        /// <param name="entity">
        /// Сущность точки, за которой следит создаваемая геометрия.
        /// </param>
        /// <returns>
        /// Геометрические точки геометрии элемента точки.
        /// </returns>
        public static IEnumerable<GeometryPoint> Build(
            GeometryPointBuildProperties properties,
            PointEntity entity)
        {
            // Because this is an iterator, the shared source is created only when enumeration
            // starts, and each new enumeration creates a fresh source and fresh handles.
            var source = new PointGeometryPointMutationSource(
                properties.VisualBuilder,
                entity);

            // The center handle is yielded before the radius handle.
            yield return BuildCenter(
                properties,
                source);

            yield return BuildRadius(
                properties,
                source);
        }
    }
}
