/*
 * Snapping rule for Bezier group points that lists only the dragged geometry point as impractical.
 */
using System.Collections.Generic;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Pattern.Elements.BezierGroup
{
    public class BezierGroupGeometryPointSnappingRule : GeometryPointSnappingRule
    {
        public BezierGroupGeometryPointSnappingRule(EntityVisual visual) : base(visual) { }

        /// <summary>
        /// Returns a one-element array holding the given geometry point itself.
        /// </summary>
        public override IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint) 
            => new[] { geometryPoint };
    }
}
