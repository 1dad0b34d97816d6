/*
 * Combinable cycle groups: Continuous is 3 (Interior 2 plus Perimeter 1), and All is 7 because it
 * adds Discreet 4.
 */
using System;

namespace Quaneren.Core.Entities.Cycles
{
    [Flags]
    public enum CycleGroups
    {
        Perimeter = 1,
        Interior = 1 << 1,
        Discreet = 1 << 2,
        Continuous = Interior | Perimeter,
        All = Discreet | Continuous
    }
}
