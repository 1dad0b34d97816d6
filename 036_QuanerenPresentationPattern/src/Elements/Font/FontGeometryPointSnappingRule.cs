/*
 * Snapping rule for font handles: for any handle it reports every geometry point of the visual as
 * an impractical interactive point, the passed handle included.
 */
using System.Collections.Generic;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Pattern.Elements.Font
{
    public class FontGeometryPointSnappingRule : GeometryPointSnappingRule
    {
        public FontGeometryPointSnappingRule(EntityVisual visual) : base(visual)
        {
        }

        public override IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint)
        {
            // The geometryPoint argument is not used; the result is the same for every handle.
            return Visual.GeometryPoints;
        }
    }
}
