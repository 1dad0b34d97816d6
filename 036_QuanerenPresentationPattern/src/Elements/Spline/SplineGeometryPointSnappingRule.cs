/*
 * Names the interactive points treated as impractical for a spline geometry point: the point
 * itself plus the entries just before and after it in the visual's geometry-point list.
 */
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Elements.Spline
{
    public class SplineGeometryPointSnappingRule : GeometryPointSnappingRule
    {
        public SplineGeometryPointSnappingRule(EntityVisual visual) : base(visual)
        {
        }

        public override IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint)
        {
            yield return geometryPoint;
            // If the point is not in the list, IndexOf gives -1, so only the point itself and the
            // list's first entry come out.
            var index = Visual.GeometryPoints.IndexOf(geometryPoint);
            var upperPrecedingGeometryPoint = index - 1;
            if (upperPrecedingGeometryPoint >= 0)
            {
                yield return Visual.GeometryPoints[upperPrecedingGeometryPoint];
            }

            var upperFollowingGeometryPoint = index + 1;
            if (upperFollowingGeometryPoint < Visual.GeometryPoints.Count)
            {
                yield return Visual.GeometryPoints[upperFollowingGeometryPoint];
            }
        }
    }
}
