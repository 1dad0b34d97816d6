/*
 * Chooses how a point entity is drawn from the tool assigned to its layer: drill tools get a
 * crosshair inside a circle, and every other case draws the entity's own absolute primitives
 * through GeometryBuilders. Points without primitives produce null before any tool lookup happens.
 * A single level-of-detail alternate is derived from the point's radius.
 */
namespace Quaneren.Presentation.Core.Rendering.Builders
{
    using System.Collections.Generic;
    using System.Linq;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Quaneren.Core.Plotting;
    using Quaneren.Presentation.Core.Rendering.Elements;
    using Extensions;
    using SharpDX;
    using SharpDX.Direct2D1;
    using Geometry = SharpDX.Direct2D1.Geometry;

    public static class PointBuilder
    {
        public static readonly float AlternateElementLevel0 = 1f;

        private static Geometry MakeLabeledPoint(PointEntity entity, ToolMap toolMap)
        {
            // Each primitive is dispatched through GeometryBuilders with the tool map and no extra
            // transform; primitives that come back null are dropped before grouping.
            Geometry[] geometries = entity.AbsolutePrimitives
                .Select(e => GeometryBuilders.Get(e, toolMap, Matrix3x2.Identity))
                .Where(g => g != null)
                .ToArray();

            return new GeometryGroup(ResourceManager.Direct2DFactory, FillMode.Winding, geometries);
        }

        private static Geometry MakeDrillPoint(PointEntity entity)
        {
            Vector2 center = entity.Center.ToVector2();
            float radius = (float) entity.Radius;
            float rotation = (float) entity.Rotation;

            // Both crosshair arms are centred on the point, so LineBuilder rotates each one about
            // the centre itself; the circle gets no rotation because turning it about its centre
            // would not change it.
            Geometry h = LineBuilder.Make(center + new Vector2(-radius, 0), center + new Vector2(radius, 0), rotation);
            Geometry v = LineBuilder.Make(center + new Vector2(0, -radius), center + new Vector2(0, radius), rotation);
            Geometry c = CircleBuilder.Make(center, radius);

            Geometry[] geometries = new[] { h, v, c };

            return new GeometryGroup(ResourceManager.Direct2DFactory, FillMode.Winding, geometries);
        }

        public static Geometry Make(PointEntity entity, ToolMap toolMap)
        {
            // Checked first, so a point with no primitives returns null even when its layer has a
            // drill tool.
            if (entity.AbsolutePrimitives.ToList().Count == 0) return null;

            // Layers without a tool, and tools other than Drill, fall back to the labeled
            // form.
            if (!toolMap.ContainsKey(entity.Layer)) return MakeLabeledPoint(entity, toolMap);

            Tool tool = toolMap[entity.Layer];

            if (tool.ProcessType != ProcessType.Drill)
                return MakeLabeledPoint(entity, toolMap);

            return MakeDrillPoint(entity);
        }

        private static AlternateElement GetAlternateElementLevel0(PointEntity entity)
        {
            RenderElement element = new BypassElement();
            // The threshold is 1 over the radius: a radius of 2 gives 0.5.
            float scale = AlternateElementLevel0 / (float) entity.Radius;

            return new AlternateElement(element, scale, LogicComparison.LessThanOrEqual);
        }

        public static IEnumerable<AlternateElement> BuildAlternateElements(PointEntity entity, Matrix3x2 transform)
        {
            yield return GetAlternateElementLevel0(entity);
        }
    }
}
