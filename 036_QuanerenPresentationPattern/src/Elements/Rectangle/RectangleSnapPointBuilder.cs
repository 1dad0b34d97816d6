namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Rendering.Builders;
    using Quaneren.Presentation.Core.Rendering.Extensions;

    /// <summary>
    /// Supplies builders for the snap points of rectangle element entities.
    /// </summary>
    public static class RectangleSnapPointBuilder
    {
        #region Private Methods

        private static SnapPoint BuildSnapPoint(
            EntityVisualBuilder visualBuilder,
            int brush,
            Point2d point,
            System.Enum property = null)
        {
            var renderDescription = SnapPointBuilder.BuildSnapPoint(visualBuilder.Editor, point.ToVector2(), brush);

            return new SnapPoint(visualBuilder, point, Cursors.Cross, renderDescription, property: property);
        }

        #endregion // Private Methods

        #region Public Methods

        /// <summary>
        /// A builder for the <see cref="SnapPoint"/>s of a <see cref="RectangleEntity"/>.
        /// </summary>
        /// <param name="visualBuilder">The entity visual builder supplying information about the entity and the editor.</param>
        /// <returns>An enumerable of <see cref="SnapPoint"/></returns>
        public static IEnumerable<SnapPoint> Build(EntityVisualBuilder visualBuilder)
        {
            var entity = (RectangleEntity)visualBuilder.Entity;
            var brush = ((IPatternEditor)visualBuilder.Editor).Brushes.Common[PatternBrush.SnapPoint];

            // The midpoint of each edge of the polygon form is one snap point.
            foreach (var line in entity.AsPoly.Geometry.Segments)
            {
                yield return BuildSnapPoint(visualBuilder, brush, line.Center(), SnapPointProperty.Midpoint);
            }

            // Corner snap points leave out A and B, which already carry geometry point handles.
            foreach (var point in entity.AsPoly.Points
                .Except(new[] { entity.A, entity.B }))
            {
                yield return BuildSnapPoint(visualBuilder, brush, point);
            }
        }

        #endregion // Public Methods
    }
}
