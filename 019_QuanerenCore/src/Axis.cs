using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace Quaneren.Core
{
  /// <summary>Axis designation.</summary>
  [Flags]
  [Obfuscation(Exclude=true)]
  [DataContract]
  public enum Axis
  {
    /// <summary>No axis.</summary>
    [EnumMember]
    None = 0,
    /// <summary>X axis.</summary>
    [EnumMember]
    X = 1,
    /// <summary>Y axis.</summary>
    [EnumMember]
    Y = 2,
    /// <summary>Z axis.</summary>
    [EnumMember]
    Z = 4
  }
}
