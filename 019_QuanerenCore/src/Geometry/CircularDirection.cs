/*
 * Serializable circular direction. Data contracts write member names, so renaming a member changes
 * the serialized output.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Geometry
{
    [DataContract]
    [Serializable]
    [Obfuscation(Exclude = true)]
    public enum CircularDirection
    {
        [EnumMember]
        Counterclockwise,
        [EnumMember]
        Clockwise
    }
}
