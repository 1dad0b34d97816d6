/*
 * Rotation base, None or Project, marked for data contract and binary serialization. The data
 * contract form stores member names.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Nesting.Pattern
{
    [DataContract]
    [Serializable]
    [Obfuscation(Exclude = true)]
    public enum RotationBase
    {
        [EnumMember]
        None,
        [EnumMember]
        Project
    }
}
