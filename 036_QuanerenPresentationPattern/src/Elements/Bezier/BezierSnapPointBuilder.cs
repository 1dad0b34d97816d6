/*
 * Builds the snap points offered for a Bezier element. It yields exactly one, at the curve's
 * parameter 0.5, drawn with the pattern editor's common snap-point brush.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
    public static class BezierSnapPointBuilder
    {
        private static SnapPoint BuildMidSnapPoint(EntityVisualBuilder visualBuilder, int brush,
            BezierEntity entity)
        {
            // The split at parameter 0.5 with tolerance 0.001 is used, and the end of its first
            // piece is taken as the midpoint location.
            Point2d location = entity.Split(new[] { 0.5 }, 0.001).Result.First()
                .End;

            RenderDescription snapVisual = SnapPointBuilder.BuildSnapPoint(visualBuilder.Editor,
                location.ToVector2(),
                brush);

            return new SnapPoint(visualBuilder, location, Cursors.Cross, snapVisual, 0.5,
                SnapPointProperty.Midpoint);
        }

        public static IEnumerable<SnapPoint> Build(EntityVisualBuilder visualBuilder)
        {
            var bezier = (BezierEntity) visualBuilder.Entity;
            // The cast requires the builder's editor to be an IPatternEditor; any other editor
            // type throws here.
            int brush = ((IPatternEditor) visualBuilder.Editor).Brushes.Common[PatternBrush.SnapPoint];

            yield return BuildMidSnapPoint(visualBuilder, brush, bezier);
        }
    }
}
