/*
 * Snapping rule for single Bezier visuals that reports only the handle being tested as
 * impractical, so none of the visual's other handles are added to that set.
 */
using System.Collections.Generic;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.GeometryBuilders.Curves
{
    public class BezierHandleSnappingRule : GeometryHandleSnappingRule
    {
        public BezierHandleSnappingRule(EntityVisual visual)
            : base(visual)
        {
        }

        public override IEnumerable<GeometryHandle> GetImpracticalHandles(GeometryHandle handle)
        {
            yield return handle;
        }
    }
}
