/*
 * Holds the application's user settings as one change-notifying object, with a lazily loaded
 * shared instance read from an XML file under the application data folder. Load parses that file,
 * checks its root and version attribute, and hands the root to SettingsXmlReader, which fills a
 * new instance. Save writes the shared instance back out through SettingsXmlBuilder. Each
 * persisted setting has a backing field, a static default and a static AtomicElement that ties the
 * field name to an XML element name, a reader and a builder for version 1. Reload and Reset copy
 * values into the existing instance so that bindings to it stay live.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Common.UI;
using Quaneren.Common.UI.Updates;
using Quaneren.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Themes;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.IO;
using Quaneren.CadShotVision.Tools.Painting;
using Quaneren.Vision;
using Quaneren.Vision.Settings;
using Quaneren.Vision.Projection;

namespace Quaneren.CadShotVision.Settings
{
  /// <summary>
  /// Settings object used across the application; most stored properties go through Set so bindings
  /// see changes, and every persisted field is matched by a static default and an AtomicElement
  /// further down.
  /// </summary>
  [AtomicInstance]
  internal sealed class Settings : UiSettingsBase, IPresentationSettingsSource, IPresentationUnitSettings, IUnitSettings, IThemeSettings, IUpdateQuerySettings
  {
    #region Constants

    /// <summary>
    /// Fallback UI culture, supplied by UiCultureElement when the file has no culture value.
    /// </summary>
    private const string DefaultCulture = "en-US";

    #endregion

    #region Static Fields

    /// <summary>
    /// Backing store for Default; stays null until Default is first read, and after that Reload and
    /// Reset change this object's values instead of replacing it.
    /// </summary>
    private static Settings _default;

    #endregion

    #region Fields

    /// <summary>
    /// Every field starts from its static ...Default value; those statics are initialized before
    /// any instance exists, so the later textual position of the defaults does not matter here.
    /// </summary>
    private bool _hideUnlockDialog = HideUnlockDialogDefault;
    private string _outputDirectory = OutputDirectoryDefault;
    private OutputFileType _outputFileType = OutputFileTypeDefault;
    private int _engineSensitivity = EngineSensitivityDefault;
    private bool _engineSensitivityUpdate = EngineSensitivityUpdateDefault;
    private bool _calculateNotches = CalculateNotchesDefault;
    private bool _calculateNotchesUpdate = CalculateNotchesUpdateDefault;
    private double _notchWidth = NotchWidthDefault;
    private bool _notchWidthUpdate = NotchWidthUpdateDefault;
    private double _notchDepth = NotchDepthDefault;
    private bool _notchDepthUpdate = NotchDepthUpdateDefault;
    private double _shortestFeatureLength = ShortestFeatureLengthDefault;
    private bool _shortestFeatureLengthUpdate = ShortestFeatureLengthUpdateDefault;
    private double _shortestSegmentLength = ShortestSegmentLengthDefault;
    private bool _shortestSegmentLengthUpdate = ShortestSegmentLengthUpdateDefault;
    private UpdateQueryFrequency _updateQueryFrequency = UpdateQueryFrequencyDefault;
    private Color _patternMarkColor = PatternMarkColorDefault;
    private Color _holeMarkColor = HoleMarkColorDefault;
    private Color _tableMarkColor = TableMarkColorDefault;
    private Color _notchColor = NotchColorDefault;
    private string _defaultFileName = DefaultFileNameDefault;
    private bool _appendDate = AppendDateDefault;
    private double _thinningTolerance = ThinningToleranceDefault;
    private bool _launchPatternSmithOnCreation = LaunchPatternSmithOnCreationDefault;
    private bool _automaticallyPlaceTable = AutomaticallyPlaceTableDefault;
    private Point _tableLocation = TableLocationDefault;
    /// <summary>
    /// Each Settings instance holds its own VisionSystemSettings.
    /// </summary>
    private readonly VisionSystemSettings _visionSystemSettings = new VisionSystemSettings();
    private BrushType _paintToolBrushType = PaintToolBrushTypeDefault;
    private Color _selectedPaintColor = SelectedPaintColorDefault;
    private double _paintBrushSize = PaintBrushSizeDefault;
    private bool _renderPerimeterPointsWhite = RenderPerimeterPointsWhiteDefault;
    private int _maximumScannerDpi = MaximumScannerDpiDefault;
    private bool _enableMaximumScannerDpi = EnableMaximumScannerDpiDefault;
    /// <summary>
    /// Starts at -1 and has no AtomicElement, so it is never read from or written to the settings
    /// file; GetCurrentPixelsPerInch returns it as-is when the image source is the scanner, so it
    /// stays -1 until some code assigns it.
    /// </summary>
    public double ScannerPixelsPerInch { get; set; } = -1;
    private Point _patternLocation = PatternLocationDefault;
    private bool _automaticallyPlacePattern = AutomaticallyPlacePatternDefault;
    /// <summary>
    /// Each Settings instance holds its own ProjectorSettings.
    /// </summary>
    private readonly ProjectorSettings _projectorSettings = new ProjectorSettings();

    #endregion

    #region Constructors

    /// <summary>
    /// Each new instance points the SettingsSource of its vision settings object to itself.
    /// </summary>
    public Settings()
    {
      // Done first so the vision settings object refers back to this instance before any handler
      // or copy runs.
      VisionSystemSettings.SettingsSource = this;
      // The help links apply the tooltip delay when it changes, also when every setting is reloaded.
      PropertyChanged += (sender, e) =>
      {
        // An empty name means "all properties changed"; CopyFrom raises string.Empty and
        // OnLengthUnitsChanged raises "", so both a reload and a units change also fire the
        // tooltip event.
        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(ToolTipInitialShowDelay))
        {
          ToolTipInitialShowDelayChanged?.Invoke(this, EventArgs.Empty);
        }
      };
    }

    /// <summary>
    /// Raised when <see cref="UiSettingsBase.ToolTipInitialShowDelay"/> changes.
    /// </summary>
    public event EventHandler ToolTipInitialShowDelayChanged;

    /// <summary>
    /// The update checks read the saved query frequency through this.
    /// </summary>
    UpdateQueryFrequency IUpdateQuerySettings.UpdateQueryFrequencySetting => UpdateQueryFrequency;

    #endregion

    #region Static Properties

    /// <summary>
    /// Path of the XML file used by Default, Reload and the parameterless Save.
    /// </summary>
    public static string DefaultFileLocation => Path.Combine(ApplicationContainer.ApplicationDataPath, "user.settings");
    /// <summary>
    /// Log file that Load writes its collected read errors to.
    /// </summary>
    public static string DefaultLogFileLocation => Path.Combine(ApplicationContainer.ApplicationDataPath, "user.settings.log");

    /// <summary>
    /// The first read loads from DefaultFileLocation; later reads return the same object, which is
    /// why Reload and Reset mutate it in place rather than assigning a new one.
    /// </summary>
    public static Settings Default => _default ?? (_default = Load(DefaultFileLocation));

    #endregion

    #region Static Methods

    /// <summary>
    /// Returns a fresh default instance when the file does not exist, cannot be parsed, has no root
    /// element, or has no version attribute.
    /// </summary>
    public static Settings Load(string fileName)
    {
      // A missing file is not an error: the caller gets plain defaults and nothing is logged.
      if (!File.Exists(fileName)) { return new Settings(); }

      // Collects problems met while reading; the version read and BuildObject add to it as well.
      var errorRecord = new AtomicErrorRecord();
      XDocument document;
      try
      {
        // XDocument.Load throws XmlException on malformed XML, which the catch below turns into a
        // default instance.
        document = XDocument.Load(fileName);
      }
      catch (System.Xml.XmlException e)
      {
        errorRecord.Add("{0}", e.Message);
        return new Settings();
      }
      if (document.Root == null)
      {
        errorRecord.Add("Missing root element.");
        return new Settings();
      }

      var versionAttribute = document.Root.Attribute(SettingsXmlConstants.Version);
      if (versionAttribute == null)
      {
        errorRecord.Add("Missing version attribute on application settings.");
        return new Settings();
      }

      // Parses the version attribute; the delegate hands the reader CurrentVersion, the same
      // number Save writes, to use as its fallback.
      var version = AtomicReader.ReadAsInteger(versionAttribute.Value, () => CurrentVersion, errorRecord);

      // Builds a new Settings from the root element using the element descriptors for the file's
      // version, recording any per-value problems in errorRecord.
      var @default = SettingsXmlReader.BuildObject(document.Root, version, errorRecord);
      // The global unit converters follow the loaded settings; only this full path updates them,
      // since the early returns above leave them as they were.
      LengthUnitsConverter.CurrentConverter = @default.LengthConverter;
      AngleUnitsConverter.CurrentConverter = @default.AngleConverter;
      AreaUnitsConverter.CurrentConverter = @default.AreaConverter;

      // Writes the collected errors to the log file, tagged with the product version.
      errorRecord.WriteToFile(DefaultLogFileLocation, new Common.UI.About.AboutProduct(true).Version);

      return @default;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Copies every value from another instance into this one by reflection, so code holding a
    /// reference to this object sees the new values without re-binding.
    /// </summary>
    private void CopyFrom(Settings settings)
    {
      AtomicReflectionUtilities.CopyFrom(settings, this);
      // An empty property name tells listeners to refresh every binding, since any number of
      // values may have changed.
      RaisePropertyChanged(string.Empty);
    }

    /// <summary>
    /// Reads the file anew and copies it in; when the file is missing or cannot be parsed Load
    /// returns defaults, so this then behaves like Reset.
    /// </summary>
    public void Reload() => CopyFrom(Load(DefaultFileLocation));

    /// <summary>
    /// Copies the values of a freshly constructed instance, which are the static ...Default values,
    /// into this object.
    /// </summary>
    public void Reset() => CopyFrom(new Settings());

    /// <summary>
    /// Serializes Default, not a given instance, into the named file as the root element tagged
    /// with CurrentVersion.
    /// </summary>
    public static void Save(string fileName)
    {
      try
      {
        // The builder walks the element descriptors and writes each field's current value.
        var element = SettingsXmlBuilder.BuildElement(SettingsXmlConstants.Root, Default, CurrentVersion);
        var document = new XDocument(element);
        document.Save(fileName);
      }
      catch (Exception e)
      {
        // Any failure, including an I/O error on save, is shown to the user and swallowed, so
        // callers are not told that saving failed.
        UniformMessageBox.ShowError(e.Message);
      }
    }

    /// <summary>
    /// Writes to the same file that Default and Reload read from.
    /// </summary>
    public void Save() => Save(DefaultFileLocation);

    protected override void OnLengthUnitsChanged(LengthUnits oldUnits, LengthUnits newUnits)
    {
      base.OnLengthUnitsChanged(oldUnits, newUnits);

      // Labels and values shown in length units all depend on the current units, so every binding
      // is refreshed rather than a single property.
      RaisePropertyChanged("");
    }

    #endregion

    #region IPresentationSettingsSource Members

    /// <summary>
    /// These IPresentationSettingsSource members return null, so callers reaching this object
    /// through that interface get no tool collection, project, editor, plotting or printed-graphics
    /// settings from it.
    /// </summary>
    public ToolCollection ToolCollection => null;
    public IProjectSettingsSource ProjectSettings => null;
    public IEditorSettings EditorSettings => null;
    public IEditorSettings PatternEditorSettings => null;
    public IPlottingSettings PlottingSettings => null;
    public IPrintedGraphicsSettings PrintedGraphicsSettings => null;

    /// <summary>
    /// The editor's own zoom defaults; these settings are not stored, so they never change.
    /// </summary>
    public float ZoomFactor => 1.5f;
    /// <summary>
    /// Fixed, like ZoomFactor.
    /// </summary>
    public bool InvertZoomDirection => false;
    public event EventHandler SettingsChanged;

    #endregion

    public bool HideUnlockDialog
    {
      get => _hideUnlockDialog;
      set => Set(() => HideUnlockDialog, ref _hideUnlockDialog, value);
    }

    public string OutputDirectory
    {
      // An empty or null stored value is replaced by the common documents path and written back
      // into the field without a change notification; since the default is string.Empty, a fresh
      // instance reports that path on first read.
      get => !string.IsNullOrEmpty(_outputDirectory) ? _outputDirectory : (_outputDirectory = ApplicationContainer.CadShotCommonDocumentsPath);
      set => Set(() => OutputDirectory, ref _outputDirectory, value);
    }

    public OutputFileType OutputFileType
    {
      get => _outputFileType;
      set => Set(() => OutputFileType, ref _outputFileType, value);
    }

    /// <summary>
    /// Bounds applied by the EngineSensitivity setter.
    /// </summary>
    public int MinimumEngineSensitivity => 1;
    public int MaximumEngineSensitivity => 10;

    public int EngineSensitivity
    {
      get => _engineSensitivity;
      set
      {
        // Clamps into [1, 10] before storing: 0 becomes 1, 15 becomes 10, and 7 is kept.
        int newValue = Math.Max(Math.Min(value, MaximumEngineSensitivity), MinimumEngineSensitivity);
        Set(() => EngineSensitivity, ref _engineSensitivity, newValue);
      }
    }

    /// <summary>
    /// Flag stored alongside EngineSensitivity; the other ...Update flags below follow the same
    /// pattern for their paired values.
    /// </summary>
    public bool EngineSensitivityUpdate
    {
      get => _engineSensitivityUpdate;
      set => Set(() => EngineSensitivityUpdate, ref _engineSensitivityUpdate, value);
    }

    public bool CalculateNotches
    {
      get => _calculateNotches;
      set => Set(() => CalculateNotches, ref _calculateNotches, value);
    }

    public bool CalculateNotchesUpdate
    {
      get => _calculateNotchesUpdate;
      set => Set(() => CalculateNotchesUpdate, ref _calculateNotchesUpdate, value);
    }

    public double NotchWidth
    {
      get => _notchWidth;
      set => Set(() => NotchWidth, ref _notchWidth, value);
    }

    public bool NotchWidthUpdate
    {
      get => _notchWidthUpdate;
      set => Set(() => NotchWidthUpdate, ref _notchWidthUpdate, value);
    }

    public double NotchDepth
    {
      get => _notchDepth;
      set => Set(() => NotchDepth, ref _notchDepth, value);
    }

    public bool NotchDepthUpdate
    {
      get => _notchDepthUpdate;
      set => Set(() => NotchDepthUpdate, ref _notchDepthUpdate, value);
    }

    public double ShortestFeatureLength
    {
      get => _shortestFeatureLength;
      set => Set(() => ShortestFeatureLength, ref _shortestFeatureLength, value);
    }

    public bool ShortestFeatureLengthUpdate
    {
      get => _shortestFeatureLengthUpdate;
      set => Set(() => ShortestFeatureLengthUpdate, ref _shortestFeatureLengthUpdate, value);
    }

    public double ShortestSegmentLength
    {
      get => _shortestSegmentLength;
      set => Set(() => ShortestSegmentLength, ref _shortestSegmentLength, value);
    }

    public bool ShortestSegmentLengthUpdate
    {
      get => _shortestSegmentLengthUpdate;
      set => Set(() => ShortestSegmentLengthUpdate, ref _shortestSegmentLengthUpdate, value);
    }

    public UpdateQueryFrequency UpdateQueryFrequency
    {
      get => _updateQueryFrequency;
      set => Set(() => UpdateQueryFrequency, ref _updateQueryFrequency, value);
    }

    public Color PatternMarkColor
    {
      get => _patternMarkColor;
      set => Set(() => PatternMarkColor, ref _patternMarkColor, value);
    }

    public Color HoleMarkColor
    {
      get => _holeMarkColor;
      set => Set(() => HoleMarkColor, ref _holeMarkColor, value);
    }

    public Color TableMarkColor
    {
      get => _tableMarkColor;
      set => Set(() => TableMarkColor, ref _tableMarkColor, value);
    }

    public Color NotchColor
    {
      get => _notchColor;
      set => Set(() => NotchColor, ref _notchColor, value);
    }

    public string DefaultFileName
    {
      get => _defaultFileName;
      set => Set(() => DefaultFileName, ref _defaultFileName, value);
    }

    public bool AppendDate
    {
      get => _appendDate;
      set => Set(() => AppendDate, ref _appendDate, value);
    }

    /// <summary>
    /// Bounds passed to MinMax by the ThinningTolerance setter.
    /// </summary>
    public static double MinimumThinningTolerance => 0.001;
    public static double MaximumThinningTolerance => 0.05;

    public double ThinningTolerance
    {
      get => _thinningTolerance;
      // Runs the value through MinMax with the 0.001 and 0.05 bounds before storing it.
      set => Set(() => ThinningTolerance, ref _thinningTolerance, value.MinMax(MinimumThinningTolerance, MaximumThinningTolerance));
    }

    public bool LaunchPatternSmithOnCreation
    {
      get => _launchPatternSmithOnCreation;
      set => Set(() => LaunchPatternSmithOnCreation, ref _launchPatternSmithOnCreation, value);
    }

    public bool AutomaticallyPlaceTable
    {
      get => _automaticallyPlaceTable;
      set => Set(() => AutomaticallyPlaceTable, ref _automaticallyPlaceTable, value);
    }

    public Point TableLocation
    {
      get => _tableLocation;
      set => Set(() => TableLocation, ref _tableLocation, value);
    }

    /// <summary>
    /// Read-only reference to the instance whose SettingsSource the constructor points at this
    /// object.
    /// </summary>
    public VisionSystemSettings VisionSystemSettings => _visionSystemSettings;


    public BrushType PaintToolBrushType
    {
      get => _paintToolBrushType;
      set
      {
        // Set handles the property notification; the dedicated event below is raised afterwards.
        Set(() => PaintToolBrushType, ref _paintToolBrushType, value);
        // Called on every assignment, so PaintToolBrushTypeChanged listeners are notified even
        // when the new value equals the old one.
        OnPaintToolBrushTypeChanged();
      }
    }

    public event EventHandler PaintToolBrushTypeChanged;

    private void OnPaintToolBrushTypeChanged()
    {
      // Each raise allocates its own EventArgs instance.
      PaintToolBrushTypeChanged?.Invoke(this, new EventArgs());
    }

    public System.Windows.Media.Color SelectedPaintColor
    {
      get => _selectedPaintColor;
      set
      {
        // Bypasses Set, so the property notification is raised on every assignment, equal value or
        // not.
        _selectedPaintColor = value;
        RaisePropertyChanged(() => SelectedPaintColor);
      }
    }

    public double PaintBrushSize
    {
      get => _paintBrushSize;
      set
      {
        // Runs the size through MinMax with the 10 and 400 bounds before storing;
        // PaintBrushSizeChanged then fires whether or not the stored value changed.
        Set(() => PaintBrushSize, ref _paintBrushSize, value.MinMax(MinimumPaintBrushSize, MaximumPaintBrushSize));
        OnPaintBrushSizeChanged();
      }
    }

    public event EventHandler PaintBrushSizeChanged;

    private void OnPaintBrushSizeChanged()
    {
      PaintBrushSizeChanged?.Invoke(this, new EventArgs());
    }

    public bool RenderPerimeterPointsWhite
    {
      get => _renderPerimeterPointsWhite;
      set => Set(() => RenderPerimeterPointsWhite, ref _renderPerimeterPointsWhite, value);
    }

    /// <summary>
    /// Not persisted, since no AtomicElement names it; it selects which branch
    /// GetCurrentPixelsPerInch takes.
    /// </summary>
    public CadShotImageSource CurrentImageSource { get; set; }

    public int MaximumScannerDpi
    {
      get => _maximumScannerDpi;
      set => Set(() => MaximumScannerDpi, ref _maximumScannerDpi, value);
    }

    public bool EnableMaximumScannerDpi
    {
      get => _enableMaximumScannerDpi;
      set => Set(() => EnableMaximumScannerDpi, ref _enableMaximumScannerDpi, value);
    }

    /// <summary>
    /// Resolves the resolution of the current image source: the vision system uses its fixed
    /// constant and the scanner uses ScannerPixelsPerInch.
    /// </summary>
    public double GetCurrentPixelsPerInch()
    {
      switch (CurrentImageSource)
      {
        case CadShotImageSource.VisionSystem:
          return VisionSystemConstants.PixelsPerInch;
        case CadShotImageSource.Scanner:
          return ScannerPixelsPerInch;
        case CadShotImageSource.Mobile:
          // The mobile source is declared but has no resolution here, so asking for it throws.
          throw new NotSupportedException("Coming soon...");
        default:
          // Any other value of CurrentImageSource is rejected.
          throw new ArgumentOutOfRangeException();
      }
    }

    public Point PatternLocation
    {
      get
      {
        return _patternLocation;
      }
      set
      {
        Set(() => PatternLocation , ref _patternLocation , value);
      }
    }

    public bool AutomaticallyPlacePattern
    {
      get => _automaticallyPlacePattern;
      set => Set(() => AutomaticallyPlacePattern, ref _automaticallyPlacePattern, value);
    }

    public ProjectorSettings ProjectorSettings => _projectorSettings;

    /// <summary>
    /// Written by Save as the file's version attribute; every AtomicVersion below is registered for
    /// version 1 only.
    /// </summary>
    public static readonly int CurrentVersion = 1;

    /// <summary>
    /// Each descriptor names the backing field it maps (here one from UiSettingsBase), its default,
    /// and per version the XML element name, the text reader and the builder; this one passes its
    /// default as a value rather than a delegate.
    /// </summary>
    public static readonly AtomicElement<LengthUnits> LengthUnitsElement = new AtomicElement<LengthUnits>("_lengthUnits", UiSettingsBase.LengthUnitsDefault,
      new[] { new AtomicVersion<LengthUnits>(1, SettingsXmlConstants.V0001.LengthUnits, new AtomicValueConverterMethod<LengthUnits>(AtomicReader.ReadAsEnum<LengthUnits>), AtomicBuilder.BuildAsIs<LengthUnits>) });
    public static readonly AtomicElement<string> LengthUnitsDigitCountElement = new AtomicElement<string>("_lengthUnitsDigitCountString", UiSettingsBase.LengthUnitsDigitCountStringDefault,
      new[] { new AtomicVersion<string>(1, SettingsXmlConstants.V0001.LengthUnitsDigitCount, new AtomicValueConverterMethod<string>(AtomicReader.ReadAsString), AtomicBuilder.BuildAsIs<string>) });
    public static readonly AtomicElement<LengthUnits> AreaUnitsElement = new AtomicElement<LengthUnits>("_areaUnits", UiSettingsBase.AreaUnitsDefault,
      new[] { new AtomicVersion<LengthUnits>(1, SettingsXmlConstants.V0001.AreaUnits, new AtomicValueConverterMethod<LengthUnits>(AtomicReader.ReadAsEnum<LengthUnits>), AtomicBuilder.BuildAsIs<LengthUnits>) });
    /// <summary>
    /// Reads and writes the inherited tooltip delay, whose changes the constructor forwards as
    /// ToolTipInitialShowDelayChanged.
    /// </summary>
    public static readonly AtomicElement<int> ToolTipInitialShowDelayElement = new AtomicElement<int>("_toolTipInitialShowDelay", () => UiSettingsBase.ToolTipInitialShowDelayDefault,
      new[] { new AtomicVersion<int>(1, SettingsXmlConstants.V0001.ToolTipInitialShowDelay, new AtomicValueConverterMethod<int>(AtomicReader.ReadAsInteger), AtomicBuilder.BuildAsIs<int>) });
    /// <summary>
    /// Falls back to DefaultCulture when the culture is not read from the file.
    /// </summary>
    public static readonly AtomicElement<string> UiCultureElement = new AtomicElement<string>("_uiCulture", () => DefaultCulture,
      new[] { new AtomicVersion<string>(1, SettingsXmlConstants.V0001.UiCulture, new AtomicValueConverterMethod<string>(AtomicReader.ReadAsString), AtomicBuilder.BuildAsIs<string>) });
    public static readonly AtomicElement<Point> MainWindowLocationElement = new AtomicElement<Point>("_mainWindowLocation", () => UiSettingsBase.MainWindowLocationDefault,
      new[] { new AtomicVersion<Point>(1, SettingsXmlConstants.V0001.MainWindowLocation, new AtomicValueConverterMethod<Point>(AtomicReader.ReadAsPoint), AtomicBuilder.BuildAsIs<Point>) });
    public static readonly AtomicElement<Size> MainWindowSizeElement = new AtomicElement<Size>("_mainWindowSize", () => UiSettingsBase.MainWindowSizeDefault,
      new[] { new AtomicVersion<Size>(1, SettingsXmlConstants.V0001.MainWindowSize, new AtomicValueConverterMethod<Size>(AtomicReader.ReadAsSize), AtomicBuilder.BuildAsIs<Size>) });
    public static readonly AtomicElement<bool> MainWindowMaximizedElement = new AtomicElement<bool>("_mainWindowMaximized", () => UiSettingsBase.MainWindowMaximizedDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.MainWindowMaximized, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });
    public static readonly AtomicElement<int> SelectedThemeIndexElement = new AtomicElement<int>("_selectedThemeIndex", () => UiSettingsBase.SelectedThemeIndexDefault,
      new[] { new AtomicVersion<int>(1, SettingsXmlConstants.V0001.SelectedThemeIndex, new AtomicValueConverterMethod<int>(AtomicReader.ReadAsInteger), AtomicBuilder.BuildAsIs<int>) });

    /// <summary>
    /// Each setting below pairs a static default, which the instance field initializer also uses,
    /// with its descriptor; adding a setting needs a backing field, a default and a descriptor
    /// whose name string matches the field exactly.
    /// </summary>
    public static readonly bool HideUnlockDialogDefault = false;
    public static readonly AtomicElement<bool> HideUnlockDialogElement = new AtomicElement<bool>("_hideUnlockDialog", () => HideUnlockDialogDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.HideUnlockDialog, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });

    /// <summary>
    /// Kept empty so the OutputDirectory getter supplies the common documents path.
    /// </summary>
    public static readonly string OutputDirectoryDefault = string.Empty;
    public static readonly AtomicElement<string> OutputDirectoryElement = new AtomicElement<string>("_outputDirectory", () => OutputDirectoryDefault,
      new[] { new AtomicVersion<string>(1, SettingsXmlConstants.V0001.OutputDirectory, new AtomicValueConverterMethod<string>(AtomicReader.ReadAsString), AtomicBuilder.BuildAsIs<string>) });
    public static readonly OutputFileType OutputFileTypeDefault = OutputFileType.Ask;
    public static readonly AtomicElement<OutputFileType> OutputFileTypeElement = new AtomicElement<OutputFileType>("_outputFileType", () => OutputFileTypeDefault,
      new[] { new AtomicVersion<OutputFileType>(1, SettingsXmlConstants.V0001.OutputFileType, new AtomicValueConverterMethod<OutputFileType>(AtomicReader.ReadAsEnum<OutputFileType>), AtomicBuilder.BuildAsIs<OutputFileType>) });
    /// <summary>
    /// Within the 1 to 10 range that the EngineSensitivity setter enforces.
    /// </summary>
    public static readonly int EngineSensitivityDefault = 5;
    public static readonly AtomicElement<int> EngineSensitivityElement = new AtomicElement<int>("_engineSensitivity", () => EngineSensitivityDefault,
      new[] { new AtomicVersion<int>(1, SettingsXmlConstants.V0001.EngineSensitivity, new AtomicValueConverterMethod<int>(AtomicReader.ReadAsInteger), AtomicBuilder.BuildAsIs<int>) });
    public static readonly bool EngineSensitivityUpdateDefault = true;
    public static readonly AtomicElement<bool> EngineSensitivityUpdateElement = new AtomicElement<bool>("_engineSensitivityUpdate", () => EngineSensitivityUpdateDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.EngineSensitivityUpdate, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });
    public static readonly bool CalculateNotchesDefault = true;
    public static readonly AtomicElement<bool> CalculateNotchesElement = new AtomicElement<bool>("_calculateNotches", () => CalculateNotchesDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.CalculateNotches, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });
    public static readonly bool CalculateNotchesUpdateDefault = true;
    public static readonly AtomicElement<bool> CalculateNotchesUpdateElement = new AtomicElement<bool>("_calculateNotchesUpdate", () => CalculateNotchesUpdateDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.CalculateNotchesUpdate, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });
    public static readonly double NotchWidthDefault = 0.25;
    public static readonly AtomicElement<double> NotchWidthElement = new AtomicElement<double>("_notchWidth", () => NotchWidthDefault,
      new[] { new AtomicVersion<double>(1, SettingsXmlConstants.V0001.NotchWidth, new AtomicValueConverterMethod<double>(AtomicReader.ReadAsDouble), AtomicBuilder.BuildAsIs<double>) });
    public static readonly bool NotchWidthUpdateDefault = true;
    public static readonly AtomicElement<bool> NotchWidthUpdateElement = new AtomicElement<bool>("_notchWidthUpdate", () => NotchWidthUpdateDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.NotchWidthUpdate, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });
    public static readonly double NotchDepthDefault = 0.25;
    public static readonly AtomicElement<double> NotchDepthElement = new AtomicElement<double>("_notchDepth", () => NotchDepthDefault,
      new[] { new AtomicVersion<double>(1, SettingsXmlConstants.V0001.NotchDepth, new AtomicValueConverterMethod<double>(AtomicReader.ReadAsDouble), AtomicBuilder.BuildAsIs<double>) });
    public static readonly bool NotchDepthUpdateDefault = true;
    public static readonly AtomicElement<bool> NotchDepthUpdateElement = new AtomicElement<bool>("_notchDepthUpdate", () => NotchDepthUpdateDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.NotchDepthUpdate, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });
    public static readonly double ShortestFeatureLengthDefault = 0.5;
    public static readonly AtomicElement<double> ShortestFeatureLengthElement = new AtomicElement<double>("_shortestFeatureLength", () => ShortestFeatureLengthDefault,
      new[] { new AtomicVersion<double>(1, SettingsXmlConstants.V0001.ShortestFeatureLength, new AtomicValueConverterMethod<double>(AtomicReader.ReadAsDouble), AtomicBuilder.BuildAsIs<double>) });
    public static readonly bool ShortestFeatureLengthUpdateDefault = true;
    public static readonly AtomicElement<bool> ShortestFeatureLengthUpdateElement = new AtomicElement<bool>("_shortestFeatureLengthUpdate", () => ShortestFeatureLengthUpdateDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.ShortestFeatureLengthUpdate, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });
    public static readonly double ShortestSegmentLengthDefault = 0.2;
    public static readonly AtomicElement<double> ShortestSegmentLengthElement = new AtomicElement<double>("_shortestSegmentLength", () => ShortestSegmentLengthDefault,
      new[] { new AtomicVersion<double>(1, SettingsXmlConstants.V0001.ShortestSegmentLength, new AtomicValueConverterMethod<double>(AtomicReader.ReadAsDouble), AtomicBuilder.BuildAsIs<double>) });
    public static readonly bool ShortestSegmentLengthUpdateDefault = true;
    public static readonly AtomicElement<bool> ShortestSegmentLengthUpdateElement = new AtomicElement<bool>("_shortestSegmentLengthUpdate", () => ShortestSegmentLengthUpdateDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.ShortestSegmentLengthUpdate, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });
    public static readonly UpdateQueryFrequency UpdateQueryFrequencyDefault = UpdateQueryFrequency.Every2Weeks;
    public static readonly AtomicElement<UpdateQueryFrequency> UpdateQueryFrequencyElement = new AtomicElement<UpdateQueryFrequency>("_updateQueryFrequency", () => UpdateQueryFrequencyDefault,
      new[] { new AtomicVersion<UpdateQueryFrequency>(1, SettingsXmlConstants.V0001.UpdateQueryFrequency, new AtomicValueConverterMethod<UpdateQueryFrequency>(AtomicReader.ReadAsEnum<UpdateQueryFrequency>), AtomicBuilder.BuildAsIs<UpdateQueryFrequency>) });
    /// <summary>
    /// Opaque colors given as alpha, red, green and blue bytes; all four mark colors are read from
    /// and written to the file as media colors.
    /// </summary>
    public static readonly Color PatternMarkColorDefault = Color.FromArgb(255, 105, 237, 74);
    public static readonly AtomicElement<Color> PatternMarkColorElement = new AtomicElement<Color>("_patternMarkColor", () => PatternMarkColorDefault,
      new[] { new AtomicVersion<Color>(1, SettingsXmlConstants.V0001.PatternMarkColor, new AtomicValueConverterMethod<Color>(AtomicReader.ReadAsMediaColor), AtomicBuilder.BuildAsIs<Color>) });
    public static readonly Color HoleMarkColorDefault = Color.FromArgb(255, 225, 43, 65);
    public static readonly AtomicElement<Color> HoleMarkColorElement = new AtomicElement<Color>("_holeMarkColor", () => HoleMarkColorDefault,
      new[] { new AtomicVersion<Color>(1, SettingsXmlConstants.V0001.HoleMarkColor, new AtomicValueConverterMethod<Color>(AtomicReader.ReadAsMediaColor), AtomicBuilder.BuildAsIs<Color>) });
    public static readonly Color TableMarkColorDefault = Color.FromArgb(255, 51, 225, 255);
    public static readonly AtomicElement<Color> TableMarkColorElement = new AtomicElement<Color>("_tableMarkColor", () => TableMarkColorDefault,
      new[] { new AtomicVersion<Color>(1, SettingsXmlConstants.V0001.TableMarkColor, new AtomicValueConverterMethod<Color>(AtomicReader.ReadAsMediaColor), AtomicBuilder.BuildAsIs<Color>) });
    public static readonly Color NotchColorDefault = Color.FromArgb(255, 184, 129, 45);
    public static readonly AtomicElement<Color> NotchColorElement = new AtomicElement<Color>("_notchColor", () => NotchColorDefault,
      new[] { new AtomicVersion<Color>(1, SettingsXmlConstants.V0001.NotchColor, new AtomicValueConverterMethod<Color>(AtomicReader.ReadAsMediaColor), AtomicBuilder.BuildAsIs<Color>) });
    /// <summary>
    /// The default file name comes from the application's string resources.
    /// </summary>
    public static readonly string DefaultFileNameDefault = Properties.Resources.CadShot;
    public static readonly AtomicElement<string> DefaultFileNameElement = new AtomicElement<string>("_defaultFileName", () => DefaultFileNameDefault,
      new[] { new AtomicVersion<string>(1, SettingsXmlConstants.V0001.DefaultFileName, new AtomicValueConverterMethod<string>(AtomicReader.ReadAsString), AtomicBuilder.BuildAsIs<string>) });
    public static readonly bool AppendDateDefault = true;
    public static readonly AtomicElement<bool> AppendDateElement = new AtomicElement<bool>("_appendDate", () => AppendDateDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.AppendDate, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });
    /// <summary>
    /// Lies inside the 0.001 to 0.05 bounds used by the ThinningTolerance setter.
    /// </summary>
    public static readonly double ThinningToleranceDefault = 0.01;
    public static readonly AtomicElement<double> ThinningToleranceElement = new AtomicElement<double>("_thinningTolerance", () => ThinningToleranceDefault,
      new[] { new AtomicVersion<double>(1, SettingsXmlConstants.V0001.ThinningTolerance, new AtomicValueConverterMethod<double>(AtomicReader.ReadAsDouble), AtomicBuilder.BuildAsIs<double>) });
    public static readonly bool LaunchPatternSmithOnCreationDefault = true;
    public static readonly AtomicElement<bool> LaunchPatternSmithOnCreationElement = new AtomicElement<bool>("_launchPatternSmithOnCreation", () => LaunchPatternSmithOnCreationDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.LaunchPatternSmithOnCreation, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });
    public static readonly bool AutomaticallyPlaceTableDefault = false;
    public static readonly AtomicElement<bool> AutomaticallyPlaceTableElement = new AtomicElement<bool>("_automaticallyPlaceTable", () => AutomaticallyPlaceTableDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.AutomaticallyPlaceTable, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });
    /// <summary>
    /// Both coordinates are positive infinity, so the default is not any finite position on screen.
    /// </summary>
    public static readonly Point TableLocationDefault = new Point(double.PositiveInfinity, double.PositiveInfinity);
    public static readonly AtomicElement<Point> TableLocationElement = new AtomicElement<Point>("_tableLocation", () => TableLocationDefault,
      new[] { new AtomicVersion<Point>(1, SettingsXmlConstants.V0001.TableLocation, new AtomicValueConverterMethod<Point>(AtomicReader.ReadAsPoint), AtomicBuilder.BuildAsIs<Point>) });
    /// <summary>
    /// A single shared instance that serves as the default.
    /// </summary>
    public static readonly VisionSystemSettings VisionSystemSettingsDefault = new VisionSystemSettings();
    /// <summary>
    /// Uses an element converter instead of a value converter, so the nested XML is read and
    /// written by VisionSystemSettingsXml's own reader and builder.
    /// </summary>
    public static readonly AtomicElement<VisionSystemSettings> VisionSystemSettingsElement = new AtomicElement<VisionSystemSettings>("_visionSystemSettings", () => VisionSystemSettingsDefault,
      new[] { new AtomicVersion<VisionSystemSettings>(1, SettingsXmlConstants.V0001.VisionSystemSettings, new AtomicElementConverterMethod<VisionSystemSettings>(VisionSystemSettingsXml.Reader.BuildObject), VisionSystemSettingsXml.Builder.BuildElement) });
    public static readonly BrushType PaintToolBrushTypeDefault = BrushType.Circle;
    public static readonly AtomicElement<BrushType> PaintToolBrushTypeElement = new AtomicElement<BrushType>("_paintToolBrushType", () => PaintToolBrushTypeDefault,
      new[] { new AtomicVersion<BrushType>(1, SettingsXmlConstants.V0001.PaintToolBrushType, new AtomicValueConverterMethod<BrushType>(AtomicReader.ReadAsEnum<BrushType>), AtomicBuilder.BuildAsIs<BrushType>) });
    public static readonly Color SelectedPaintColorDefault = Colors.Black;
    public static readonly AtomicElement<Color> SelectedPaintColorElement = new AtomicElement<Color>("_selectedPaintColor", () => SelectedPaintColorDefault,
      new[] { new AtomicVersion<Color>(1, SettingsXmlConstants.V0001.SelectedPaintColor, new AtomicValueConverterMethod<Color>(AtomicReader.ReadAsMediaColor), AtomicBuilder.BuildAsIs<Color>) });
    /// <summary>
    /// Bounds and default for PaintBrushSize; the default of 30 sits inside the 10 to 400 range.
    /// </summary>
    public static readonly double MinimumPaintBrushSize = 10d;
    public static readonly double MaximumPaintBrushSize = 400d;
    public static readonly double PaintBrushSizeDefault = 30d;
    public static readonly AtomicElement<double> PaintBrushSizeElement = new AtomicElement<double>("_paintBrushSize", () => PaintBrushSizeDefault,
      new[] { new AtomicVersion<double>(1, SettingsXmlConstants.V0001.PaintBrushSize, new AtomicValueConverterMethod<double>(AtomicReader.ReadAsDouble), AtomicBuilder.BuildAsIs<double>) });
    public static readonly bool RenderPerimeterPointsWhiteDefault = true;
    public static readonly AtomicElement<bool> RenderPerimeterPointsWhiteElement = new AtomicElement<bool>("_renderPerimeterPointsWhite", () => RenderPerimeterPointsWhiteDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.RenderPerimeterPointsWhite, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });
    /// <summary>
    /// This descriptor and the next three take their default as a plain value rather than through a
    /// delegate.
    /// </summary>
    public static readonly int MaximumScannerDpiDefault = 600;
    public static readonly AtomicElement<int> MaximumScannerDpiElement = new AtomicElement<int>("_maximumScannerDpi", MaximumScannerDpiDefault,
      new[] { new AtomicVersion<int>(1, SettingsXmlConstants.V0001.MaximumScannerDpi, new AtomicValueConverterMethod<int>(AtomicReader.ReadAsInteger), AtomicBuilder.BuildAsIs<int>) });
    public static readonly bool EnableMaximumScannerDpiDefault = false;
    public static readonly AtomicElement<bool> EnableMaximumScannerDpiElement = new AtomicElement<bool>("_enableMaximumScannerDpi", EnableMaximumScannerDpiDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.EnableMaximumScannerDpi, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });
    /// <summary>
    /// Same infinite default as TableLocationDefault.
    /// </summary>
    public static readonly Point PatternLocationDefault = new Point(double.PositiveInfinity, double.PositiveInfinity);
    public static readonly AtomicElement<Point> PatternLocationElement = new AtomicElement<Point>("_patternLocation", PatternLocationDefault,
      new[] { new AtomicVersion<Point>(1, SettingsXmlConstants.V0001.PatternLocation, new AtomicValueConverterMethod<Point>(AtomicReader.ReadAsPoint), AtomicBuilder.BuildAsIs<Point>) });
    public static readonly bool AutomaticallyPlacePatternDefault = false;
    public static readonly AtomicElement<bool> AutomaticallyPlacePatternElement = new AtomicElement<bool>("_automaticallyPlacePattern", AutomaticallyPlacePatternDefault,
      new[] { new AtomicVersion<bool>(1, SettingsXmlConstants.V0001.AutomaticallyPlacePattern, new AtomicValueConverterMethod<bool>(AtomicReader.ReadAsBoolean), AtomicBuilder.BuildAsIs<bool>) });
    /// <summary>
    /// A single shared instance that serves as the default.
    /// </summary>
    public static readonly ProjectorSettings ProjectorSettingsDefault = new ProjectorSettings();
    /// <summary>
    /// Like the vision settings descriptor, nests a whole ProjectorSettings element handled by
    /// ProjectorSettingsXml.
    /// </summary>
    public static readonly AtomicElement<ProjectorSettings> ProjectorSettingsElement = new AtomicElement<ProjectorSettings>("_projectorSettings", () => ProjectorSettingsDefault,
      new[] { new AtomicVersion<ProjectorSettings>(1, SettingsXmlConstants.V0001.ProjectorSettings, new AtomicElementConverterMethod<ProjectorSettings>(ProjectorSettingsXml.Reader.BuildObject), ProjectorSettingsXml.Builder.BuildElement) });

    #region IPresentationUnitSettings Members

    /// <summary>
    /// Explicit implementations that hand back the inherited UiSettingsBase labels and tooltips.
    /// </summary>
    string IPresentationUnitSettings.LengthUnitsLabel => base.LengthUnitsLabel;
    string IPresentationUnitSettings.LengthUnitsToolTip => base.LengthUnitsToolTip;
    string IPresentationUnitSettings.LengthPerSecondUnitsLabel => base.LengthPerSecondUnitsLabel;
    string IPresentationUnitSettings.LengthPerSecondUnitsToolTip => base.LengthPerSecondUnitsToolTip;
    string IPresentationUnitSettings.LengthUnitsPerSecondSquaredLabel => base.LengthUnitsPerSecondSquaredLabel;
    string IPresentationUnitSettings.LengthUnitsPerSecondSquaredToolTip => base.LengthUnitsPerSecondSquaredToolTip;
    string IPresentationUnitSettings.DotsPerLengthUnitLabel => base.DotsPerLengthUnitLabel;
    string IPresentationUnitSettings.DotsPerLengthUnitToolTip => base.DotsPerLengthUnitToolTip;
    string IPresentationUnitSettings.AngleUnitsLabel => base.AngleUnitsLabel;

    /// <summary>
    /// Subscribing through IPresentationUnitSettings attaches the handler directly to the base
    /// LengthUnitsChanged event, so both routes reach the same subscribers.
    /// </summary>
    event EventHandler<LengthUnitsChangedEventArgs> IPresentationUnitSettings.LengthUnitsChanged
    {
      add => base.LengthUnitsChanged += value;
      remove => base.LengthUnitsChanged -= value;
    }

    #endregion
  }
}
