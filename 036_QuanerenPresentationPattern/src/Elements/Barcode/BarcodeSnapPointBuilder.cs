/*
 * Produces the four corner snap points of a barcode entity, in the order upper-left, upper-right,
 * lower-right, lower-left. Each point is drawn with the pattern editor's common background brush
 * and uses a cross cursor.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
    public static class BarcodeSnapPointBuilder
    {
        /// <summary>
        /// The point is turned into a vector only for the render description. The SnapPoint keeps
        /// the original Point2d, and its last argument is null.
        /// </summary>
        private static SnapPoint BuildSnapPoint(EntityVisualBuilder visualBuilder, int brush, Point2d point)
        {
            var renderDescription = SnapPointBuilder.BuildSnapPoint(visualBuilder.Editor, point.ToVector2(), brush);

            return new SnapPoint(visualBuilder, point, Cursors.Cross, renderDescription, null);
        }


        public static IEnumerable<SnapPoint> Build(EntityVisualBuilder visualBuilder)
        {
            // Both casts throw unless the builder holds a BarcodeEntity and its editor is an
            // IPatternEditor. Because this is an iterator, they run on first enumeration and not
            // at the call.
            var entity = (BarcodeEntity)visualBuilder.Entity;
            var brush = ((IPatternEditor)visualBuilder.Editor).Brushes.Common[PatternBrush.Background];

            yield return BuildSnapPoint(visualBuilder, brush, entity.UpperLeft);
            yield return BuildSnapPoint(visualBuilder, brush, entity.UpperRight);
            yield return BuildSnapPoint(visualBuilder, brush, entity.LowerRight);
            yield return BuildSnapPoint(visualBuilder, brush, entity.LowerLeft);
        }

    }
}
