using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting
{
    /// <summary>
    /// Serialized by name. Optimize is 0, the default value.
    /// </summary>
    [DataContract]
    [Obfuscation(Exclude = true)]
    public enum CycleOptimization
    {
        [EnumMember]
        Optimize,
        // EnforceInsideOut means each discrete directly precedes the cycle it is contained by.
        [EnumMember]
        EnforceInsideOut
    }
}
