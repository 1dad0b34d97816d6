using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Geom = Quaneren.Core.Geometry;

namespace Quaneren.Core
{
  /// <summary>Classification code representing side of for a point in relation to some line or curve segment.</summary>
  public enum LeftOfCode
  {
    /// <summary>Value when the point is on the right.</summary>
    Right = -1,
    /// <summary>Value when the point is on the line.</summary>
    On = 0,
    /// <summary>Value when the point is on the left.</summary>
    Left = 1
  }

  /// <summary>
  /// Classification code indicating the intersection of two lines.
  /// </summary>
  public enum IntersectionCode
  {
    /// <summary>An error value, input line A is a point.</summary>
    InputWasPoint = -2,
    /// <summary>An error value, input line A and B are parallel.</summary>
    InputWasParallel = -1,
    /// <summary>An error value, input line A and B are collinear.</summary>
    InputWasCollinear = 0,
    /// <summary>The lines intersect but not on A or B at appropriate t values.</summary>
    NotOnAorB = 1,
    /// <summary>The lines intersect, on A but not on B at the appropriate values of t.</summary>
    OnA = 2,
    /// <summary>The lines intersect, on B but not on A at the appropriate values of t.</summary>
    OnB = 3,
    /// <summary>The lines intersect, on both A and B at appropriate values of t.</summary>
    OnAandB = 4
  }
}
