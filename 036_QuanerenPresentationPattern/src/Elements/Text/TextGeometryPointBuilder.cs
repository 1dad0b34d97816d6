/*
 * Builds the draggable center handle of a text entity; Build yields exactly one GeometryPoint. Its
 * callbacks get a TextGeometryPointMutationSource holding the visual builder and the entity. While
 * the handle is dragged, the first render description is shifted by the offset from the entity's
 * stored center. When the move is committed, a copy of the entity with the new center is produced.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using Geometry = SharpDX.Direct2D1.Geometry;

namespace Quaneren.Presentation.Pattern.Elements.Text
{
    public static class TextGeometryPointBuilder
    {
        private static void TranslateCenter(GeometryPoint geometryPoint, Vector2 position)
        {
            geometryPoint.SetPosition(position);
        }

        private static Geometry BuildFigureWithCenter(GeometryPointMutationSource source, Point2d point)
        {
            var textSource = (TextGeometryPointMutationSource)source;

            // Expects the first render description to be a GeometryElement; the cast throws
            // otherwise, and First throws when there are none.
            var renderDescription = (GeometryElement)textSource.VisualBuilder.EntityRenderDescriptions.First().Element;

            // The offset is measured from the stored center: a center at (10,5) dragged to (12,8)
            // gives a translation of (2,3).
            var translation =  point - textSource.Entity.Center;
            renderDescription.SetTransform(Matrix3x2.Translation(translation.ToVector2()));

            // No new geometry is returned; what the view shows comes from the transform set above.
            return null;
        }

        private static Entity BuildEntityWithCenter(GeometryPointMutationSource source, Point2d point)
        {
            return ((TextGeometryPointMutationSource)source).Entity.With(center: point);
        }

        private static GeometryPoint BuildCenter(GeometryPointBuildProperties properties, TextEntity entity)
        {
            var figure = GeometryPointBuilder.BuildCenterGeometryPoint(
                properties.VisualBuilder.Editor,
                entity.Center,
                properties.GeometryPointBrush, 
                properties.BackgroundBrush,
                properties.IsVisible);

            var source = new TextGeometryPointMutationSource(properties.VisualBuilder, entity);

            var point = new GeometryPoint(
                properties.VisualBuilder,
                TextGeometryPointProperty.Center,
                GeometryPointType.Center,
                entity.Center,
                Cursors.SizeAll,
                renderDescription: figure,
                translationMethod: TranslateCenter,
                buildFigureMethod: BuildFigureWithCenter,
                buildEntityMethod: BuildEntityWithCenter,
                mutationSource: source);

            return point;
        }

        public static IEnumerable<GeometryPoint> Build(GeometryPointBuildProperties properties, TextEntity entity)
        {
            yield return BuildCenter(properties, entity);
        }
    }
}
