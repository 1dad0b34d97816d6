/*
 * Turns a ToolMountConstraint into display text, taken from localized resources for the three
 * known values.
 */
using System;
using Quaneren.Core.Properties;

namespace Quaneren.Core.Plotting
{
    ///
    public static class ToolMountConstraintUtilities
    {
        ///
        public static String MountPointString(this ToolMountConstraint toolMountConstraint)
        {
            switch (toolMountConstraint)
            {
                case ToolMountConstraint.Any:
                    return Resources.ToolMountConstraintAny;

                case ToolMountConstraint.Steered1:
                    return Resources.ToolMountConstraintSteered1;
                
                case ToolMountConstraint.Steered2:
                    return Resources.ToolMountConstraintSteered2;

                // Any other value falls back to its enum name, or to its number if it is not a
                // defined member.
                default:
                    return toolMountConstraint.ToString();
            }
        }
    }
}
