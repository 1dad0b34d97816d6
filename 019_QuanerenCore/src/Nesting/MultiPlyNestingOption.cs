/*
 * Multi-ply nesting option: Maximum is 0 and Exact is 1.
 */
using System.ComponentModel;

namespace Quaneren.Core.Nesting
{
    public enum MultiPlyNestingOption
    {
        [Description("Maximum")]
        Maximum,
        [Description("Exact")]
        Exact
    }
}
