/*
 * Holds the plugin's user settings as change-notifying properties, each backed by a private field
 * and described by a static AtomicElement that ties that field's name (through nameof) to its
 * default and to a version-1 XML entry with a reader and a builder. New instances start at those
 * defaults through field initializers, since the constructor does nothing. Setters store through
 * Set or RaisePropertyChanged, and three of them (brush type, brush size and selected grade) also
 * raise their own event after every assignment. MainWindowSize replaces an undersized stored size
 * on read, and the units label and tooltip are read through SettingsSource rather than from a
 * field here.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight;
using static Plugin.HideShot.Settings.HideShotSettingsXml;
using Constants = Plugin.HideShot.Settings.HideShotSettingsXml.Constants;
using System;
using System.Windows;

using MediaColor = System.Windows.Media.Color;
using MediaColors = System.Windows.Media.Colors;
using MediaPoint = System.Windows.Point;


namespace Plugin.HideShot.Settings
{
    /// <summary>
    /// Every setting follows the same pattern: a Default value, an Element descriptor, a private
    /// field, and a property over that field. Adding a setting means adding all four, plus a V0001
    /// constant for its XML entry.
    /// </summary>
    public sealed class HideShotSettings : SettingsBase, IHideShotSettings
    {
        public static readonly Point2d HideLocationDefault = Point2d.InvalidPoint;
        /// <summary>
        /// The element name comes from nameof on the private field, so renaming the field also
        /// renames the element. The version entry pairs version number 1 with the V0001 XML
        /// constant, a reader for that format, and BuildAsIs for the stored value.
        /// </summary>
        public static readonly AtomicElement<Point2d> HideLocationElement = new AtomicElement<Point2d>(
            nameof(_hideLocation),
            HideLocationDefault,
            new AtomicVersion<Point2d>(1, Constants.V0001.HideLocation, AtomicReader.ReadAsPoint2d, AtomicBuilder.BuildAsIs));

        public static readonly Point2d BackgroundLocationDefault = Point2d.InvalidPoint;
        public static readonly AtomicElement<Point2d> BackgroundLocationElement = new AtomicElement<Point2d>(
            nameof(_backgroundLocation),
            BackgroundLocationDefault,
            new AtomicVersion<Point2d>(1, Constants.V0001.BackgroundLocation, AtomicReader.ReadAsPoint2d, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// From here on, some elements receive their default through a lambda and others, from
        /// HideLocation's pattern, as a plain value. Both forms point at the same static Default
        /// field.
        /// </summary>
        public static readonly BrushType PaintToolBrushTypeDefault = BrushType.Circle;
        public static readonly AtomicElement<BrushType> PaintToolBrushTypeElement = new AtomicElement<BrushType>(
            nameof(_paintToolBrushType),
            () => PaintToolBrushTypeDefault,
            new AtomicVersion<BrushType>(1, Constants.V0001.PaintToolBrushType, AtomicReader.ReadAsEnum<BrushType>, AtomicBuilder.BuildAsIs));

        public static readonly MediaColor SelectedPaintColorDefault = MediaColors.Black;
        public static readonly AtomicElement<MediaColor> SelectedPaintColorElement = new AtomicElement<MediaColor>(
            nameof(_selectedPaintColor),
            () => SelectedPaintColorDefault,
            new AtomicVersion<MediaColor>(1, Constants.V0001.SelectedPaintColor, AtomicReader.ReadAsMediaColor, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// The minimum brush size reuses the const declared further down, giving 10. This works
        /// even though that const appears later in the file, because a const is fixed at compile
        /// time and is not subject to static initialization order.
        /// </summary>
        public static readonly double MinimumPaintBrushSize = MinimumMainWindowSize;
        public static readonly double MaximumPaintBrushSize = 400;
        /// <summary>
        /// The default of 30 lies inside the 10 to 400 range that the PaintBrushSize setter passes
        /// to MinMax.
        /// </summary>
        public static readonly double PaintBrushSizeDefault = 30;
        public static readonly AtomicElement<double> PaintBrushSizeElement = new AtomicElement<double>(
            nameof(_paintBrushSize),
            () => PaintBrushSizeDefault,
            new AtomicVersion<double>(1, Constants.V0001.PaintBrushSize, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Both coordinates are positive infinity, a pair that cannot be a real on-screen window
        /// position.
        /// </summary>
        public static readonly MediaPoint MainWindowLocationDefault = new MediaPoint(double.PositiveInfinity, double.PositiveInfinity);
        public static readonly AtomicElement<MediaPoint> MainWindowLocationElement = new AtomicElement<MediaPoint>(
            nameof(_mainWindowLocation),
            () => MainWindowLocationDefault,
            new AtomicVersion<MediaPoint>(1, Constants.V0001.MainWindowLocation, AtomicReader.ReadAsPoint, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// The MainWindowSize getter restores this 1366 by 1060 size whenever the stored width or
        /// height is below 10.
        /// </summary>
        public static readonly Size MainWindowSizeDefault = new Size(1366, 1060);
        public static readonly AtomicElement<Size> MainWindowSizeElement = new AtomicElement<Size>(
            nameof(_mainWindowSize),
            () => MainWindowSizeDefault,
            new AtomicVersion<Size>(1, Constants.V0001.MainWindowSize, AtomicReader.ReadAsSize, AtomicBuilder.BuildAsIs));

        public static readonly bool MainWindowMaximizedDefault = false;
        public static readonly AtomicElement<bool> MainWindowMaximizedElement = new AtomicElement<bool>(
            nameof(_mainWindowMaximized),
            () => MainWindowMaximizedDefault,
            new AtomicVersion<bool>(1, Constants.V0001.MainWindowMaximized, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly Guid SelectedGradeDefault = Guid.Empty;
        public static readonly AtomicElement<Guid> SelectedGradeElement = new AtomicElement<Guid>(
            nameof(_selectedGrade),
            () => SelectedGradeDefault,
            new AtomicVersion<Guid>(1, Constants.V0001.SelectedGrade, AtomicReader.ReadAsGuid, AtomicBuilder.BuildAsIs));

        public static readonly bool RemoveNestAfterPlottingDefault = true;
        public static readonly AtomicElement<bool> RemoveNestAfterPlottingElement = new AtomicElement<bool>(
            nameof(_removeNestAfterPlotting),
            RemoveNestAfterPlottingDefault,
            new AtomicVersion<bool>(1, Constants.V0001.RemoveNestAfterPlotting, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly bool AskBeforeRemovingNestDefault = true;
        public static readonly AtomicElement<bool> AskBeforeRemovingNestElement = new AtomicElement<bool>(
            nameof(_askBeforeRemovingNest),
            AskBeforeRemovingNestDefault,
            new AtomicVersion<bool>(1, Constants.V0001.AskBeforeRemovingNest, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly bool GradeUngradedPatternsAsPerfectDefault = true;
        public static readonly AtomicElement<bool> GradeUngradedPatternsAsPerfectElement = new AtomicElement<bool>(
            nameof(_gradeUngradedPatternsAsPerfect),
            GradeUngradedPatternsAsPerfectDefault,
            new AtomicVersion<bool>(1, Constants.V0001.GradeUngradedPatternsAsPerfect, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly bool FillHideWithAGradeDefault = true;
        public static readonly AtomicElement<bool> FillHideWithAGradeElement = new AtomicElement<bool>(
            nameof(_fillHideWithAGrade),
            FillHideWithAGradeDefault,
            new AtomicVersion<bool>(1, Constants.V0001.FillHideWithAGrade, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly double DefaultInterCopySpacingDefault = 0.25;
        public static readonly AtomicElement<double> DefaultInterCopySpacingElement = new AtomicElement<double>(
            nameof(_defaultInterCopySpacing),
            DefaultInterCopySpacingDefault,
            new AtomicVersion<double>(1, Constants.V0001.DefaultInterCopySpacing, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

        public static readonly double DefaultEdgeSpacingDefault = 0.75;
        public static readonly AtomicElement<double> DefaultEdgeSpacingElement = new AtomicElement<double>(
            nameof(_defaultEdgeSpacing),
            DefaultEdgeSpacingDefault,
            new AtomicVersion<double>(1, Constants.V0001.DefaultEdgeSpacing, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

        public static readonly bool ShowWelcomeDialogDefault = true;
        public static readonly AtomicElement<bool> ShowWelcomeDialogElement = new AtomicElement<bool>(
            nameof(_showWelcomeDialog),
            ShowWelcomeDialogDefault,
            new AtomicVersion<bool>(1, Constants.V0001.ShowWelcomeDialog, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly double MaxPlotAccelerationPercentDefault = 100;
        public static readonly AtomicElement<double> MaxPlotAccelerationPercentElement = new AtomicElement<double>(
            nameof(_maxPlotAccelerationPercent),
            MaxPlotAccelerationPercentDefault,
            new AtomicVersion<double>(1, Constants.V0001.MaxPlotAccelerationPercent, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

        public static readonly bool AutomaticallyRefreshPerimeterDefault = true;
        public static readonly AtomicElement<bool> AutomaticallyRefreshPerimeterElement = new AtomicElement<bool>(
            nameof(_automaticallyRefreshPerimeter),
            AutomaticallyRefreshPerimeterDefault,
            new AtomicVersion<bool>(1, Constants.V0001.AutomaticallyRefreshPerimeter, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// This const is shared by two checks: the MainWindowSize getter uses it as the smallest
        /// accepted width and height, and MinimumPaintBrushSize copies it as the lower brush bound.
        /// </summary>
        private const double MinimumMainWindowSize = 10.0;

        #region Fields

        /// <summary>
        /// Each field starts at its static Default. Static initialization finishes before any
        /// instance exists, so these initializers always see the assigned defaults.
        /// </summary>
        private Point2d _hideLocation = HideLocationDefault;
        private Point2d _backgroundLocation = BackgroundLocationDefault;
        private BrushType _paintToolBrushType = PaintToolBrushTypeDefault;
        private MediaColor _selectedPaintColor = SelectedPaintColorDefault;
        private double _paintBrushSize = PaintBrushSizeDefault;
        private MediaPoint _mainWindowLocation = MainWindowLocationDefault;
        private Size _mainWindowSize = MainWindowSizeDefault;
        private bool _mainWindowMaximized = MainWindowMaximizedDefault;
        private Guid _selectedGrade = SelectedGradeDefault;
        private bool _removeNestAfterPlotting = RemoveNestAfterPlottingDefault;
        private bool _askBeforeRemovingNest = AskBeforeRemovingNestDefault;
        private bool _gradeUngradedPatternsAsPerfect = GradeUngradedPatternsAsPerfectDefault;
        private bool _fillHideWithAGrade = FillHideWithAGradeDefault;
        private double _defaultInterCopySpacing = DefaultInterCopySpacingDefault;
        private double _defaultEdgeSpacing = DefaultEdgeSpacingDefault;
        private bool _showWelcomeDialog = ShowWelcomeDialogDefault;
        private double _maxPlotAccelerationPercent = MaxPlotAccelerationPercentDefault;
        private bool _automaticallyRefreshPerimeter = AutomaticallyRefreshPerimeterDefault;
        #endregion

        public HideShotSettings()
        {
        }

        #region Properties

        /// <summary>
        /// SettingsSource is cast to IUnitSettings on every read. If it does not implement that
        /// interface, the cast throws InvalidCastException, and if it is null, reading LengthUnits
        /// throws.
        /// </summary>
        public string LengthUnitsLabel => UnitsLabels.UnitsLabelFromUnits(((IUnitSettings)SettingsSource).LengthUnits);

        /// <summary>
        /// The tooltip is built from the same LengthUnits value as the label above, so the two
        /// always describe the same unit.
        /// </summary>
        public string LengthUnitsToolTip => UnitsLabels.LengthUnitsTooltipFromUnits(((IUnitSettings)SettingsSource).LengthUnits);

        public Point2d HideLocation
        {
            get { return _hideLocation; }
            set { this.Set(() => HideLocation, ref _hideLocation, value); }
        }

        public Point2d BackgroundLocation
        {
            get { return _backgroundLocation; }
            set { this.Set(() => BackgroundLocation, ref _backgroundLocation, value); }
        }

        public BrushType PaintToolBrushType
        {
            get { return _paintToolBrushType; }
            set
            {
                // Set's result is ignored, so the event on the next line fires after every
                // assignment, including one that leaves the value unchanged.
                this.Set(() => PaintToolBrushType, ref _paintToolBrushType, value);
                OnPaintToolBrushTypeChanged();
            }
        }

        public event EventHandler PaintToolBrushTypeChanged;

        private void OnPaintToolBrushTypeChanged()
        {
            // The null-conditional invoke makes raising the event with no subscribers a no-op. The
            // same holds for the other two events in this class.
            PaintToolBrushTypeChanged?.Invoke(this, new EventArgs());
        }

        public MediaColor SelectedPaintColor
        {
            get { return _selectedPaintColor; }
            set
            {
                // Unlike the Set calls used elsewhere, this assignment has no equality check, so
                // PropertyChanged is raised even when the same color is assigned again.
                _selectedPaintColor = value;
                RaisePropertyChanged(() => SelectedPaintColor);
            }
        }

        public double PaintBrushSize
        {
            get { return _paintBrushSize; }
            set
            {
                // The incoming value is passed through MinMax with bounds 10 and 400 before it is
                // stored. Any change notification therefore reports the bounded value, not the raw
                // input.
                this.Set(() => PaintBrushSize, ref _paintBrushSize, value.MinMax(MinimumPaintBrushSize, MaximumPaintBrushSize));
                // This event is raised after every assignment, whether or not the stored size
                // changed.
                OnPaintBrushSizeChanged();
            }
        }

        public event EventHandler PaintBrushSizeChanged;

        private void OnPaintBrushSizeChanged()
        {
            PaintBrushSizeChanged?.Invoke(this, new EventArgs());
        }

        public MediaPoint MainWindowLocation
        {
            get { return _mainWindowLocation; }
            set { this.Set(() => MainWindowLocation, ref _mainWindowLocation, value); }
        }

        public Size MainWindowSize
        {
            get
            {
                // The check also runs on values that arrive through the setter, because the setter
                // stores the size without validating it. For example, a stored size of 0 by 800
                // fails the width test, so the getter returns 1366 by 1060.
                if (_mainWindowSize.Width < MinimumMainWindowSize || _mainWindowSize.Height < MinimumMainWindowSize)
                {
                    // The field itself is overwritten here, inside a getter, and no change
                    // notification is raised for this replacement.
                    _mainWindowSize = MainWindowSizeDefault;
                }
                return _mainWindowSize;
            }
            set { this.Set(() => MainWindowSize, ref _mainWindowSize, value); }
        }

        public bool MainWindowMaximized
        {
            get { return _mainWindowMaximized; }
            set { this.Set(() => MainWindowMaximized, ref _mainWindowMaximized, value); }
        }

        public string UiCulture => string.Empty;

        public Guid SelectedGrade
        {
            get { return _selectedGrade; }
            set
            {
                // As with the brush type, the SelectedGradeChanged event below fires on every
                // assignment, not only when Set detects a different value.
                this.Set(() => SelectedGrade, ref _selectedGrade, value);
                OnSelectedGradeChanged();
            }
        }

        public event EventHandler SelectedGradeChanged;

        private void OnSelectedGradeChanged()
        {
            // Subscribers receive only the sender and empty EventArgs, so they must read
            // SelectedGrade again to learn the new value.
            SelectedGradeChanged?.Invoke(this, new EventArgs());
        }

        public bool RemoveNestAfterPlotting
        {
            get { return _removeNestAfterPlotting; }
            set { this.Set(() => RemoveNestAfterPlotting, ref _removeNestAfterPlotting, value); }
        }

        public bool AskBeforeRemovingNest
        {
            get { return _askBeforeRemovingNest; }
            set { this.Set(() => AskBeforeRemovingNest, ref _askBeforeRemovingNest, value); }
        }

        public bool GradeUngradedPatternsAsPerfect
        {
            get { return _gradeUngradedPatternsAsPerfect; }
            set { this.Set(() => GradeUngradedPatternsAsPerfect, ref _gradeUngradedPatternsAsPerfect, value); }
        }

        public bool FillHideWithAGrade
        {
            get { return _fillHideWithAGrade; }
            set { this.Set(() => FillHideWithAGrade, ref _fillHideWithAGrade, value); }
        }

        public double DefaultInterCopySpacing
        {
            get { return _defaultInterCopySpacing; }
            set { this.Set(() => DefaultInterCopySpacing, ref _defaultInterCopySpacing, value); }
        }

        public double DefaultEdgeSpacing
        {
            get { return _defaultEdgeSpacing; }
            set { this.Set(() => DefaultEdgeSpacing, ref _defaultEdgeSpacing, value); }
        }

        public bool ShowWelcomeDialog
        {
            get { return _showWelcomeDialog; }
            set { this.Set(() => ShowWelcomeDialog, ref _showWelcomeDialog, value); }
        }

        /// <summary>
        /// Unlike the brush size, MaxPlotAccelerationPercent is not bounded in its setter. Its 20
        /// and 100 bounds are only exposed as these two read-only properties, while the setter
        /// below stores whatever value it is given.
        /// </summary>
        public double MaximumPlotAccelerationPercent => 100;
        public double MinimumPlotAccelerationPercent => 20;
        public double MaxPlotAccelerationPercent
        {
            get { return _maxPlotAccelerationPercent; }
            // The property name MaxPlotAccelerationPercent matches the field, the element and the
            // Default, so all four must be renamed together.
            set { this.Set(() => MaxPlotAccelerationPercent, ref _maxPlotAccelerationPercent, value); }
        }

        public bool AutomaticallyRefreshPerimeter
        {
            get { return _automaticallyRefreshPerimeter; }
            // This is the last setting. Like the other plain settings, it uses Set alone with no
            // extra event.
            set { this.Set(() => AutomaticallyRefreshPerimeter, ref _automaticallyRefreshPerimeter, value); }
        }

        #endregion
    }
}
