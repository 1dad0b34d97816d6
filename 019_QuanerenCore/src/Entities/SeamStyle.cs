/*
 * Seam end styles, numbered 0 to 4. Each Description is the same as its member name.
 */
using System.ComponentModel;

namespace Quaneren.Core.Entities
{
    public enum SeamStyle
    {
        [Description("Extend")]
        Extend,
        [Description("Slant")]
        Slant,
        [Description("Square")]
        Square,
        [Description("Mirror")]
        Mirror,
        [Description("Return")]
        Return
    }
}
