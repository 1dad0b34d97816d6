/*
 * Defines a serializable data-contract enum with four directions plus Undetermined; each member
 * serializes by its name.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Templates.Engine.Controls
{
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public enum ControlDirection
    {
        [EnumMember]
        Left,
        [EnumMember]
        Right,
        [EnumMember]
        Up,
        [EnumMember]
        Down,
        [EnumMember]
        Undetermined
    }
}
