/*
 * Builds four snap points for a point entity, one on each side of its circle. Each side point is
 * first placed on an axis of the unrotated circle at Radius from the center, then rotated about
 * the center by Rotation. Each one is drawn with the pattern's snap-point brush and uses a cross
 * cursor.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Pattern.Elements.Point
{
    public static class PointSnapPointBuilder
    {
        public static IEnumerable<SnapPoint> Build(EntityVisualBuilder visualBuilder)
        {
            var point = (PointEntity) visualBuilder.Entity;

            // The editor is cast to IPatternEditor, so any other editor type throws
            // InvalidCastException.
            var solid = ((IPatternEditor) visualBuilder.Editor).Brushes.Common[PatternBrush.SnapPoint];

            // For center (0,0), radius 2 and rotation 0, the points are top (0,2), left (-2,0),
            // bottom (0,-2) and right (2,0).
            var top = new Point2d(point.Center.X, point.Center.Y + point.Radius).RotateAbout(point.Center, point.Rotation);
            var left = new Point2d(point.Center.X - point.Radius, point.Center.Y).RotateAbout(point.Center, point.Rotation);
            var bottom = new Point2d(point.Center.X, point.Center.Y - point.Radius).RotateAbout(point.Center, point.Rotation);
            var right = new Point2d(point.Center.X + point.Radius, point.Center.Y).RotateAbout(point.Center, point.Rotation);

            // As an iterator, this computes nothing until it is enumerated, and each enumeration
            // builds new snap points and views. They are yielded in the order top, left, bottom,
            // right.
            yield return BuildSideSnapPoint(visualBuilder, solid, top);
            yield return BuildSideSnapPoint(visualBuilder, solid, left);
            yield return BuildSideSnapPoint(visualBuilder, solid, bottom);
            yield return BuildSideSnapPoint(visualBuilder, solid, right);
        }

        private static SnapPoint BuildSideSnapPoint(EntityVisualBuilder visualBuilder, int brush, Point2d point)
        {
            // The view is created from the point converted to a Vector2 and from the brush index.
            var snapPointView = SnapPointBuilder.BuildSnapPoint(visualBuilder.Editor, point.ToVector2(), brush);
            return new SnapPoint(visualBuilder, point, Cursors.Cross, snapPointView);
        }
    }
}
