using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
    /// <summary>
    /// Contains methods that are used to build all snap points for arc entities.
    /// </summary>
    public static class ArcSnapPointBuilder
    {
        #region Utility Methods

        /// <summary>
        /// The snap point sits at the midpoint of the chord from start to end, not on the arc
        /// itself.
        /// </summary>
        private static SnapPoint BuildChordSnapPoint(EntityVisualBuilder visualBuilder, int brush, ArcEntity entity)
        {
            var middle = entity.Start.Center(entity.End);
            var renderDescription = SnapPointBuilder.BuildSnapPoint(visualBuilder.Editor, middle.ToVector2(), brush);
            return new SnapPoint(visualBuilder, middle, Cursors.Cross, renderDescription);
        }

        #endregion Utility Methods

        /// <summary>
        /// Faux entry point to this class
        /// </summary>
        /// <param name="visualBuilder">Used as a data source.</param>
        /// <returns>The snap points of the arc entity.</returns>
        public static IEnumerable<SnapPoint> Build(EntityVisualBuilder visualBuilder)
        {
            // The cast throws if the builder holds any entity that is not an arc.
            var entity = (ArcEntity)visualBuilder.Entity;
            var brush = visualBuilder.Editor.Brushes.Common[PatternBrush.SnapPoint];

            // Each arc yields exactly one snap point.
            yield return BuildChordSnapPoint(visualBuilder, brush, entity);
        }
    }
}
