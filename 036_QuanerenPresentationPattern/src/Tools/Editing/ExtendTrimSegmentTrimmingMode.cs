namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    using System.ComponentModel;

    /// <summary>
    /// Defines what segments to apply the trimming operation against.
    /// </summary>
    public enum ExtendTrimSegmentTrimmingMode
    {
        /// <summary>
        /// Segments are trimmed individually.
        /// </summary>
        [Description(nameof(Properties.Resources.SegmentsIndividually))]
        Individually,

        /// <summary>
        /// Segments are trimmed between intersections.
        /// </summary>
        [Description(nameof(Properties.Resources.SegmentsBetweenIntersections))]
        BetweenIntersections
    }
}
