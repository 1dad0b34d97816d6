/*
 * Produces the snap points a circle offers to the editor. All points share one brush, read once
 * from the editor's common brushes under PatternBrush.SnapPoint. Each point is made through
 * SnapPointBuilder and uses the cross cursor.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Pattern.Elements.Circle
{
    public static class CircleSnapPointBuilder
    {
        private static SnapPoint BuildSnapPoint(EntityVisualBuilder visualBuilder, int brush, Point2d point)
        {
            var builder = SnapPointBuilder.BuildSnapPoint(visualBuilder.Editor, point.ToVector2(), brush);

            return new SnapPoint(visualBuilder, point, Cursors.Cross, builder);
        }

        public static IEnumerable<SnapPoint> Build(EntityVisualBuilder visualBuilder)
        {
            var entity = (CircleEntity)visualBuilder.Entity;

            var brush = visualBuilder.Editor.Brushes.Common[PatternBrush.SnapPoint];

            // Three points are yielded, in order: +Y, −X and −Y of the center at radius distance.
            // No point is yielded on the +X side. For example, center (0,0) with radius 2 gives
            // (0,2), then (−2,0), then (0,−2).
            yield return BuildSnapPoint(visualBuilder, brush, new Point2d(entity.Center.X, entity.Center.Y + entity.Radius));
            yield return BuildSnapPoint(visualBuilder, brush, new Point2d(entity.Center.X - entity.Radius, entity.Center.Y));
            yield return BuildSnapPoint(visualBuilder, brush, new Point2d(entity.Center.X, entity.Center.Y - entity.Radius));
        }
    }
}
