/*
 * Takes a snapshot of the values used to build geometry points for a visual builder: three brush
 * values from the editor's common brush table, a visibility flag, and the view-space displacement
 * size.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern
{
    public class GeometryPointBuildProperties
    {
        public GeometryPointBuildProperties(EntityVisualBuilder visualBuilder, bool isVisible)
        {
            // A null builder throws ArgumentNullException, and the builder's Editor must implement
            // IPatternEditor or the casts below throw InvalidCastException.
            VisualBuilder = visualBuilder ?? throw new System.ArgumentNullException(nameof(visualBuilder));
            GeometryPointBrush = ((IPatternEditor)visualBuilder.Editor).Brushes.Common[PatternBrush.GeometryPoint];
            DisplayLineBrush = ((IPatternEditor)visualBuilder.Editor).Brushes.Common[PatternBrush.DisplayLine];
            BackgroundBrush = ((IPatternEditor)visualBuilder.Editor).Brushes.Common[PatternBrush.Background];
            IsVisible = isVisible;
            // Everything is read once at construction, so later editor changes are not reflected
            // here.
            ViewSpaceDisplacementSize = ((IPatternEditor)visualBuilder.Editor).InteractivePointViewSpaceDisplacementSize;
        }

        #region Properties
        public EntityVisualBuilder VisualBuilder { get; }

        public int GeometryPointBrush { get; }

        public int DisplayLineBrush { get; }

        public int BackgroundBrush { get; }

        public bool IsVisible { get; }

        public float ViewSpaceDisplacementSize { get; }
        #endregion
    }
}
