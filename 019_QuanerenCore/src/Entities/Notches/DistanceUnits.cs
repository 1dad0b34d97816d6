/*
 * Notch distance units. The Description text differs from the member name; for example, Native
 * maps to NotchUnitDistance.
 */
using System.ComponentModel;
using System.Reflection;

namespace Quaneren.Core.Entities.Notches
{
    [Obfuscation(Exclude = true)]
    public enum DistanceUnits
    {
        [Description("NotchUnitDistance")]
        Native,
        [Description("NotchUnitFractional")]
        Fractional,
        [Description("NotchUnitPercentage")]
        Percentage
    }
}
