/*
 * Treats two tools as the same timeline tool when their process type and name match and, for
 * multi-mount process types, their mount constraints match or either is Any.
 */
using Quaneren.Core.Plotting;
using System.Collections.Generic;

namespace Quaneren.Plotting.Sorting
{
    public class TimelineToolComparer : IEqualityComparer<Tool>
    {
        public static bool IsEqual(Tool x, Tool y)
        {
            // Two nulls are equal; null against a non-null is not.
            if (x is null || y is null)
                return x == y;

            if (x.ProcessType != y.ProcessType)
                return false;

            if (!ProcessTypeUtilities.SupportsMultiMountPoints(y.ProcessType))
                return x.Name == y.Name;

            if (x.ToolMountConstraint == y.ToolMountConstraint)
                return x.Name == y.Name;

            // Differing constraints still match if one side is Any.
            return (x.ToolMountConstraint == ToolMountConstraint.Any || y.ToolMountConstraint == ToolMountConstraint.Any) && x.Name == y.Name;
        }

        public bool Equals(Tool x, Tool y)
        {
            return IsEqual(x, y);
        }

        public int GetHashCode(Tool obj)
        {
            return obj.GetHashCode();
        }
    }
}
