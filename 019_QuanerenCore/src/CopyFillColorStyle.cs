using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core
{
  /// <summary>Style of color to use for fill a copy of a pattern.</summary>
  [DataContract]
  [Obfuscation(Exclude=true)]
  public enum CopyFillColorStyle
  {
    ///<summary>No fill.</summary>
    [EnumMember]
    None = 0,
    ///<summary>Custom color.</summary>
    [EnumMember]
    Custom = 1,
    ///<summary>Grade color.</summary>
    [EnumMember]
    Grade = 2,
    ///<summary>Group color.</summary>
    [EnumMember]
    Group = 3,
    ///<summary>Assembly.</summary>
    [EnumMember]
    Assembly = 4
  }
}
