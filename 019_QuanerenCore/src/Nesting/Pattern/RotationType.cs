/*
 * Rotation kinds: Zero is 0, Custom is 1, Invalid is -1 (~0) and CurrentRotation is 2. Without its
 * = 2, CurrentRotation would follow Invalid as 0 and clash with Zero.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Nesting.Pattern
{
    [DataContract]
    [Serializable]
    [Obfuscation(Exclude = true)]
    public enum RotationType
    {
        [EnumMember]
        Zero,
        [EnumMember]
        Custom,
        [EnumMember]
        Invalid = ~0,
        [EnumMember]
        CurrentRotation = 2
    }
}
