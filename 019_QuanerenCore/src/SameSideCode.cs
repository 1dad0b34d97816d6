using System;
using System.Linq;

namespace Quaneren.Core
{
  /// <summary>Type reflecting which side of a line something appears to be on from with the top of the page.</summary>
  public enum SameSideCode
  {
    /// <summary>Two lines are on opposite sides of one another.</summary>
    OppositeSides = -1,
    /// <summary>Two lines are on a line with on another.</summary>
    Colinear = 0,
    /// <summary>Two lines are on the same side of one another.</summary>
    SameSide = 1
  }
}
