/*
 * Page orientations numbered zero to four, with Unknown as zero; each Description attribute
 * repeats the member's name as text.
 */
using System.ComponentModel;

namespace Quaneren.Presentation.Core.Printing
{
    public enum PageOrientation
    {
        [Description("Unknown")]
        Unknown = 0,
        [Description("Landscape")]
        Landscape = 1,
        [Description("Portrait")]
        Portrait = 2,
        [Description("ReverseLandscape")]
        ReverseLandscape = 3,
        [Description("ReversePortrait")]
        ReversePortrait = 4
    }
}
