using System.ComponentModel;
using System.Runtime.Serialization;

namespace Quaneren.Core
{
  /// <summary>Time unit representation for display purposes.</summary>
  [DataContract(Name="TimeUnits")]
  public enum TimeUnits
  {
    /// <summary>Measured in nanoseconds.</summary>
    [EnumMember]
    [Description("Nanoseconds")]
    Nanoseconds = 0,
    /// <summary>Measured in milliseconds.</summary>
    [EnumMember]
    [Description("Milliseconds")]
    Milliseconds = 1,
    /// <summary>Measured in seconds.</summary>
    [EnumMember]
    [Description("Seconds")]
    Seconds = 2,
    /// <summary>Measured in minutes.</summary>
    [EnumMember]
    [Description("Minutes")]
    Minutes = 3,
    /// <summary>Measured in hours.</summary>
    [EnumMember]
    [Description("Hours")]
    Hours = 4,
  }
}
