/*
 * Background style bits; All equals 7, which is Stroked, Filled and Rounded combined.
 */
using System;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
    [Flags]
    public enum TextElementBackgroundFlags
    {
        None    = 0,
        Stroked = 1,
        Filled  = 2,
        Rounded = 4,
        All     = 7
    }
}
