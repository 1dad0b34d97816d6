using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Vision.Settings
{
    /// <summary>
    /// Settings for the <see cref="VisionSystem"/>
    /// </summary>
    public sealed class VisionSystemSettings : SettingsBase, ICalibrationSettings
    {
        #region Private Data Members

        /// <summary>
        /// Each field starts at its matching static default, so a new instance that is never loaded
        /// from storage already holds the same values a missing stored key would give.
        /// </summary>
        private LengthUnits _tableLengthUnits = TableLengthUnitsDefault;
        private bool _isMatWhite = IsMatWhiteDefault;
        /// <summary>
        /// The circle counts and mat size default to -1 rather than zero, so a -1 here means the
        /// mat has not been set up yet, not a mat with no circles.
        /// </summary>
        private int _calibrationCirclesPerRow = CalibrationCirclesPerRowDefault;
        private int _calibrationCirclesPerColumn = CalibrationCirclesPerColumnDefault;
        /// <summary>
        /// Width and height use the same -1 default, so anything that reads them must handle a
        /// negative value before it uses them as a real size.
        /// </summary>
        private double _calibrationMatWidth = CalibrationMatWidthDefault;
        private double _calibrationMatHeight = CalibrationMatHeightDefault;
        private bool _hasLocationMarkers = HasLocationMarkersDefault;
        private bool _isMatRotated = IsMatRotatedDefault;

        #endregion Private Data Members

        #region Public Members

        /// <summary>
        /// Calibration file location
        /// </summary>
        public string CalibrationFileFolder
        {
            // This path comes from the shared constants, so it is read-only and is never saved
            // with the other settings.
            get { return VisionSystemConstants.CalibrationFolder; }
        }

        /// <summary>
        /// Calibration image file location
        /// </summary>
        public string CalibrationImagePath
        {
            get { return VisionSystemConstants.CalibrationImagePath; }
        }

        /// <summary>
        /// Marker confirmation image file location
        /// </summary>
        public string MarkerConfirmationImagePath
        {
            get { return VisionSystemConstants.MarkerConfirmationImagePath; }
        }

        /// <summary>
        /// Missing calibration image file location
        /// </summary>
        public string MissingCirclesImagePath
        {
            get { return VisionSystemConstants.MissingCirclesImagePath; }
        }

        /// <summary>
        /// Missing location markers image file location
        /// </summary>
        public string MissingMarkersImagePath
        {
            get { return VisionSystemConstants.MissingMarkersImagePath; }
        }

        /// <summary>
        /// The units setting
        /// </summary>
        public string LengthUnitsLabel
        {
            // This cast assumes the settings source also implements IUnitSettings. If it does not,
            // the cast throws when the label is read.
            get { return UnitsLabels.UnitsLabelFromUnits(((IUnitSettings)SettingsSource).LengthUnits); }
        }

        /// <summary>
        /// The units ToolTip
        /// </summary>
        public string LengthUnitsToolTip
        {
            // This reads the general length units from the settings source and ignores
            // TableLengthUnits. The table units have their own label and tooltip below.
            get { return UnitsLabels.LengthUnitsTooltipFromUnits(((IUnitSettings)SettingsSource).LengthUnits); }
        }

        /// <summary>
        /// The table length units
        /// </summary>
        public LengthUnits TableLengthUnits
        {
            get { return _tableLengthUnits; }
            // Set raises a change notification only when the value actually changes.
            // TableLengthUnitsLabel and TableLengthUnitsToolTip depend on this value but get no
            // notification of their own from this setter.
            set { Set(() => TableLengthUnits, ref _tableLengthUnits, value); }
        }

        /// <summary>
        /// The label for the table length units
        /// </summary>
        public string TableLengthUnitsLabel
        {
            // This is rebuilt on every read from TableLengthUnits, so it always matches the
            // current units.
            get { return UnitsLabels.UnitsLabelFromUnits(TableLengthUnits); }
        }

        /// <summary>
        /// Toolip for the label for the table length units
        /// </summary>
        public string TableLengthUnitsToolTip
        {
            get { return UnitsLabels.LengthUnitsTooltipFromUnits(TableLengthUnits); }
        }

        /// <summary>
        /// Whether the calibration mat is white
        /// </summary>
        public bool IsMatWhite
        {
            get { return _isMatWhite; }
            set { Set(() => IsMatWhite, ref _isMatWhite, value); }
        }

        /// <summary>
        /// Default calibration circles per row
        /// </summary>
        public int DefaultCalibrationCirclesPerRow
        {
            // This exposes the -1 default, so callers can tell an unset row count from a value the
            // user entered.
            get { return CalibrationCirclesPerRowDefault; }
        }

        /// <summary>
        /// The calibration circles per row on the mat
        /// </summary>
        public int CalibrationCirclesPerRow
        {
            get { return _calibrationCirclesPerRow; }
            // Nothing here checks the value, so a zero or negative count, including the -1
            // default, is stored as given.
            set { Set(() => CalibrationCirclesPerRow, ref _calibrationCirclesPerRow, value); }
        }

        /// <summary>
        /// Default calibration circles per column
        /// </summary>
        public int DefaultCalibrationCirclesPerColumn
        {
            get { return CalibrationCirclesPerColumnDefault; }
        }

        /// <summary>
        /// The calibration circles per column on the mat
        /// </summary>
        public int CalibrationCirclesPerColumn
        {
            get { return _calibrationCirclesPerColumn; }
            set { Set(() => CalibrationCirclesPerColumn, ref _calibrationCirclesPerColumn, value); }
        }

        /// <summary>
        /// The default width of the calibration mat
        /// </summary>
        public double DefaultCalibrationMatWidth
        {
            get { return CalibrationMatWidthDefault; }
        }

        /// <summary>
        /// The width of the calibration mat
        /// </summary>
        public double CalibrationMatWidth
        {
            get { return _calibrationMatWidth; }
            // Nothing here checks the width, and no unit is attached to it here.
            set { Set(() => CalibrationMatWidth, ref _calibrationMatWidth, value); }
        }

        /// <summary>
        /// The default height of the calibration mat
        /// </summary>
        public double DefaultCalibrationMatHeight
        {
            get { return CalibrationMatHeightDefault; }
        }

        /// <summary>
        /// The height of the calibration mat
        /// </summary>
        public double CalibrationMatHeight
        {
            get { return _calibrationMatHeight; }
            set { Set(() => CalibrationMatHeight, ref _calibrationMatHeight, value); }
        }

        /// <summary>
        /// Indicates if the calibration mate will be using location markers
        /// </summary>
        public bool HasLocationMarkers
        {
            get { return _hasLocationMarkers; }
            set { Set(() => HasLocationMarkers, ref _hasLocationMarkers, value); }
        }

        /// <summary>
        /// Flag for whether the calibration mat is rotated 90 degrees from default
        /// (ie. The header is on the left side)
        /// </summary>
        public bool IsMatRotated
        {
            get { return _isMatRotated; }
            // When true, the mat is treated as turned 90 degrees, so its header is on the left
            // side.
            set { Set(() => IsMatRotated, ref _isMatRotated, value); }
        }

        #endregion Public Members

        #region Default and Atomic Element Implementation

        /// <summary>
        /// The default length Table units
        /// </summary>
        public static readonly LengthUnits TableLengthUnitsDefault = default(LengthUnits);

        /// <summary>
        /// The atomic element that converts client data to and from Atomic data
        /// </summary>
        public static readonly AtomicElement<LengthUnits> TableLengthUnitsElement = new AtomicElement<LengthUnits>(
            "_tableLengthUnits",
            TableLengthUnitsDefault,
            new AtomicVersion<LengthUnits>(
                1,
                VisionSystemSettingsXml.Constants.V0001.TableLengthUnits,
                AtomicReader.ReadAsEnum<LengthUnits>,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Default for Mat white
        /// </summary>
        public static readonly bool IsMatWhiteDefault = true;

        /// <summary>
        /// The atomic element that converts client data to and from Atomic data
        /// </summary>
        public static readonly AtomicElement<bool> IsMatWhiteElement = new AtomicElement<bool>(
            "_isMatWhite",
            () => IsMatWhiteDefault,
            new AtomicVersion<bool>(
                1,
                VisionSystemSettingsXml.Constants.V0001.IsMatWhite,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Default for calibration circles per row
        /// </summary>
        public static readonly int CalibrationCirclesPerRowDefault = -1;

        /// <summary>
        /// The atomic element that converts client data to and from Atomic data
        /// </summary>
        public static readonly AtomicElement<int> CalibrationCirclesPerRowElement = new AtomicElement<int>(
            "_calibrationCirclesPerRow",
            () => CalibrationCirclesPerRowDefault,
            new AtomicVersion<int>(
                1,
                VisionSystemSettingsXml.Constants.V0001.CalibrationCirclesPerRow,
                AtomicReader.ReadAsInteger,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Default for calibration circles per column
        /// </summary>
        public static readonly int CalibrationCirclesPerColumnDefault = -1;

        /// <summary>
        /// The atomic element that converts client data to and from Atomic data
        /// </summary>
        public static readonly AtomicElement<int> CalibrationCirclesPerColumnElement = new AtomicElement<int>(
            "_calibrationCirclesPerColumn",
            () => CalibrationCirclesPerColumnDefault,
            new AtomicVersion<int>(
                1,
                VisionSystemSettingsXml.Constants.V0001.CalibrationCirclesPerColumn,
                AtomicReader.ReadAsInteger,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Default for the width of the calibration mat
        /// </summary>
        public static readonly double CalibrationMatWidthDefault = -1;

        /// <summary>
        /// The atomic element that converts client data to and from Atomic data
        /// </summary>
        public static readonly AtomicElement<double> CalibrationMatWidthElement = new AtomicElement<double>(
            "_calibrationMatWidth",
            () => CalibrationMatWidthDefault,
            new AtomicVersion<double>(
                1,
                VisionSystemSettingsXml.Constants.V0001.CalibrationMatWidth,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Default for the height of the calibration mat
        /// </summary>
        public static readonly double CalibrationMatHeightDefault = -1;

        /// <summary>
        /// The atomic element that converts client data to and from Atomic data
        /// </summary>
        public static readonly AtomicElement<double> CalibrationMatHeightElement = new AtomicElement<double>(
            "_calibrationMatHeight",
            () => CalibrationMatHeightDefault,
            new AtomicVersion<double>(
                1,
                VisionSystemSettingsXml.Constants.V0001.CalibrationMatHeight,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Default for whether the calibration mate will be using location markers
        /// </summary>
        public static readonly bool HasLocationMarkersDefault = false;

        /// <summary>
        /// The atomic element that converts client data to and from Atomic data
        /// </summary>
        public static readonly AtomicElement<bool> HasLocationMarkersElement = new AtomicElement<bool>(
            "_hasLocationMarkers",
            HasLocationMarkersDefault,
            new AtomicVersion<bool>(
                1,
                VisionSystemSettingsXml.Constants.V0001.HasLocationMarkers,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Default for whether the Mat is rotated
        /// </summary>
        public static readonly bool IsMatRotatedDefault = false;

        /// <summary>
        /// The atomic element that converts client data to and from Atomic data
        /// </summary>
        public static readonly AtomicElement<bool> IsMatRotatedElement = new AtomicElement<bool>(
            "_isMatRotated",
            IsMatRotatedDefault,
            new AtomicVersion<bool>(
                1,
                VisionSystemSettingsXml.Constants.V0001.IsMatRotated,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs));

        #endregion Default and Atomic Element Implementation
    }
}
