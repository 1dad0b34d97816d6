/*
 * Tells the snapping system which points a dragged ellipse geometry point must not snap to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Mathematics;

namespace Quaneren.Presentation.Pattern.Elements.Ellipse
{
    public class EllipseGeometryPointSnappingRule : GeometryPointSnappingRule
    {
        public EllipseGeometryPointSnappingRule(EntityVisual visual)
            : base(visual) { }

        public override IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint)
        {
            // Dragging the center excludes every geometry point of the visual and no snap points.
            if (geometryPoint.Property.Equals(EllipseGeometryPointProperty.Center))
                return Visual.GeometryPoints;

            var propertyForAlignment = geometryPoint.Property.Equals(EllipseGeometryPointProperty.A)
                ? EllipseGeometryPointProperty.B
                : EllipseGeometryPointProperty.Center;

            // For A the reference is the B point; for B or any other property it is the center.
            // For example, a reference vertex at (10, 5) excludes a snap point at (10.005, 8),
            // since |dx| = 0.005 < 0.011.
            var vertex = geometryPoint.ParentVisual.GetGeometryPoint(propertyForAlignment);

            // Vertical or Horizontal alignment isn't allowed cause it is the same as (Center | opposite axis) positions
            var impracticalSnapPoints = geometryPoint.ParentVisual.SnapPoints
                .Select(snapPoint => new { snapPoint, delta = snapPoint.Position - vertex.Position })
                .Where(a => Math.Abs(a.delta.X) < 0.011 || Math.Abs(a.delta.Y) < 0.011)
                .Select(a => (IInteractivePoint)a.snapPoint);

            return Visual.GeometryPoints.Concat(impracticalSnapPoints);
        }
    }
}
