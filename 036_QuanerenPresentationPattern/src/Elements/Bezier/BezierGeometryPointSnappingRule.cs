/*
 * A snapping rule for Bezier geometry points that, for any geometry point, yields just that same
 * point as its impractical interactive point.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
    public class BezierGeometryPointSnappingRule : GeometryPointSnappingRule
    {
        public BezierGeometryPointSnappingRule(EntityVisual visual)
            : base(visual)
        {
        }

        public override IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint)
        {
            yield return geometryPoint;
        }
    }
}
