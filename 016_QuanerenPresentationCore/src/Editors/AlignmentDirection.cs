/*
 * Two alignment directions, each with a matching Description attribute string.
 */
using System.ComponentModel;

namespace Quaneren.Presentation.Core.Editors
{
    public enum AlignmentDirection
    {
        [Description("Horizontal")]
        Horizontal,

        [Description("Vertical")]
        Vertical,
    }
}
