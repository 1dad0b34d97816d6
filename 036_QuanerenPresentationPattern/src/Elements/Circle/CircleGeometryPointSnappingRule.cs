/*
 * Snapping rule for circle visuals that, whatever geometry point is passed in, reports every
 * geometry point of the same visual as impractical.
 */
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Elements.Circle
{
    public class CircleGeometryPointSnappingRule : GeometryPointSnappingRule
    {
        public CircleGeometryPointSnappingRule(EntityVisual visual) 
            : base(visual)
        {
        }

        public override IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint)
        {
            return Visual.GeometryPoints;
        }
    }
}
