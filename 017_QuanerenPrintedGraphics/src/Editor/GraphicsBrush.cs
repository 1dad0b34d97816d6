/*
 * Declares a fixed set of keys, one for each kind of visual element the editor paints: markers and
 * their error highlights, the perimeter, separators, margins, triangles, alignment bars and nest
 * outlines. Each key is a new object with no data of its own, so two keys can only be told apart
 * by reference.
 */
using Quaneren.Presentation.Imaging;


namespace Quaneren.PrintedGraphics.Editor
{
    internal sealed class GraphicsBrush : EditorBrush
    {
        /// <summary>
        /// Markers get separate keys for border, background and foreground, and the master marker
        /// has a border key apart from ordinary markers.
        /// </summary>
        public static readonly object MarkerBackgroundBorder = new object();
        public static readonly object MasterMarkerBackgroundBorder = new object();
        public static readonly object MarkerBackground = new object();
        public static readonly object MarkerForeground = new object();
        public static readonly object RemovalMarker = new object();
        public static readonly object MissedFiducialError = new object();
        public static readonly object MissedFiducialErrorBackground = new object();
        public static readonly object FalsePositiveError = new object();

        public static readonly object Perimeter = new object();

        public static readonly object SeparatorBackground = new object();
        public static readonly object SeparatorForeground = new object();

        public static readonly object MarginBackground = new object();
        public static readonly object MarginBorder = new object();

        public static readonly object Triangles = new object();

        /// <summary>
        /// The alignment bar has separate keys for its fail and success states and for the arrow
        /// and stop line drawn on it.
        /// </summary>
        public static readonly object AlignmentFailBar = new object();
        public static readonly object AlignmentSuccessBar = new object();
        public static readonly object AlignmentBarArrow = new object();
        public static readonly object AlignmentBarStopLine = new object();
        public static readonly object NestOutlineBackground = new object();
        public static readonly object NestOutlineBorder = new object();
        /// <summary>
        /// Nest outlines that are out of bounds have their own background and border keys, apart
        /// from ordinary nest outlines.
        /// </summary>
        public static readonly object NestOutlineOutOfBoundsBackground = new object();
        public static readonly object NestOutlineOutOfBoundsBorder = new object();
    }
}
