/*
 * Produces snap points for a polyline: one at the middle of each segment, and one at the point
 * halfway along the whole path. The path midpoint is left out when it lies within 0.011 of any of
 * the visual's geometry points, so it doesn't sit on top of a vertex. Each snap point gets a cross
 * cursor, a marker drawn with the common snap-point brush, and a property tag naming its kind.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Pattern.Elements.Poly
{
    public static class PolySnapPointBuilder
    {
        private static SnapPoint BuildSnapPoint(EntityVisualBuilder visualBuilder, int brush, Point2d point, System.Enum property)
        {
            var visual = SnapPointBuilder.BuildSnapPoint(visualBuilder.Editor, point.ToVector2(), brush);
            return new SnapPoint(visualBuilder, point, System.Windows.Input.Cursors.Cross, visual, default(double?), property);
        }

        public static IEnumerable<SnapPoint> Build(EntityVisualBuilder visualBuilder)
        {
            var entity = (PolyEntity) visualBuilder.Entity;
            var brush = ((IPatternEditor) visualBuilder.Editor).Brushes.Common[PatternBrush.SnapPoint];

            foreach (var line in entity.Geometry.Segments)
            {
                yield return BuildSnapPoint(visualBuilder, brush, line.Center(), SnapPointProperty.Midpoint);
            }

            // Example: segments of length 4 and 6 give a total of 10, so the center lies at
            // distance 5, one unit into the second segment.
            var center = entity.GetPointAtDistance(entity.GetArcLength() / 2.0, 0.005);
            if (!visualBuilder.GeometryPoints.Any(p => p.Position.IsWithinCircle(center, 0.011)))
            {
                yield return BuildSnapPoint(visualBuilder, brush, center, SnapPointProperty.Center);
            }
        }
    }
}
