using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
    /// <summary>
    /// Disable visible <see cref="IInteractivePoint"/>s when moving <see cref="GeometryPoint"/>s.
    /// </summary>
    /// <remarks>
    /// Logic is currently implemented for an arc's midpoint <see cref="GeometryPoint"/>, which does not
    /// form a snap relationship with snappable <see cref="GeometryPoint"/>s or <see cref="GeometryPoint"/>s.
    /// </remarks>
    public class ArcGeometryPointSnappingRule : GeometryPointSnappingRule
    {
        public ArcGeometryPointSnappingRule(EntityVisual visual) : base(visual)
        {
        }

        /// <summary>
        /// Outside the midpoint, only geometry points are hidden. Dragging the midpoint also hides
        /// the snap points, because the midpoint never snaps to them.
        /// </summary>
        public override IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint)
        {
            if (!geometryPoint.Property.Equals(ArcGeometryPointProperty.Midpoint))
            {
                return Visual.GeometryPoints;
            }
            else
            {
                return Visual.GeometryPoints.Cast<IInteractivePoint>().Concat(Visual.SnapPoints);
            }
        }
    }
}
