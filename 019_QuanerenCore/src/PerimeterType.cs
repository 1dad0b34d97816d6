using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core
{
  /// <summary>Represents the type of perimeter that the nesting should use.</summary>
  [DataContract]
  [Obfuscation(Exclude=true)]
  public enum PerimeterType
  {
    ///<summary>The page edges are the perimeter.</summary>
    [EnumMember]
    Box = 0,
    ///<summary>An internally derived perimeter based on notched placements in a pattern.</summary>
    [EnumMember]
    Derived = 1
  }
}
