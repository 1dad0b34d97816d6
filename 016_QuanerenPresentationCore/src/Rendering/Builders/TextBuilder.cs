/*
 * Produces text outlines by turning the text's stroke primitives into geometries and grouping
 * them. Both overloads substitute an underscore when the text yields no primitives, so empty text
 * still draws a placeholder. The second overload works from a raw string, height and layer, and
 * also hands back the primitives it used. Two level-of-detail alternates are supplied, both scaled
 * inversely with the text height.
 */
namespace Quaneren.Presentation.Core.Rendering.Builders
{
    using System.Collections.Generic;
    using System.Linq;
    using Quaneren.Core;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Quaneren.Presentation.Core.Rendering.Elements;
    using Extensions;
    using SharpDX;
    using SharpDX.Direct2D1;
    using Geometry = SharpDX.Direct2D1.Geometry;
    using Layer = Quaneren.Core.Layer;

    public static class TextBuilder
    {
        public static readonly float AlternateElementLevel0 = 1.5f;
        public static readonly float AlternateElementLevel1 = 10f;

        public static Geometry Make(TextEntity entity)
        {
            List<ContinuousEntity> primitives = entity.AbsolutePrimitives.ToList();
            if (!primitives.Any())
            {
                // Text with no primitives is rebuilt from the entity with its string set to "_",
                // so the caller gets a visible placeholder instead of an empty group.
                primitives = entity.With(textString: "_").AbsolutePrimitives.ToList();
            }

            // Each primitive is built with a null tool map and an identity transform; unlike
            // points, text takes no part in tool lookup.
            Geometry[] geometries = primitives
                .Select(p => GeometryBuilders.Get(p, null, Matrix3x2.Identity))
                .Where(g => g != null)
                .ToArray();

            return new GeometryGroup(ResourceManager.Direct2DFactory, FillMode.Winding, geometries);
        }

        public static (Geometry geometry, IEnumerable<ContinuousEntity> entities) Make(string text, double height, Layer layer)
        {
            List<ContinuousEntity> primitives = TextEntity.GetPrimitives(text, height, layer).ToList();
            if (!primitives.Any())
            {
                primitives = TextEntity.GetPrimitives("_", height, layer).ToList();
            }

            // As in the entity overload, null geometries are filtered out here.
            Geometry[] geometries = primitives
                .Select(p => GeometryBuilders.Get(p, null, Matrix3x2.Identity))
                .Where(g => g != null)
                .ToArray();

            // When the placeholder was used, the returned primitives are the "_" primitives, not
            // those of the requested text.
            return (new GeometryGroup(ResourceManager.Direct2DFactory, FillMode.Winding, geometries), primitives);
        }

        private static AlternateElement GetAlternateElementLevel0(TextEntity entity)
        {
            RenderElement element = new BypassElement();
            float scale = AlternateElementLevel0 / (float) entity.Height;

            return new AlternateElement(element, scale, LogicComparison.LessThanOrEqual);
        }

        private static AlternateElement GetAlternateElementLevel1(TextEntity entity, Matrix3x2 transform)
        {

            RenderElement element = new RectangleElement(entity.GetBounds().ToRectangleF(), transform);
            // For a height of 5 the thresholds are 1.5/5 = 0.3 for the bypass level and 10/5 = 2
            // for this bounding-rectangle level; both are compared with LessThanOrEqual.
            float scale = AlternateElementLevel1 / (float)entity.Height;

            return new AlternateElement(element, scale, LogicComparison.LessThanOrEqual);
        }

        public static IEnumerable<AlternateElement> BuildAlternateElements(TextEntity entity, Matrix3x2 transform)
        {
            yield return GetAlternateElementLevel0(entity);

            yield return GetAlternateElementLevel1(entity, transform);
        }
    }
}
