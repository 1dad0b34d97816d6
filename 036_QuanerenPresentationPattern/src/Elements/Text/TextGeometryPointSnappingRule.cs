using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Elements.Text
{
    /// <summary>
    /// Snapping rule for text labels that keeps a label's geometry points from snapping onto one
    /// another.
    /// </summary>
    public class TextGeometryPointSnappingRule : GeometryPointSnappingRule
    {
        public TextGeometryPointSnappingRule(EntityVisual visual)
            : base(visual)
        {
        }

        /// <summary>
        /// Gets the interactive points that are impractical for the provided point to snap to.
        /// </summary>
        /// <param name="geometryPoint">The geometry point.</param>
        /// <returns>The impractical points.</returns>
        public override IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint)
        {
            // A text label's own points are all impractical targets, so its center handle never
            // snaps to the label itself.
            return Visual.GeometryPoints;
        }
    }
}
