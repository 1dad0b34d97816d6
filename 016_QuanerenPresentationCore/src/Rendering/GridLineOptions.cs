/*
 * Grid line bits; Both equals 3, which is Horizontal and Vertical combined.
 */
using System;

namespace Quaneren.Presentation.Core.Rendering
{
    [Flags]
    public enum GridLineOptions
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        Both = 3
    }
}
