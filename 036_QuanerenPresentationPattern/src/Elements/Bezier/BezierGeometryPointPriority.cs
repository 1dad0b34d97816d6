/*
 * Holds integer priorities for the four Bezier points: Start 0, StartHandle 1, End 2, EndHandle 3.
 */
namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
  public static class BezierGeometryPointPriority
  {
    public static readonly int Start = 0;
    public static readonly int StartHandle = 1;
    public static readonly int EndHandle = 3;
    public static readonly int End = 2;
  }
}
