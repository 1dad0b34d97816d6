/*
 * Returns the interactive points of the same visual that count as impractical for a given geometry
 * point. For the center, only the visual's geometry points are returned. For any other geometry
 * point, its snap points are added as well.
 */
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Pattern.Elements.Point
{
    public class PointGeometryPointSnappingRule : GeometryPointSnappingRule
    {
        public PointGeometryPointSnappingRule(EntityVisual visual)
            : base(visual)
        {
        }

        public override IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint)
        {
            if (!geometryPoint.Property.Equals(PointGeometryPointProperty.Center))
            {
                return Visual.GeometryPoints.Cast<IInteractivePoint>().Concat(Visual.SnapPoints);
            }

            return Visual.GeometryPoints;
        }
    }
}
