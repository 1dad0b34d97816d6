using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core
{
  /// <summary>Style of color to use for the part fill color.</summary>
  [DataContract]
  [Obfuscation(Exclude=true)]
  public enum PatternFillColorStyle
  {
    ///<summary>No fill.</summary>
    [EnumMember]
    None = 0,
    ///<summary>Material fill color.</summary>
    [EnumMember]
    Material = 1,
    ///<summary>Custom color.</summary>
    [EnumMember]
    Custom = 2,
    ///<summary>Grade color.</summary>
    [EnumMember]
    Grade = 3,
    ///<summary>Group color.</summary>
    [EnumMember]
    Group = 4,
    ///<summary>Assembly.</summary>
    [EnumMember]
    Assembly = 5
  }
}
