/*
 * Declares an arrow direction (Left or Right) and an alignment state: None, below minimum, above
 * maximum, or in area.
 */
using System.Windows;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Utilities;

namespace Quaneren.PrintedGraphics.Editor.Graphics
{
  public enum AlignmentArrowDirection
  {
    Left,
    Right,
  }

  public enum AlignmentState
  {
    None,
    LessThanMinimum,
    GreaterThanMaximum,
    InArea,
  }
}
