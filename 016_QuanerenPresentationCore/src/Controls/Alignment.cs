/*
 * Lists nine positions in a rectangle, three rows by three columns, each tagged with a Description
 * attribute string that System.ComponentModel can read back.
 */
using System.ComponentModel;

namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Defines alignment of and position within an area/rectangle.
    /// </summary>
    public enum Alignment
    {
        [Description("TopLeftAlign")]
        TopLeft,

        [Description("TopCenterAlign")]
        TopCenter,

        [Description("TopRightAlign")]
        TopRight,

        [Description("CenterLeftAlign")]
        CenterLeft,

        /// <summary>
        /// Center is the only member whose Description string has no Align suffix.
        /// </summary>
        [Description("Center")]
        Center,

        [Description("CenterRightAlign")]
        CenterRight,

        [Description("BottomLeftAlign")]
        BottomLeft,

        [Description("BottomCenterAlign")]
        BottomCenter,

        [Description("BottomRightAlign")]
        BottomRight,
    }
}
