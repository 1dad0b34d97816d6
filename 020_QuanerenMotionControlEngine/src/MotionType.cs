/*
 * Flags that can be combined, so X | Y gives 3 and X | Theta gives 5.
 */
using System;

namespace Quaneren.MotionControl.Engine
{
    [Flags]
    public enum MotionType
    {
        X = 1,
        Y = 2,
        Theta = 4,
        Convey = 8,
    }
}
