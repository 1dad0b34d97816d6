namespace Quaneren.Core.CallabexDiscovery
{
  /// <summary>Units used for display.</summary>
  public enum DisplayUnits
  {
    /// <summary>
    /// The numeric values may be stored, so keep them fixed.
    /// </summary>
    Inches = 0,
    Centimeters = 1
  }
}
