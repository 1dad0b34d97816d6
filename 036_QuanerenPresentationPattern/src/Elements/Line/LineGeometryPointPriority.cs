/*
 * Holds the priority numbers for a line's points: A is 0 and B is 1.
 */
namespace Quaneren.Presentation.Pattern.Elements.Line
{
  public static class LineGeometryPointPriority
  {
    public static readonly int A = 0;
    public static readonly int B = 1;
  }
}
