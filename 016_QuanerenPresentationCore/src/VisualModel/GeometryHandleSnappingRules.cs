/*
 * Picks the snapping rule that matches a visual's entity type and asks it which handles are
 * impractical for a given handle.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.GeometryBuilders;
using Quaneren.Presentation.Core.GeometryBuilders.Conics;
using Quaneren.Presentation.Core.GeometryBuilders.Curves;
using Quaneren.Presentation.Core.GeometryBuilders.Lines;
using Quaneren.Presentation.Core.GeometryBuilders.Points;
using Quaneren.Presentation.Core.GeometryBuilders.Polygons;
using Quaneren.Presentation.Core.GeometryBuilders.Texts;

namespace Quaneren.Presentation.Core.VisualModel
{
    public class GeometryHandleSnappingRules
    {
        /// <summary>
        /// The tests run in the listed order and the first match wins, so an entity passing more
        /// than one test gets the earlier rule; an entity of none of these types, or a null Entity,
        /// gives null.
        /// </summary>
        public static GeometryHandleSnappingRule GetRule(EntityVisual visual)
        {
            if (visual.Entity is ArcEntity) return new ArcHandleSnappingRule(visual);
            if (visual.Entity is CircleEntity) return new CircleHandleSnappingRule(visual);
            if (visual.Entity is EllipseEntity) return new EllipseHandleSnappingRule(visual);
            if (visual.Entity is BezierEntity) return new BezierHandleSnappingRule(visual);
            if (visual.Entity is BezierGroupEntity) return new BezierGroupHandleSnappingRule(visual);
            if (visual.Entity is SplineEntity) return new SplineHandleSnappingRule(visual);
            if (visual.Entity is LineEntity) return new LineHandleSnappingRule(visual);
            if (visual.Entity is PolyEntity) return new PolylineHandleSnappingRule(visual);
            if (visual.Entity is PointEntity) return new PointHandleSnappingRule(visual);
            if (visual.Entity is FontEntity) return new FontHandleSnappingRule(visual);
            if (visual.Entity is TextEntity) return new TextHandleSnappingRule(visual);
            if (visual.Entity is BarcodeEntity) return new BarcodeHandleSnappingRule(visual);
            if (visual.Entity is RectangleEntity) return new RectangleHandleSnappingRule(visual);

            return null;
        }

        /// <summary>
        /// As an iterator this runs only when enumerated and builds a fresh rule each time; a
        /// visual without a rule yields an empty sequence rather than null, so callers can
        /// enumerate without a check.
        /// </summary>
        public static IEnumerable<GeometryHandle> GetImpracticalHandles(EntityVisual visual, GeometryHandle handle)
        {
            var rule = GetRule(visual);

            if (rule == null)
            {
                yield break;
            }

            foreach (var impracticalHandle in rule.GetImpracticalHandles(handle))
            {
                yield return impracticalHandle;
            }
        }
    }
}
