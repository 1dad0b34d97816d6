/*
 * Plotting process kinds, nine members from Mark (0) to Reference (8). Data contracts write member
 * names, so renaming a member changes the serialized output.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting
{
    [DataContract]
    [Obfuscation(Exclude = true)]
    public enum ProcessType
    {
        [EnumMember]
        Mark,
        [EnumMember]
        Inkjet,
        [EnumMember]
        Print,
        [EnumMember]
        Cut,
        [EnumMember]
        Drill,
        [EnumMember]
        Notch,
        [EnumMember]
        Crease,
        [EnumMember]
        Punch,
        [EnumMember] Reference
    }
}
