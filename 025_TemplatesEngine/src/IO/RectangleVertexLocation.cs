/*
 * Internal data-contract enum naming a rectangle's four corners; renaming a member changes its
 * serialized form.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Templates.Engine.IO
{
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    internal enum RectangleVertexLocation
    {
        [EnumMember]
        TopLeft,
        [EnumMember]
        TopRight,
        [EnumMember]
        BottomLeft,
        [EnumMember]
        BottomRight
    }
}
