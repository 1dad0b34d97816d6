/*
 * Produces at most one snap point for a spline visual: a midpoint at half the entity's arc length,
 * drawn with the editor's common snap-point brush.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Pattern.Elements.Spline
{
    public static class SplineSnapPointBuilder
    {
        private static SnapPoint BuildMidSnapPoint(EntityVisualBuilder visualBuilder, int brush, SplineEntity entity)
        {
            // The midpoint is dropped (null) when any existing geometry point lies within 0.011 of
            // it, so a control point at mid-length is not doubled by a snap point.
            var midPointTolerance = 0.011;
            var midPoint = entity.Geometry.PointAtDistance(entity.GetArcLength() / 2.0, 0.005);
            if (visualBuilder.GeometryPoints.Any(p => p.Position.IsWithinCircle(midPoint, midPointTolerance)))
            {
                return null;
            }

            var renderDescription = SnapPointBuilder.BuildSnapPoint(visualBuilder.Editor, midPoint.ToVector2(),
                brush);
            return new SnapPoint(visualBuilder,
                midPoint, Cursors.Cross, renderDescription, null, SnapPointProperty.Midpoint);
        }

        /// <summary>
        /// Lazy iterator: nothing is built until enumeration, and the cast fails then if the entity
        /// is not a SplineEntity.
        /// </summary>
        public static IEnumerable<SnapPoint> Build(EntityVisualBuilder visualBuilder)
        {
            var entity = (SplineEntity) visualBuilder.Entity;
            var brush = visualBuilder.Editor.Brushes.Common[PatternBrush.SnapPoint];

            var midPoint = BuildMidSnapPoint(visualBuilder, brush, entity);
            if (midPoint != null)
            {
                yield return midPoint;
            }
        }
    }
}
