/*
 * Combinable tool mount constraints; Steered1 combined with Steered2 is 3. Any is 0, so
 * HasFlag(Any) is true for every value, and only an equality test singles out Any.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Quaneren.Core.Plotting
{
    [Flags]
    [Obfuscation(Exclude = true)]
    public enum ToolMountConstraint
    {
        [Description("ToolMountConstraintAny")]
        Any = 0,
        [Description("ToolMountConstraintSteered1")]
        Steered1 = 1,
        [Description("ToolMountConstraintSteered2")]
        Steered2 = 2
    }
}
