/*
 * Marker combination mode: Chain, Gear or Mix. Each Description is text prefixed with
 * ScaposMarkerCombinationMode.
 */
using System.ComponentModel;
using System.Reflection;

namespace Quaneren.Core.Nesting
{
    [Obfuscation(Exclude = true)]
    public enum ScaposMarkerCombinationMode
    {
        [Description("ScaposMarkerCombinationModeChain")]
        Chain,
        [Description("ScaposMarkerCombinationModeGear")]
        Gear,
        [Description("ScaposMarkerCombinationModeMix")]
        Mix
    }
}
