using Quaneren.Core;

namespace Quaneren.Vision.Settings
{
  /// <summary>
  /// Calibration mat and table settings, plus the file paths used during calibration.
  /// </summary>
  public interface ICalibrationSettings
  {
    #region Table Properties

    /// <summary>
    /// Gets or sets a value indicating whether [is mat white].
    /// </summary>
    /// <value>
    /// <c>true</c> if [is mat white]; otherwise, <c>false</c>.
    /// </value>
    bool IsMatWhite { get; set; }

    /// <summary>
    /// Gets or sets the calibration circles per row.
    /// </summary>
    /// <value>
    /// The calibration circles per row.
    /// </value>
    int CalibrationCirclesPerRow { get; set; }

    /// <summary>
    /// Gets the default calibration circles per row.
    /// </summary>
    /// <value>
    /// The default calibration circles per row.
    /// </value>
    int DefaultCalibrationCirclesPerRow { get; }

    /// <summary>
    /// Gets or sets the calibration circles per column.
    /// </summary>
    /// <value>
    /// The calibration circles per column.
    /// </value>
    int CalibrationCirclesPerColumn { get; set; }

    /// <summary>
    /// Gets the default calibration circles per column.
    /// </summary>
    /// <value>
    /// The default calibration circles per column.
    /// </value>
    int DefaultCalibrationCirclesPerColumn { get; }

    /// <summary>
    /// Gets or sets the calibration mat width.
    /// </summary>
    /// <value>
    /// The calibration mat width.
    /// </value>
    double CalibrationMatWidth { get; set; }

    /// <summary>
    /// Gets the default calibration mat width.
    /// </summary>
    /// <value>
    /// The default calibration mat width.
    /// </value>
    double DefaultCalibrationMatWidth { get; }

    /// <summary>
    /// Gets or sets the calibration mat height.
    /// </summary>
    /// <value>
    /// The calibration mat height.
    /// </value>
    double CalibrationMatHeight { get; set; }

    /// <summary>
    /// Gets the default calibration mat height.
    /// </summary>
    /// <value>
    /// The default calibration mat height.
    /// </value>
    double DefaultCalibrationMatHeight { get; }

    /// <summary>
    /// Gets or sets the table length units.
    /// </summary>
    /// <value>
    /// The table length units.
    /// </value>
    LengthUnits TableLengthUnits { get; set; }

    /// <summary>
    /// Gets the table length units label.
    /// </summary>
    /// <value>
    /// The table length units label.
    /// </value>
    string TableLengthUnitsLabel { get; }

    /// <summary>
    /// Gets the table length units tool tip.
    /// </summary>
    /// <value>
    /// The table length units tool tip.
    /// </value>
    string TableLengthUnitsToolTip { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the table has location markers.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance has location markers; otherwise, <c>false</c>.
    /// </value>
    bool HasLocationMarkers { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="ICalibrationSettings"/> is mat rotated.
    /// </summary>
    /// <value>
    ///   <c>true</c> if mat rotated; otherwise, <c>false</c>.
    /// </value>
    bool IsMatRotated { get; set; }

    #endregion Table Properties

    /// <summary>
    /// Gets the calibration file folder.
    /// </summary>
    /// <value>
    /// The calibration file folder.
    /// </value>
    string CalibrationFileFolder { get; }

    /// <summary>
    /// Gets the calibration image path.
    /// </summary>
    /// <value>
    /// The calibration image path.
    /// </value>
    string CalibrationImagePath { get; }

    /// <summary>
    /// Gets the marker confirmation image path.
    /// </summary>
    /// <value>
    /// The marker confirmation image path.
    /// </value>
    string MarkerConfirmationImagePath { get; }

    /// <summary>
    /// Gets the missing circles image path.
    /// </summary>
    /// <value>
    /// The missing circles image path.
    /// </value>
    string MissingCirclesImagePath { get; }

    /// <summary>
    /// Gets the missing markers image path.
    /// </summary>
    /// <value>
    /// The missing markers image path.
    /// </value>
    string MissingMarkersImagePath { get; }
  }
}
