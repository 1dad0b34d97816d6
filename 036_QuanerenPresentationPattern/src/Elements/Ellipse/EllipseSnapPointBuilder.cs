/*
 * Produces the two snap points shown on an ellipse, lazily via yield, each drawn with the pattern
 * editor's common snap-point brush and a cross cursor.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Pattern.Elements.Ellipse
{
    public static class EllipseSnapPointBuilder
    {
        private static SnapPoint BuildSnapPoint(EntityVisualBuilder visualBuilder, int brush, Point2d point)
        {
            var renderDescription = SnapPointBuilder.BuildSnapPoint(visualBuilder.Editor, point.ToVector2(), brush);

            return new SnapPoint(visualBuilder, point, Cursors.Cross, renderDescription);
        }

        public static IEnumerable<SnapPoint> Build(EntityVisualBuilder visualBuilder)
        {
            var entity = (EllipseEntity)visualBuilder.Entity;

            var brush = ((IPatternEditor)visualBuilder.Editor).Brushes.Common[PatternBrush.SnapPoint];

            // These are the unrotated axis ends, B above the center and A to its left, before both
            // are turned about the center by Rotation. With center (0, 0), A = 4, B = 2 and
            // rotation 0, they are (0, 2) and (-4, 0).
            var point1 = new Point2d(entity.Center.X, entity.Center.Y + entity.B);
            var point2 = new Point2d(entity.Center.X - entity.A, entity.Center.Y);

            var rotatedPoint1 = point1.RotateAbout(entity.Center, entity.Rotation);
            var rotatedPoint2 = point2.RotateAbout(entity.Center, entity.Rotation);

            yield return BuildSnapPoint(visualBuilder, brush, rotatedPoint1);
            yield return BuildSnapPoint(visualBuilder, brush, rotatedPoint2);
        }
    }
}
