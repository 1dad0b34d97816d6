namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    using System.ComponentModel;

    /// <summary>
    /// Declares different types of modes for generating evenly-spaced notches.
    /// </summary>
    public enum EvenlySpacedNotchCreationMode
    {
        /// <summary>
        /// Repeats the notch pattern evenly from start to end.
        /// </summary>
        [Description(nameof(Properties.Resources.RepeatEvenlyBetweenWithEllipsis))]
        RepeatEvenlyBetween,

        /// <summary>
        /// Repeats the notch pattern from the start, in repeats continuously with the story that was provided for how far apart to repeat.
        /// </summary>
        [Description(nameof(Properties.Resources.RepeatStartingWithEllipsis))]
        RepeatStartingFrom
    }
}
