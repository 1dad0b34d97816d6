/*
 * Two image quality levels, each with a Description matching its name.
 */
using System.ComponentModel;

namespace Quaneren.Presentation.Core.Printing
{
    public enum ImageQuality
    {
        [Description("Low")]
        Low,
        [Description("High")]
        High
    }
}
