/*
 * Material constraint, Loose or Strict, marked for data contract and binary serialization. The
 * data contract form stores member names.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Nesting.Pattern
{
    [DataContract]
    [Serializable]
    [Obfuscation(Exclude = true)]
    public enum MaterialConstraintType
    {
        [EnumMember]
        Loose,
        [EnumMember]
        Strict
    }

}
