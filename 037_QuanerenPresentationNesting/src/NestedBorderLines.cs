/*
 * Flags enum in which Both equals Vertical | Horizontal and None means no border lines.
 */
using System;

namespace Quaneren.Presentation.Nesting
{
    [Flags]
    public enum NestedBorderLines
    {
        None = 0,
        Vertical = 1,
        Horizontal = 2,
        Both = 3
    }
}
