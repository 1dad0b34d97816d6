using System.ComponentModel;
using System.Runtime.Serialization;
using System.Reflection;

namespace Quaneren.Core
{
  /// <summary>Length unit representation for display purposes.</summary>
  [Obfuscation(Exclude=true)]
  [DataContract(Name="LengthUnits")]
  public enum LengthUnits : int
  {
    /// <summary>Measured in imperial inches.</summary>
    [EnumMember]
    [Description("Inches")]
    Inches = 0,
    /// <summary>Measured in imperial feet.</summary>
    [EnumMember]
    [Description("Feet")]
    Feet = 1,
    /// <summary>Measured in imperial yards.</summary>
    [EnumMember]
    [Description("Yards")]
    Yards = 2,
    /// <summary>Measured in millimeters.</summary>
    [EnumMember]
    [Description("Millimeters")]
    Millimeters = 3,
    /// <summary>Measured in centimeters.</summary>
    [EnumMember]
    [Description("Centimeters")]
    Centimeters = 4,
    /// <summary>Measured in meters.</summary>
    [EnumMember]
    [Description("Meters")]
    Meters = 5
  }
}
