/*
 * Supplies snap points for a Bezier group visual. At most one point is produced, a midpoint at
 * half the curve's arc length, and it is left out when it would lie on an existing geometry point.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Pattern.Elements.BezierGroup
{
    public static class BezierGroupSnapPointBuilder
    {
        /// <summary>
        /// Finds the point at half the arc length, with 0.005 passed as the tolerance to
        /// PointAtDistance. It returns null if any existing geometry point lies within a radius of
        /// 0.011 of that midpoint.
        /// </summary>
        private static SnapPoint BuildMidSnapPoint(EntityVisualBuilder visualBuilder, int brush, BezierGroupEntity entity)
        {
            var midPoint = entity.Geometry.PointAtDistance(entity.GetArcLength() / 2, 0.005);

            if (visualBuilder.GeometryPoints.Any(p => p.Position.IsWithinCircle(midPoint, 0.011)))
            {
                return null;
            }

            var renderDescription = SnapPointBuilder.BuildSnapPoint(visualBuilder.Editor, midPoint.ToVector2(), brush);
            return new SnapPoint(visualBuilder, midPoint, Cursors.Cross, renderDescription, default, SnapPointProperty.Midpoint);
        }

        /// <summary>
        /// Yields zero or one snap point, and the midpoint is drawn with the common display-line
        /// brush. The entity cast throws InvalidCastException for a visual that does not hold a
        /// BezierGroupEntity.
        /// </summary>
        public static IEnumerable<SnapPoint> Build(EntityVisualBuilder visualBuilder)
        {
            var entity = (BezierGroupEntity)visualBuilder.Entity;
            var brush = visualBuilder.Editor.Brushes.Common[Core.Editors.PatternBrush.DisplayLine];
            var midSnapPoint = BuildMidSnapPoint(visualBuilder, brush, entity);
            // A null from BuildMidSnapPoint means the midpoint overlaps a geometry point, so
            // nothing is yielded.
            if (midSnapPoint != null)
            {
                yield return midSnapPoint;
            }
        }
    }
}
