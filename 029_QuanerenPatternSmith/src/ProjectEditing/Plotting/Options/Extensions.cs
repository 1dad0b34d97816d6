/*
 * Maps each horizontal/vertical sorting order value to its localized display text from the
 * resources, so the value can be shown to the user. Any value other than the four handled ones
 * yields an empty string.
 */
using Quaneren.Core.Plotting.Sorting;
using Quaneren.PatternSmith.Properties;

namespace Quaneren.PatternSmith.ProjectEditing.Plotting.Options
{
  public static class Extensions
  {
    public static string Description(this HorizontalVerticalSortingOrder enumVal)
    {
      switch (enumVal)
      {
        case HorizontalVerticalSortingOrder.Discrete:
          return Resources.TextDrillingPunching;
        case HorizontalVerticalSortingOrder.Other:
          return Resources.AllOtherElements;
        case HorizontalVerticalSortingOrder.Horizontal:
          return Resources.HorizontalLines;
        case HorizontalVerticalSortingOrder.Vertical:
          return Resources.VerticalLines;
        default:
          return "";
      }
    }
  }
}
