using System;
using System.Collections.Generic;

namespace Quaneren.Core
{
  /// <summary>Object providing the unit settings used for display.</summary>
  public interface IUnitSettings
  {
    /// <summary>Gets or Sets the LengthUnits.</summary>
    LengthUnits LengthUnits { get; set; }
    /// <summary>Gets the LengthConverter.</summary>
    LengthConverter LengthConverter { get; }
    /// <summary>Gets or Sets the digit count for each of the LengthUnits.</summary>
    Dictionary<LengthUnits, ushort> LengthUnitsDigitCount { get; set; }
    /// <summary>Gets the NativeLengthUnitsTolerance.</summary>
    double NativeLengthUnitsTolerance { get; }
    /// <summary>Gets or Sets the AngleUnits.</summary>
    AngleUnits AngleUnits { get; set; }
    /// <summary>Gets the AngleConverter.</summary>
    AngleConverter AngleConverter { get; }
  }
}
