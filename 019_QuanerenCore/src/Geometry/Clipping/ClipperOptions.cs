/*
 * Combinable clipper flags. None is 0, and StrictlySimple combined with PreserveCollinear is 6.
 */
using System;

namespace Quaneren.Core.Geometry.Clipping
{
    [Flags]
    public enum ClipperOptions
    {
        None = 0,
        ReverseSolution = 1,
        StrictlySimple = 2,
        PreserveCollinear = 4,
    }
}
