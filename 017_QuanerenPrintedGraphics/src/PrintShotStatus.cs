/*
 * Result codes for a print shot, with fixed numeric values.
 */
namespace Quaneren.PrintedGraphics
{
  public enum PrintShotStatus
  {
    Success = 0,
    CouldNotReadBackgroundImage = 1,
  }
}
