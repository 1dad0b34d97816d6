/*
 * Brush shape, Circle or Square. Data contracts write member names, so renaming a member changes
 * the serialized output.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Imaging
{
    [DataContract]
    [Obfuscation(Exclude = true)]
    public enum BrushType
    {
        [EnumMember]
        Circle,
        [EnumMember]
        Square
    }
}
