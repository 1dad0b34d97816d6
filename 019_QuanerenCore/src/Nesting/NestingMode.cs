/*
 * Nesting mode, Free or Nestle. Data contracts write member names, so renaming a member changes
 * the serialized output.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Nesting
{
    [DataContract]
    [Obfuscation(Exclude = true)]
    public enum NestingMode
    {
        [EnumMember]
        Free,
        [EnumMember]
        Nestle
    }
}
