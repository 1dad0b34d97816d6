/*
 * String constants naming where device calibration values are stored, covering pixels per inch,
 * circle rows and columns, calibration mat width and height, device index, vertical stacking and
 * camera rotation, plus names for the four calibration table corners.
 */
namespace Quaneren.Core.CallabexDiscovery
{
  /// <summary>Keys under which device calibration values are stored.</summary>
  public static class CallabexDeviceCalibrationStorageKeys
  {
    /// <summary>
    /// Each key string must stay exactly as values were saved under it, or those stored values will
    /// not be found.
    /// </summary>
    public const string PixelsPerInchStorageKey = "ppi";
    public const string CirclesPerRowStorageKey = "circle-rows";
    public const string CirclesPerColumnStorageKey = "cirlce-columns";
    public const string CalibrationMatWidthStorageKey = "mat-width";
    public const string CalibrationMatHeightStorageKey = "mat-height";
    public const string DeviceIndexStorageKey = "index";
    public const string DeviceStackingStorageKey = "is-stacked-vertically";
    public const string CameraRotatedStorageKey = "is-camera-rotated";
    public const string CalibrationTableTopLeftName = "CalibrationTableTopLeft";
    public const string CalibrationTableTopRightName = "CalibrationTableTopRight";
    public const string CalibrationTableBottomLeftName = "CalibrationTableBottomLeft";
    public const string CalibrationTableBottomRightName = "CalibrationTableBottomRight";
  }
}
