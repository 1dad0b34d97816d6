using Quaneren.Core.Geometry;
using System.Diagnostics.CodeAnalysis;
using Geom = Quaneren.Core.Geometry;

namespace Quaneren.Core
{
  /// <summary>
  /// Classification code indicating the nature of how two lines are attached to a common point.
  /// </summary>
  public enum JoinStyle
  {
    /// <summary>
    /// Indicates that no line is joined to a common point.
    /// </summary>
    None = 0,
    /// <summary>
    /// Indicates that one line starts on another start.
    /// </summary>
    StartToStart = 1,
    /// <summary>
    /// Indicates that one line ends on another line at start.
    /// </summary>
    EndToStart = 2,
    /// <summary>
    /// Indicates that one line starts on another line that starts.
    /// </summary>
    StartToEnd = 3,
    /// <summary>
    /// Indicates that two lines both end at a common point.
    /// </summary>
    EndToEnd = 4,
    /// <summary>
    /// Indicates that two lines start start on a common point but are not actually attached.
    /// </summary>
    EquiDistantStartToStart = 5,
    /// <summary>
    /// Indicates that two lines, start, end on a common point but are not actually attached.
    /// </summary>
    EquiDistantStartToEnd = 6,
    /// <summary>
    /// Indicates that two lines end at a common point but are not actually attached.
    /// </summary>
    EquiDistantEndToEnd = 7,
    /// <summary>
    /// Indicates that two lines end an line start on a common point but are not actually attached.
    /// </summary>
    EquiDistantEndToStart = 8
  }
}
