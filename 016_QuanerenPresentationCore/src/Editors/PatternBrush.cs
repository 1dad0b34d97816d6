namespace Quaneren.Presentation.Core.Editors
{
  /// <summary>
  /// Keys of the common (not per-tool) brushes of a pattern editor; see <see cref="PatternBrushes"/>.
  /// </summary>
  public enum PatternBrush
  {
    Transparent,
    Background,
    Disabled,
    SpatialGridLine,
    GeometryPoint,
    NotchPoint,
    SnapPoint,
    GuidePoint,
    DisplayLine,
    MeasureLine,
    MeasureText,
    RemoveIcon,
    Fiducial,
    MasterFiducial
  }
}
