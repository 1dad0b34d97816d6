/*
 * Two mat colors, White and Black, a calibration screen can select.
 */
namespace Quaneren.Vision.Calibration.Screens
{
  public enum SelectedMatColor
  {
    White,
    Black
  }
}
