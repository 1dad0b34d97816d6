/*
 * Builds the drag handles for a barcode entity. There is one center handle, and its callbacks move
 * the handle, preview a drag by translating the entity's rendered elements, and produce the moved
 * entity. Every callback receives a BarcodeGeometryPointMutationSource, which carries the visual
 * builder and the original entity, and casts it back to that type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using Geometry = SharpDX.Direct2D1.Geometry;

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
    public static class BarcodeGeometryPointBuilder
    {
        private static void TranslateCenter(GeometryPoint geometryPoint, Vector2 position)
        {
            geometryPoint.SetPosition(position);
        }

        /// <summary>
        /// Preview of a center drag: no new figure is built, and the existing render elements are
        /// shifted instead.
        /// </summary>
        public static Geometry BuildFigureWithCenter(GeometryPointMutationSource source, Point2d point)
        {
            var mutationSource = (BarcodeGeometryPointMutationSource)source;

            foreach (var renderDescription in mutationSource.VisualBuilder.EntityRenderDescriptions)
            {
                switch (renderDescription.Element)
                {
                    case GeometryElement geometryElement:
                        // The offset is measured from the original center, so it is not
                        // cumulative; for example, center (10,5) dragged to (12,5) gives a
                        // translation of (2,0). Only GeometryElement elements are shifted.
                        geometryElement.SetTransform(Matrix3x2.Translation((point - mutationSource.Entity.Center).ToVector2()));
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the committed entity as a copy of the original, with its center replaced by the
        /// dropped point.
        /// </summary>
        private static Entity BuildEntityWithCenter(GeometryPointMutationSource source, Point2d point)
        {
            var mutationSource = (BarcodeGeometryPointMutationSource)source;

            return mutationSource.Entity.With(center: point);
        }

        private static GeometryPoint BuildCenter(GeometryPointBuildProperties properties, BarcodeEntity entity)
        {
            var renderDescriptions = GeometryPointBuilder.BuildCenterGeometryPoint(
                properties.VisualBuilder.Editor,
                entity.Center,
                properties.GeometryPointBrush,
                properties.BackgroundBrush,
                properties.IsVisible);

            // The handle uses the SizeAll cursor and wires the translate, preview and
            // entity-building callbacks defined above.
            var geometryPoint = new GeometryPoint(
                properties.VisualBuilder,
                BarcodeGeometryPointProperty.Center,
                GeometryPointType.Center,
                entity.Center,
                Cursors.SizeAll,
                renderDescriptions,
                null,
                TranslateCenter,
                BuildFigureWithCenter,
                BuildEntityWithCenter,
                mutationSource: new BarcodeGeometryPointMutationSource(properties.VisualBuilder, entity));

            return geometryPoint;
        }

        /// <summary>
        /// Yields exactly one handle, the center.
        /// </summary>
        public static IEnumerable<GeometryPoint> Build(GeometryPointBuildProperties properties, BarcodeEntity entity)
        {
            yield return BuildCenter(properties, entity);
        }
    }

    /// <summary>
    /// Carries the visual builder and entity that the static callbacks need; both arguments must be
    /// non-null or the constructor throws.
    /// </summary>
    public class BarcodeGeometryPointMutationSource : GeometryPointMutationSource
    {
        public BarcodeGeometryPointMutationSource(EntityVisualBuilder visualBuilder, BarcodeEntity entity)
        {
            VisualBuilder = visualBuilder ?? throw new ArgumentNullException(nameof(visualBuilder));
            Entity = entity ?? throw new ArgumentNullException(nameof(entity));
        }

        public EntityVisualBuilder VisualBuilder { get; }
        public BarcodeEntity Entity { get; }
    }
}
