/*
 * Combinable material filters. For example, Solids combined with Plaids is 17, and None (0) has no
 * bits set.
 */
using System;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    [Flags]
    public enum FilterBy
    {
        None = 0,
        Solids = 1 << 0,
        SingleStripes = 1 << 1,
        AlternatingStripes = 1 << 2,
        VerticalStripes = 1 << 3,
        Plaids = 1 << 4
    }
}
