namespace Quaneren.Core
{
  /// <summary>Angle unit representation for display purposes.</summary>
  public enum AngleUnits
  {
    /// <summary>Measured in radians.</summary>
    Radians = 0,
    /// <summary>Measured in degrees.</summary>
    Degrees = 1
  }
}
