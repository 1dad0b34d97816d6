/*
 * Drawing-order levels for pattern-editor visuals. The values are not unique. DisplayLine shares 2
 * with GuidePoint. Notch, Anchor and BrokenPerimeter share 6. NotchPoint, SnapPoint and
 * PointSelection share 11. The order of the declarations does not follow the numeric order.
 */
namespace Quaneren.Presentation.Core.Editors
{
  public static class PatternRenderingZOrders
  {
    public static readonly int GridLine = 0;
    public static readonly int GridOrigin = 1;
    public static readonly int GuidePoint = 2;

    public static readonly int Entity = 3;
    public static readonly int Path = 4;
    public static readonly int Perimeter = 5;
    public static readonly int DisplayLine = 2;

    /// <summary>
    /// Start, end and plain geometry points sit at three separate levels, 10, 9 and 8, so each of
    /// them can be layered apart from the others.
    /// </summary>
    public static readonly int StartGeometryPoint = 10;
    public static readonly int GeometryPoint = 8;
    public static readonly int EndGeometryPoint = 9;
    public static readonly int NotchPoint = 11;
    public static readonly int SnapPoint = 11;
    public static readonly int IntersectionPoint = 12;
    public static readonly int PointSelection = 11;

    public static readonly int Notch = 6;
    public static readonly int Anchor = 6;
    public static readonly int MeasureLine = 8;
    public static readonly int BrokenPerimeter = 6;

    public static readonly int Mark = 50;
    public static readonly int Text = 100;
  }
}
