/*
 * Snapping rule for rectangle visuals that returns all of the visual's handles as impractical,
 * whichever handle is passed in.
 */
using System.Collections.Generic;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.GeometryBuilders.Polygons
{
    public class RectangleHandleSnappingRule : GeometryHandleSnappingRule
    {
        public RectangleHandleSnappingRule(EntityVisual visual) : base(visual)
        {
        }

        public override IEnumerable<GeometryHandle> GetImpracticalHandles(GeometryHandle handle)
        {
            return Visual.Handles;
        }
    }
}
