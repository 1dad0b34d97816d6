/*
 * Element optimization: AllowReversal is 0 and EnforceDirection is 1. DirectionOptimization
 * numbers these two the other way round, so an int cast between the enums swaps their meanings.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting
{
    [DataContract]
    [Obfuscation(Exclude = true)]
    public enum ElementOptimization
    {
        [EnumMember]
        AllowReversal,
        [EnumMember]
        EnforceDirection
    }
}
