namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Defines the rules for what points must be snapped to during mutation of <see cref="GeometryPoint"/>s of rectangle entities.
    /// </summary>
    public class RectangleGeometryPointSnappingRule : GeometryPointSnappingRule
    {
        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleGeometryPointSnappingRule"/> class.
        /// </summary>
        /// <param name="visual">See <see cref="GeometryPointSnappingRule.Visual"/>.</param>
        public RectangleGeometryPointSnappingRule(EntityVisual visual)
            : base(visual)
        {
        }

        #endregion // Construction and Destruction

        #region Methods

        /// <summary>
        /// Gets the interactive points that are impractical to edit while mutating <paramref name="geometryPoint"/>.
        /// </summary>
        /// <param name="geometryPoint">The geometry point being mutated.</param>
        /// <returns>See <see cref="GeometryPointSnappingRule.GetImpracticalInteractivePoints"/>.</returns>
        public override IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint)
        {
            // Dragging the center moves the whole rectangle, so none of its own handles is a
            // useful snap target.
            if (geometryPoint.Property.Equals(RectangleGeometryPointProperty.Center))
            {
                return this.Visual.GeometryPoints;
            }

            // Each corner is paired with the diagonal corner that stays fixed while it is dragged.
            RectangleGeometryPointProperty otherPointProperty;

            switch (geometryPoint.Property)
            {
                case RectangleGeometryPointProperty.A:
                    otherPointProperty = RectangleGeometryPointProperty.B;
                    break;
                case RectangleGeometryPointProperty.B:
                    otherPointProperty = RectangleGeometryPointProperty.A;
                    break;
                case RectangleGeometryPointProperty.C:
                    otherPointProperty = RectangleGeometryPointProperty.D;
                    break;
                case RectangleGeometryPointProperty.D:
                    otherPointProperty = RectangleGeometryPointProperty.C;
                    break;
                default:
                    // Any property other than the center and the four corners is rejected.
                    throw new ArgumentOutOfRangeException();
            }

            var otherGeometryPoint = geometryPoint.ParentVisual.GetGeometryPoint(otherPointProperty);

            // Snap points whose X or Y lies within 0.011 of the fixed corner are skipped. Snapping
            // there would shrink the width or height to nearly zero. For example, with the fixed
            // corner at (5, 2), a snap point at (5.005, 8) is skipped.
            IEnumerable<IInteractivePoint> impracticalInteractivePoints =
                from snapPoint in geometryPoint.ParentVisual.SnapPoints
                let v = snapPoint.Position - otherGeometryPoint.Position
                where Math.Abs(v.X) < 0.011 || Math.Abs(v.Y) < 0.011
                select snapPoint;

            // The rectangle's own handles are always skipped as well.
            return this.Visual.GeometryPoints.Concat(impracticalInteractivePoints);
        }

        #endregion // Methods
    }
}
