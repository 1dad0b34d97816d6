/*
 * Snapping rule for barcode visuals that reports every geometry point of the visual as
 * impractical, including the point passed in.
 */
using System.Collections.Generic;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
    public class BarcodeGeometryPointSnappingRule : GeometryPointSnappingRule
    {
        public BarcodeGeometryPointSnappingRule(EntityVisual visual) : base(visual)
        {
        }

        public override IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint)
        {
            return Visual.GeometryPoints;
        }
    }
}
