namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    using System.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// Defines different data sources from which to measure a distance from.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum PointAtDistanceToolDatum
    {
        /// <summary>
        /// Measure the distance from the element's start point.
        /// </summary>
        [Description(nameof(Resources.Strings.StartLabel))]
        Start,

        /// <summary>
        /// Measure the distance from the element's end point.
        /// </summary>
        [Description(nameof(Resources.Strings.EndLabel))]
        End,

        /// <summary>
        /// Measure from both ends, giving one point from each side.
        /// </summary>
        [Description(nameof(Resources.Strings.StartAndEnd))]
        StartAndEnd
    }
}
