/*
 * Keeps PatternSmith's user settings in one object, read from and written to an XML settings file
 * in the application data folder. Default loads that file on first access; Load checks the root
 * and its version attribute, hands the root to AppSettingsXml.Reader, sets the global length,
 * angle and area converters from the result and writes its error record to a log beside the file.
 * Reload and Reset copy a freshly loaded or default instance into the existing one, then re-point
 * the child settings at it. Each setting is a static default, a backing field, a property that
 * stores through Set, and a static AtomicElement with the field's name, default and version 1
 * reader and builder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ActiproSoftware.Windows.Controls.Docking;
using Quaneren.Common.UI;
using Quaneren.Common.UI.Updates;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Serialization;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.DataCollection;
using Quaneren.PatternSmith.Debugging;
using Quaneren.PatternSmith.Permissions;
using Quaneren.Plotting.UI;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.AutoSave;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Printing;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Themes;
using Quaneren.Presentation.Nesting;
using Quaneren.PrintedGraphics.Settings;
using Quaneren.Vision.Projection;
using Quaneren.Vision.Settings;

namespace Quaneren.PatternSmith
{
    /// <summary>
    /// The user settings of PatternSmith, kept between sessions in user.settings in the application
    /// data folder. Each persisted value has a backing field, a default and an element describing
    /// its stored form; the settings of the hosted parts and plug-ins are stored as child elements.
    /// </summary>
    [AtomicInstance]
    [Obfuscation(Exclude = true)] // this is read by reflection
    public partial class AppSettings : UiSettingsBase, IThemeSettings, IUpdateQuerySettings, IAutoSaveSettings, IRenderingSettings
    {
        #region Constructors

        /// <summary>
        /// Field initializers run before this body, so every child object already exists when
        /// AssignSettingsSources hands this instance to them.
        /// </summary>
        public AppSettings()
        {
            AssignSettingsSources();
        }

        #endregion

        #region File Locations

        /// <summary>
        /// Load and the static Save take any path, but Default, Reload and the parameterless Save
        /// all use DefaultFileLocation, built from this name in the application data folder.
        /// </summary>
        public const string DefaultFileName = "user.settings";

        /// <summary>
        /// Computed on each read from ApplicationContainer.ApplicationDataPath rather than stored.
        /// </summary>
        public static string DefaultFileLocation => Path.Combine(ApplicationContainer.ApplicationDataPath, DefaultFileName);

        /// <summary>
        /// The log sits beside the settings file under the same name plus .log; Load writes its
        /// error record there.
        /// </summary>
        public static string DefaultLogFileLocation => Path.Combine(ApplicationContainer.ApplicationDataPath, DefaultFileName + ".log");

        /// <summary>
        /// Only checks that the file is present, not that it can be read; Load can still fall back
        /// to defaults for a file that exists.
        /// </summary>
        public static bool Exists => File.Exists(DefaultFileLocation);

        #endregion

        #region Obtaining Settings

        /// <summary>
        /// Null until Default is first read; the static Save checks this field directly so that
        /// saving never triggers a load.
        /// </summary>
        private static AppSettings _default;

        /// <summary>
        /// Loaded from the settings file on first access. Reload and Reset copy into this instance,
        /// so everything holding it keeps seeing the current values.
        /// </summary>
        public static AppSettings Default => _default ?? (_default = Load(DefaultFileLocation));

        /// <summary>
        /// True when the settings file existed but could not be read; the defaults are used then
        /// and the user is told once the main window shows.
        /// </summary>
        public static bool FailedToDeserializeSettings { get; private set; }

        /// <summary>
        /// Reads the settings from the file. A missing file gives the defaults; an unreadable one
        /// gives the defaults and sets <see cref="FailedToDeserializeSettings"/>.
        /// </summary>
        public static AppSettings Load(string fileName)
        {
            // A missing file returns defaults before the try, so on a first run neither
            // FailedToDeserializeSettings nor the log file is touched.
            if (!File.Exists(fileName))
                return new AppSettings();

            // Declared outside the try so the catch can assign defaults and the single return
            // after finally hands back whichever instance was produced.
            AppSettings appSettings;
            // Collects the problems met while reading; the finally below writes it to the log on
            // every path that entered the try, the early returns inside it included.
            var errorRecord = new AtomicErrorRecord();
            try
            {
                // Malformed XML or an unreadable file throws here and ends in the catch, which
                // returns defaults.
                var document = XDocument.Load(fileName);
                // The two early returns keep the defaults but still set the failure flag, so the
                // user is told the file was not used.
                if (document.Root == null)
                {
                    errorRecord.Add("Missing root element.");
                    FailedToDeserializeSettings = true;
                    return new AppSettings();
                }

                var versionAttribute = document.Root.Attribute(AppSettingsXml.Constants.Version);
                if (versionAttribute == null)
                {
                    errorRecord.Add("Missing version attribute on application settings.");
                    FailedToDeserializeSettings = true;
                    return new AppSettings();
                }

                // The attribute's text is read as an integer with CurrentVersion supplied as the
                // fallback and with problems recorded in errorRecord; the result goes to
                // AppSettingsXml.Reader together with the root element.
                var version = AtomicReader.ReadAsInteger(versionAttribute.Value, () => CurrentVersion, errorRecord);
                appSettings = AppSettingsXml.Reader.BuildObject(document.Root, version, errorRecord);

                // The global unit converters are replaced only on a successful read; the paths
                // that return defaults leave them as they were, and Reset, which copies a new
                // AppSettings, does not touch them.
                LengthUnitsConverter.CurrentConverter = appSettings.LengthConverter;
                AngleUnitsConverter.CurrentConverter = appSettings.AngleConverter;
                AreaUnitsConverter.CurrentConverter = appSettings.AreaConverter;

                // The culture read from the file is checked through CheckForUiCultureOverride for
                // the application data folder; when the result differs by ordinal comparison it
                // replaces the stored culture and the file is rewritten at once. That write goes
                // through the private Save, so a failure there is caught below and the whole load
                // falls back to defaults.
                var correctUiCulture = CheckForUiCultureOverride(ApplicationContainer.ApplicationDataPath, appSettings.UiCulture, true);
                if (!correctUiCulture.Equals(appSettings.UiCulture, StringComparison.Ordinal))
                {
                    appSettings.UiCulture = correctUiCulture;
                    Save(fileName, appSettings);
                }
            }
            catch (Exception ex)
            {
                // Any exception, from loading, reading or the culture rewrite, records its
                // message, sets the failure flag and yields a default instance; nothing is
                // rethrown.
                errorRecord.Add("Failed reading the settings: {0}", ex.Message);
                FailedToDeserializeSettings = true;
                appSettings = new AppSettings();
            }
            finally
            {
                // Runs when the try returns early as well, so the log is written on success and on
                // every failure inside the try, tagged with the product version.
                errorRecord.WriteToFile(DefaultLogFileLocation, new Common.UI.About.AboutProduct(true).Version);
            }

            return appSettings;
        }

        /// <summary>
        /// Copies the values of settings into this instance through AtomicReflectionUtilities, so
        /// objects already holding Default keep working with the new values. AssignSettingsSources
        /// runs after the copy so that whichever child objects this instance now holds have it as
        /// their source, and the argument-less RaisePropertyChanged is called only once everything
        /// is in place.
        /// </summary>
        private void CopyFrom(AppSettings settings)
        {
            AtomicReflectionUtilities.CopyFrom(settings, this);
            AssignSettingsSources();
            RaisePropertyChanged();
        }

        /// <summary>
        /// Rereads the settings file into this instance, dropping unsaved changes.
        /// </summary>
        public void Reload() => CopyFrom(Load(DefaultFileLocation));

        /// <summary>
        /// Puts every persisted setting back to its default.
        /// </summary>
        public void Reset() => CopyFrom(new AppSettings());

        /// <summary>
        /// The child settings that read units and tools through their settings source are pointed
        /// at this instance.
        /// </summary>
        private void AssignSettingsSources()
        {
            // The single entry point that the constructor and CopyFrom call; the body that sets
            // SettingsSource on the editor, export and plug-in settings is
            // AssignPresentationSettingsSources.
            AssignPresentationSettingsSources();
        }

        /// <summary>
        /// Partial method with no return value; its implementing declaration is the one in the
        /// presentation settings of AppSettings.
        /// </summary>
        partial void AssignPresentationSettingsSources();

        #endregion

        #region Saving Settings

        /// <summary>
        /// Builds the whole document from the root element name, the instance and CurrentVersion,
        /// and overwrites fileName; errors propagate, so Load's catch or the public Save's catch
        /// handles them.
        /// </summary>
        private static void Save(string fileName, AppSettings settings)
        {
            var element = AppSettingsXml.Builder.BuildElement(AppSettingsXml.Constants.Root, settings, CurrentVersion);
            new XDocument(element).Save(fileName);
        }

        /// <summary>
        /// Writes <see cref="Default"/> to the given file; a failure is shown, not thrown.
        /// </summary>
        public static void Save(string fileName)
        {
            try
            {
                // Checks the field, not Default, so calling Save before the settings were ever
                // loaded writes nothing rather than loading the file and writing it back.
                if (_default != null)
                {
                    // The folder is created first so the write does not fail on a missing
                    // directory; CreateDirectory does nothing when it already exists, and a
                    // fileName with no folder part makes it throw, which the catch below shows.
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    Save(fileName, Default);
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown in a message box and swallowed, so callers cannot tell from
                // the call whether the write succeeded.
                UniformMessageBox.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Writes Default, not necessarily this instance, to DefaultFileLocation.
        /// </summary>
        public void Save() => Save(DefaultFileLocation);

        #endregion

        #region Events

        /// <summary>
        /// Raised when the settings were changed as a whole (preferences accepted, settings
        /// imported), not by single settings.
        /// </summary>
        public event EventHandler SettingsChanged;

        /// <summary>
        /// Public so that code changing many settings at once raises SettingsChanged itself when it
        /// is done; none of the property setters here call it.
        /// </summary>
        public void OnSettingsChanged()
        {
            SettingsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A length unit change raises a property change on this instance first, then lets the base
        /// class do its own handling.
        /// </summary>
        protected override void OnLengthUnitsChanged(LengthUnits oldUnits, LengthUnits newUnits)
        {
            RaisePropertyChanged();
            base.OnLengthUnitsChanged(oldUnits, newUnits);
        }

        #endregion

        #region IThemeSettings

        /// <summary>
        /// Forwards to the class's own SelectedThemeIndex, so the interface member and the class
        /// property read and write one value.
        /// </summary>
        int IThemeSettings.SelectedThemeIndex
        {
            get => SelectedThemeIndex;
            set => SelectedThemeIndex = value;
        }

        #endregion

        #region General

        /// <summary>
        /// The general settings share one pattern: a static default that also feeds the
        /// AtomicElement, a backing field initialised from it, and a property that stores through
        /// Set.
        /// </summary>
        public static readonly bool HideUnlockDialogDefault = false;
        private bool _hideUnlockDialog = HideUnlockDialogDefault;

        public bool HideUnlockDialog
        {
            get => _hideUnlockDialog;
            // Settings that need their own change event, as WatchOpenFiles and MdiKind do, test
            // Set's result; plain ones like this ignore it.
            set => Set(() => HideUnlockDialog, ref _hideUnlockDialog, value);
        }

        public static readonly UpdateQueryFrequency UpdateQueryFrequencyDefault = UpdateQueryFrequency.Weekly;
        private UpdateQueryFrequency _updateQueryFrequencySetting = UpdateQueryFrequencyDefault;

        public UpdateQueryFrequency UpdateQueryFrequencySetting
        {
            get => _updateQueryFrequencySetting;
            set => Set(() => UpdateQueryFrequencySetting, ref _updateQueryFrequencySetting, value);
        }

        public static readonly bool ShowMemoryWarningDialogDefault = true;
        private bool _showMemoryWarningDialog = ShowMemoryWarningDialogDefault;

        public bool ShowMemoryWarningDialog
        {
            get => _showMemoryWarningDialog;
            set => Set(() => ShowMemoryWarningDialog, ref _showMemoryWarningDialog, value);
        }

        public static readonly bool ShowScaposUpgradeWarningDefault = true;
        private bool _showScaposUpgradeWarning = ShowScaposUpgradeWarningDefault;

        public bool ShowScaposUpgradeWarning
        {
            get => _showScaposUpgradeWarning;
            set => Set(() => ShowScaposUpgradeWarning, ref _showScaposUpgradeWarning, value);
        }

        public static readonly bool ShowEditTemplatePatternWarningDefault = true;
        private bool _showEditTemplatePatternWarning = ShowEditTemplatePatternWarningDefault;

        public bool ShowEditTemplatePatternWarning
        {
            get => _showEditTemplatePatternWarning;
            set => Set(() => ShowEditTemplatePatternWarning, ref _showEditTemplatePatternWarning, value);
        }

        public static readonly bool ShowPatternEditorCancelConfirmationDefault = true;
        private bool _showPatternEditorCancelConfirmation = ShowPatternEditorCancelConfirmationDefault;

        public bool ShowPatternEditorCancelConfirmation
        {
            get => _showPatternEditorCancelConfirmation;
            set => Set(() => ShowPatternEditorCancelConfirmation, ref _showPatternEditorCancelConfirmation, value);
        }

        public static readonly bool ShowPatternEditorSaveChangesConfirmationDefault = true;
        private bool _showPatternEditorSaveChangesConfirmation = ShowPatternEditorSaveChangesConfirmationDefault;

        public bool ShowPatternEditorSaveChangesConfirmation
        {
            get => _showPatternEditorSaveChangesConfirmation;
            set => Set(() => ShowPatternEditorSaveChangesConfirmation, ref _showPatternEditorSaveChangesConfirmation, value);
        }

        public static readonly bool ShowProjectRecoveryResultsDialogDefault = true;
        private bool _showProjectRecoveryResultsDialog = ShowProjectRecoveryResultsDialogDefault;

        public bool ShowProjectRecoveryResultsDialog
        {
            get => _showProjectRecoveryResultsDialog;
            set => Set(() => ShowProjectRecoveryResultsDialog, ref _showProjectRecoveryResultsDialog, value);
        }

        public static readonly bool ShowRemovePatternsDialogDefault = true;
        private bool _showRemovePatternsDialog = ShowRemovePatternsDialogDefault;

        public bool ShowRemovePatternsDialog
        {
            get => _showRemovePatternsDialog;
            set => Set(() => ShowRemovePatternsDialog, ref _showRemovePatternsDialog, value);
        }

        public static readonly string DefaultOpenInitialDirectoryDefault = string.Empty;
        private string _defaultOpenInitialDirectory = DefaultOpenInitialDirectoryDefault;

        public string DefaultOpenInitialDirectory
        {
            get => _defaultOpenInitialDirectory;
            set => Set(() => DefaultOpenInitialDirectory, ref _defaultOpenInitialDirectory, value);
        }

        public static readonly string DefaultSaveInitialDirectoryDefault = string.Empty;
        private string _defaultSaveInitialDirectory = DefaultSaveInitialDirectoryDefault;

        public string DefaultSaveInitialDirectory
        {
            get => _defaultSaveInitialDirectory;
            set => Set(() => DefaultSaveInitialDirectory, ref _defaultSaveInitialDirectory, value);
        }

        /// <summary>
        /// The 1-based filter indexes last chosen in the open, import and CAD-SHOT file dialogs.
        /// </summary>
        public static readonly int OpenFileFilterDefault = 1;
        /// <summary>
        /// Stored as a plain int with no range check, so whatever the dialog last reported is kept
        /// as set.
        /// </summary>
        private int _openFileFilter = OpenFileFilterDefault;

        public int OpenFileFilter
        {
            get => _openFileFilter;
            set => Set(() => OpenFileFilter, ref _openFileFilter, value);
        }

        public static readonly int ImportFileFilterDefault = 1;
        private int _importFileFilter = ImportFileFilterDefault;

        public int ImportFileFilter
        {
            get => _importFileFilter;
            set => Set(() => ImportFileFilter, ref _importFileFilter, value);
        }

        public static readonly int OpenCadShotFileFilterDefault = 1;
        private int _openCadShotFileFilter = OpenCadShotFileFilterDefault;

        public int OpenCadShotFileFilter
        {
            get => _openCadShotFileFilter;
            set => Set(() => OpenCadShotFileFilter, ref _openCadShotFileFilter, value);
        }

        public static readonly bool WatchOpenFilesDefault = true;
        private bool _watchOpenFiles = WatchOpenFilesDefault;

        /// <summary>
        /// Whether open project files are watched for changes made outside PatternSmith.
        /// </summary>
        public bool WatchOpenFiles
        {
            get => _watchOpenFiles;
            set
            {
                // WatchOpenFilesChanged fires only when Set reports that it stored a change, not
                // on every assignment.
                if (Set(() => WatchOpenFiles, ref _watchOpenFiles, value))
                    WatchOpenFilesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised after the new value is stored, so handlers reading WatchOpenFiles see the new
        /// value.
        /// </summary>
        public event EventHandler WatchOpenFilesChanged;

        public static readonly MdiKind MdiKindDefault = MdiKind.Tabbed;
        private MdiKind _mdiKind = MdiKindDefault;

        /// <summary>
        /// Whether project documents show as tabs or as standard windows.
        /// </summary>
        public MdiKind MdiKind
        {
            get => _mdiKind;
            set
            {
                // As with WatchOpenFiles, MdiKindChanged fires only when Set reports a change, and
                // only after the new value is in the field.
                if (Set(() => MdiKind, ref _mdiKind, value))
                    MdiKindChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler MdiKindChanged;

        public static readonly Guid SelectedPlotterDefault = Guid.Empty;
        private Guid _selectedPlotter = SelectedPlotterDefault;

        public Guid SelectedPlotter
        {
            get => _selectedPlotter;
            set => Set(() => SelectedPlotter, ref _selectedPlotter, value);
        }

        public static readonly bool EnableJobDataFilesDefault = false;
        private bool _enableJobDataFiles = EnableJobDataFilesDefault;

        public bool EnableJobDataFiles
        {
            get => _enableJobDataFiles;
            set => Set(() => EnableJobDataFiles, ref _enableJobDataFiles, value);
        }

        /// <summary>
        /// A computed property, so the path is rebuilt from the module data folder on each read;
        /// the field takes its value at construction, and the element below gets a lambda for the
        /// same reason.
        /// </summary>
        public static string JobDataFilesFolderDefault => Constants.QuanerenPatternSmithModuleDataPath("JobData");
        private string _jobDataFilesFolder = JobDataFilesFolderDefault;

        public string JobDataFilesFolder
        {
            get => _jobDataFilesFolder;
            set => Set(() => JobDataFilesFolder, ref _jobDataFilesFolder, value);
        }

        /// <summary>
        /// For each imported file extension, the name of the optimisation configuration run after
        /// loading; an empty name runs none.
        /// </summary>
        public static Dictionary<string, string> FileExtensionOptimizationConfigurationsDefault =>
            FileUtilities.GetDefaultFileExtensionOptimizationConfigurations().ToDictionary(c => c.FileExtension, c => c.ConfigurationName ?? string.Empty);

        /// <summary>
        /// The default builds a new dictionary on each read, so separate instances never share one.
        /// ToDictionary throws if two defaults share an extension, keys compare case-sensitively so
        /// extensions differing only in case stay separate entries, and a null configuration name
        /// is stored as an empty string.
        /// </summary>
        private Dictionary<string, string> _fileExtensionOptimizationConfigurations = FileExtensionOptimizationConfigurationsDefault;

        public Dictionary<string, string> FileExtensionOptimizationConfigurations
        {
            // A null field, for instance after the setter was given null, is replaced on read by a
            // newly built default dictionary.
            get => _fileExtensionOptimizationConfigurations ?? (_fileExtensionOptimizationConfigurations = FileExtensionOptimizationConfigurationsDefault);
            set => Set(() => FileExtensionOptimizationConfigurations, ref _fileExtensionOptimizationConfigurations, value);
        }

        /// <summary>
        /// The material library server last connected to, and the servers the user added.
        /// </summary>
        public static readonly string MaterialLibraryServerNameDefault = string.Empty;
        private string _materialLibraryServerName = MaterialLibraryServerNameDefault;

        public string MaterialLibraryServerName
        {
            get => _materialLibraryServerName;
            set => Set(() => MaterialLibraryServerName, ref _materialLibraryServerName, value);
        }

        public static List<NamedPipeServerNameItem> MaterialLibraryServerNamesDefault => new List<NamedPipeServerNameItem>();
        /// <summary>
        /// Each read of the default builds a new empty list, so this field and a later null
        /// fallback get separate lists.
        /// </summary>
        private List<NamedPipeServerNameItem> _materialLibraryServerNames = MaterialLibraryServerNamesDefault;

        public List<NamedPipeServerNameItem> MaterialLibraryServerNames
        {
            get => _materialLibraryServerNames ?? (_materialLibraryServerNames = MaterialLibraryServerNamesDefault);
            set => Set(() => MaterialLibraryServerNames, ref _materialLibraryServerNames, value);
        }

        /// <summary>
        /// PatternSmith keeps no panel sizes of its own in its settings (the dock layout holds
        /// them), so resetting the layout leaves the settings as they are.
        /// </summary>
        public void ResetAllGridLengths()
        {
        }

        #endregion

        #region View

        public static readonly float ZoomFactorDefault = 1.5f;
        private float _zoomFactor = ZoomFactorDefault;

        public float ZoomFactor
        {
            get => _zoomFactor;
            set => Set(() => ZoomFactor, ref _zoomFactor, value);
        }

        public static readonly bool InvertZoomDirectionDefault = false;
        private bool _invertZoomDirection = InvertZoomDirectionDefault;

        public bool InvertZoomDirection
        {
            get => _invertZoomDirection;
            set => Set(() => InvertZoomDirection, ref _invertZoomDirection, value);
        }

        public static readonly bool ShowPatternLabelsDefault = true;
        private bool _showPatternLabels = ShowPatternLabelsDefault;

        public bool ShowPatternLabels
        {
            get => _showPatternLabels;
            set => Set(() => ShowPatternLabels, ref _showPatternLabels, value);
        }

        public static readonly bool ShowPatternTooltipsDefault = true;
        private bool _showPatternTooltips = ShowPatternTooltipsDefault;

        public bool ShowPatternTooltips
        {
            get => _showPatternTooltips;
            set => Set(() => ShowPatternTooltips, ref _showPatternTooltips, value);
        }

        public static readonly bool ShowPlacementGroupsDefault = false;
        private bool _showPlacementGroups = ShowPlacementGroupsDefault;

        public bool ShowPlacementGroups
        {
            get => _showPlacementGroups;
            set => Set(() => ShowPlacementGroups, ref _showPlacementGroups, value);
        }

        public static readonly bool ShowNestEditorRulersDefault = true;
        private bool _showNestEditorRulers = ShowNestEditorRulersDefault;

        public bool ShowNestEditorRulers
        {
            get => _showNestEditorRulers;
            set => Set(() => ShowNestEditorRulers, ref _showNestEditorRulers, value);
        }

        public static readonly RendererOption SelectedRendererOptionDefault = RendererOption.Bitmap;
        private RendererOption _selectedRendererOption = SelectedRendererOptionDefault;

        public RendererOption SelectedRendererOption
        {
            get => _selectedRendererOption;
            set => Set(() => SelectedRendererOption, ref _selectedRendererOption, value);
        }

        public static readonly bool EnableGeometrySmoothingDefault = true;
        private bool _enableGeometrySmoothing = EnableGeometrySmoothingDefault;

        public bool EnableGeometrySmoothing
        {
            get => _enableGeometrySmoothing;
            set => Set(() => EnableGeometrySmoothing, ref _enableGeometrySmoothing, value);
        }

        public static readonly bool EnableFillOutliningDefault = true;
        private bool _enableFillOutlining = EnableFillOutliningDefault;

        public bool EnableFillOutlining
        {
            get => _enableFillOutlining;
            set => Set(() => EnableFillOutlining, ref _enableFillOutlining, value);
        }

        public static readonly NestEditorViewMode NestEditorViewModeDefault = NestEditorViewMode.Zoomable;
        private NestEditorViewMode _nestEditorViewMode = NestEditorViewModeDefault;

        public NestEditorViewMode NestEditorViewMode
        {
            get => _nestEditorViewMode;
            set => Set(() => NestEditorViewMode, ref _nestEditorViewMode, value);
        }

        public static readonly bool IsNestleDefault = false;
        private bool _isNestle = IsNestleDefault;

        public bool IsNestle
        {
            get => _isNestle;
            set => Set(() => IsNestle, ref _isNestle, value);
        }

        public static readonly bool SnapCopiesToMaterialPatternHorizontalDefault = false;
        private bool _snapCopiesToMaterialPatternHorizontal = SnapCopiesToMaterialPatternHorizontalDefault;

        public bool SnapCopiesToMaterialPatternHorizontal
        {
            get => _snapCopiesToMaterialPatternHorizontal;
            set => Set(() => SnapCopiesToMaterialPatternHorizontal, ref _snapCopiesToMaterialPatternHorizontal, value);
        }

        public static readonly bool SnapCopiesToMaterialPatternVerticalDefault = false;
        private bool _snapCopiesToMaterialPatternVertical = SnapCopiesToMaterialPatternVerticalDefault;

        public bool SnapCopiesToMaterialPatternVertical
        {
            get => _snapCopiesToMaterialPatternVertical;
            set => Set(() => SnapCopiesToMaterialPatternVertical, ref _snapCopiesToMaterialPatternVertical, value);
        }

        #endregion

        #region IAutoSaveSettings

        /// <summary>
        /// The auto-save group backs IAutoSaveSettings; of these, only the interval and the folder
        /// raise dedicated events, each after the value is stored and only when Set reports a
        /// change.
        /// </summary>
        public static readonly bool EnableAutoSaveDefault = true;
        private bool _enableAutoSave = EnableAutoSaveDefault;

        public bool EnableAutoSave
        {
            get => _enableAutoSave;
            set => Set(() => EnableAutoSave, ref _enableAutoSave, value);
        }

        /// <summary>
        /// Minutes between automatic saves.
        /// </summary>
        public static readonly double AutoSaveIntervalDefault = 5;
        private double _autoSaveInterval = AutoSaveIntervalDefault;

        public double AutoSaveInterval
        {
            get => _autoSaveInterval;
            set
            {
                // No check on the value happens here; zero or a negative number of minutes is
                // stored as given.
                if (Set(() => AutoSaveInterval, ref _autoSaveInterval, value))
                    AutoSaveIntervalChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Computed from the module data folder on each read, like the job data folder, so the
        /// element passes it as a lambda.
        /// </summary>
        public static string AutoSaveFolderDefault => Constants.QuanerenPatternSmithModuleDataPath("AutoSave");
        private string _autoSaveFolder = AutoSaveFolderDefault;

        public string AutoSaveFolder
        {
            get => _autoSaveFolder;
            set
            {
                if (Set(() => AutoSaveFolder, ref _autoSaveFolder, value))
                    AutoSaveFolderChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// AutoSaveFilesToKeep counts files and AutoSaveOldestToKeep counts days; both are stored
        /// without range checks.
        /// </summary>
        public static readonly int AutoSaveFilesToKeepDefault = 10;
        private int _autoSaveFilesToKeep = AutoSaveFilesToKeepDefault;

        public int AutoSaveFilesToKeep
        {
            get => _autoSaveFilesToKeep;
            set => Set(() => AutoSaveFilesToKeep, ref _autoSaveFilesToKeep, value);
        }

        /// <summary>
        /// DateTime.MinValue is earlier than any real date, so a fresh settings object's last purge
        /// compares as older than any timestamp.
        /// </summary>
        public static readonly DateTime AutoSaveLastPurgeDateDefault = DateTime.MinValue;
        private DateTime _autoSaveLastPurgeDate = AutoSaveLastPurgeDateDefault;

        public DateTime AutoSaveLastPurgeDate
        {
            get => _autoSaveLastPurgeDate;
            set => Set(() => AutoSaveLastPurgeDate, ref _autoSaveLastPurgeDate, value);
        }

        /// <summary>
        /// Days an auto-saved file is kept.
        /// </summary>
        public static readonly int AutoSaveOldestToKeepDefault = 30;
        private int _autoSaveOldestToKeep = AutoSaveOldestToKeepDefault;

        public int AutoSaveOldestToKeep
        {
            get => _autoSaveOldestToKeep;
            set => Set(() => AutoSaveOldestToKeep, ref _autoSaveOldestToKeep, value);
        }

        /// <summary>
        /// Raised from the AutoSaveInterval setter only; handlers read the new interval from the
        /// property.
        /// </summary>
        public event EventHandler AutoSaveIntervalChanged;

        public event EventHandler AutoSaveFolderChanged;

        #endregion

        #region Child Settings

        /// <summary>
        /// These children follow the same pattern as the presentation ones: default object,
        /// null-safe getter, setter through Set. PermissionSettings, DebugSettings and
        /// VisionSystemSettings get this instance as SettingsSource in
        /// AssignPresentationSettingsSources; DataCollectionSettings, ProjectorSettings and
        /// PrintSettings are not pointed at it.
        /// </summary>
        private DataCollectionSettings _dataCollectionSettings = new DataCollectionSettings();

        public DataCollectionSettings DataCollectionSettings
        {
            get => _dataCollectionSettings ?? (_dataCollectionSettings = new DataCollectionSettings());
            set => Set(() => DataCollectionSettings, ref _dataCollectionSettings, value);
        }

        private PermissionSettings _permissionSettings = new PermissionSettings();

        public PermissionSettings PermissionSettings
        {
            get => _permissionSettings ?? (_permissionSettings = new PermissionSettings());
            set => Set(() => PermissionSettings, ref _permissionSettings, value);
        }

        private DebugSettings _debugSettings = new DebugSettings();

        public DebugSettings DebugSettings
        {
            get => _debugSettings ?? (_debugSettings = new DebugSettings());
            set => Set(() => DebugSettings, ref _debugSettings, value);
        }

        private ProjectorSettings _projectorSettings = new ProjectorSettings();

        public ProjectorSettings ProjectorSettings
        {
            get => _projectorSettings ?? (_projectorSettings = new ProjectorSettings());
            set => Set(() => ProjectorSettings, ref _projectorSettings, value);
        }

        private VisionSystemSettings _visionSystemSettings = new VisionSystemSettings();

        public VisionSystemSettings VisionSystemSettings
        {
            get => _visionSystemSettings ?? (_visionSystemSettings = new VisionSystemSettings());
            set => Set(() => VisionSystemSettings, ref _visionSystemSettings, value);
        }

        private PrintSettings _printSettings = new PrintSettings();

        public PrintSettings PrintSettings
        {
            get => _printSettings ?? (_printSettings = new PrintSettings());
            set => Set(() => PrintSettings, ref _printSettings, value);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// The version written to the root of the file.
        /// </summary>
        public static readonly int CurrentVersion = 1;

        /// <summary>
        /// Value-type and string elements take the default value itself, are read with the
        /// AtomicReader method matching the field's type and written with BuildAsIs. Every element
        /// here has a single version 1 entry, matching CurrentVersion.
        /// </summary>
        public static readonly AtomicElement<bool> HideUnlockDialogElement = new AtomicElement<bool>(nameof(_hideUnlockDialog), HideUnlockDialogDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.HideUnlockDialog, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Enum settings pass ReadAsEnum closed over their own enum type.
        /// </summary>
        public static readonly AtomicElement<UpdateQueryFrequency> UpdateQueryFrequencySettingElement = new AtomicElement<UpdateQueryFrequency>(nameof(_updateQueryFrequencySetting), UpdateQueryFrequencyDefault,
            new AtomicVersion<UpdateQueryFrequency>(1, AppSettingsXml.Constants.V0001.UpdateQueryFrequencySetting, AtomicReader.ReadAsEnum<UpdateQueryFrequency>, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> ShowMemoryWarningDialogElement = new AtomicElement<bool>(nameof(_showMemoryWarningDialog), ShowMemoryWarningDialogDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.ShowMemoryWarningDialog, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> ShowScaposUpgradeWarningElement = new AtomicElement<bool>(nameof(_showScaposUpgradeWarning), ShowScaposUpgradeWarningDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.ShowScaposUpgradeWarning, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> ShowEditTemplatePatternWarningElement = new AtomicElement<bool>(nameof(_showEditTemplatePatternWarning), ShowEditTemplatePatternWarningDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.ShowEditTemplatePatternWarning, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> ShowPatternEditorCancelConfirmationElement = new AtomicElement<bool>(nameof(_showPatternEditorCancelConfirmation), ShowPatternEditorCancelConfirmationDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.ShowPatternEditorCancelConfirmation, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> ShowPatternEditorSaveChangesConfirmationElement = new AtomicElement<bool>(nameof(_showPatternEditorSaveChangesConfirmation), ShowPatternEditorSaveChangesConfirmationDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.ShowPatternEditorSaveChangesConfirmation, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> ShowProjectRecoveryResultsDialogElement = new AtomicElement<bool>(nameof(_showProjectRecoveryResultsDialog), ShowProjectRecoveryResultsDialogDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.ShowProjectRecoveryResultsDialog, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> ShowRemovePatternsDialogElement = new AtomicElement<bool>(nameof(_showRemovePatternsDialog), ShowRemovePatternsDialogDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.ShowRemovePatternsDialog, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<string> DefaultOpenInitialDirectoryElement = new AtomicElement<string>(nameof(_defaultOpenInitialDirectory), DefaultOpenInitialDirectoryDefault,
            new AtomicVersion<string>(1, AppSettingsXml.Constants.V0001.DefaultOpenInitialDirectory, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<string> DefaultSaveInitialDirectoryElement = new AtomicElement<string>(nameof(_defaultSaveInitialDirectory), DefaultSaveInitialDirectoryDefault,
            new AtomicVersion<string>(1, AppSettingsXml.Constants.V0001.DefaultSaveInitialDirectory, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// ReadAsInteger is the same reader Load calls for the version attribute, here passed as a
        /// method group.
        /// </summary>
        public static readonly AtomicElement<int> OpenFileFilterElement = new AtomicElement<int>(nameof(_openFileFilter), OpenFileFilterDefault,
            new AtomicVersion<int>(1, AppSettingsXml.Constants.V0001.OpenFileFilter, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<int> ImportFileFilterElement = new AtomicElement<int>(nameof(_importFileFilter), ImportFileFilterDefault,
            new AtomicVersion<int>(1, AppSettingsXml.Constants.V0001.ImportFileFilter, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<int> OpenCadShotFileFilterElement = new AtomicElement<int>(nameof(_openCadShotFileFilter), OpenCadShotFileFilterDefault,
            new AtomicVersion<int>(1, AppSettingsXml.Constants.V0001.OpenCadShotFileFilter, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> WatchOpenFilesElement = new AtomicElement<bool>(nameof(_watchOpenFiles), WatchOpenFilesDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.WatchOpenFiles, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<MdiKind> MdiKindElement = new AtomicElement<MdiKind>(nameof(_mdiKind), MdiKindDefault,
            new AtomicVersion<MdiKind>(1, AppSettingsXml.Constants.V0001.MdiKind, AtomicReader.ReadAsEnum<MdiKind>, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<Guid> SelectedPlotterElement = new AtomicElement<Guid>(nameof(_selectedPlotter), SelectedPlotterDefault,
            new AtomicVersion<Guid>(1, AppSettingsXml.Constants.V0001.SelectedPlotter, AtomicReader.ReadAsGuid, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> EnableJobDataFilesElement = new AtomicElement<bool>(nameof(_enableJobDataFiles), EnableJobDataFilesDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.EnableJobDataFiles, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// The folder defaults are computed properties, so they are passed as lambdas rather than
        /// evaluated once when this static field is initialised.
        /// </summary>
        public static readonly AtomicElement<string> JobDataFilesFolderElement = new AtomicElement<string>(nameof(_jobDataFilesFolder), () => JobDataFilesFolderDefault,
            new AtomicVersion<string>(1, AppSettingsXml.Constants.V0001.JobDataFilesFolder, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// The dictionary and list elements also take a lambda, since their defaults build a new
        /// collection on each read; the dictionary is read with ReadAsDictionary and written with
        /// BuildAsIs.
        /// </summary>
        public static readonly AtomicElement<Dictionary<string, string>> FileExtensionOptimizationConfigurationsElement = new AtomicElement<Dictionary<string, string>>(nameof(_fileExtensionOptimizationConfigurations), () => FileExtensionOptimizationConfigurationsDefault,
            new AtomicVersion<Dictionary<string, string>>(1, AppSettingsXml.Constants.V0001.FileExtensionOptimizationConfigurations, AtomicReader.ReadAsDictionary, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<string> MaterialLibraryServerNameElement = new AtomicElement<string>(nameof(_materialLibraryServerName), MaterialLibraryServerNameDefault,
            new AtomicVersion<string>(1, AppSettingsXml.Constants.V0001.MaterialLibraryServerName, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// The server list is read entry by entry through NamedPipeServerNameItemXml's BuildList
        /// and written with BuildFromList.
        /// </summary>
        public static readonly AtomicElement<List<NamedPipeServerNameItem>> MaterialLibraryServerNamesElement = new AtomicElement<List<NamedPipeServerNameItem>>(nameof(_materialLibraryServerNames), () => MaterialLibraryServerNamesDefault,
            new AtomicVersion<List<NamedPipeServerNameItem>>(1, AppSettingsXml.Constants.V0001.MaterialLibraryServerNames, NamedPipeServerNameItemXml.ObjectBuilder.BuildList, NamedPipeServerNameItemXml.ElementBuilder.BuildFromList));

        /// <summary>
        /// The reader has to match the field's type: a float field uses ReadAsFloat, while
        /// AutoSaveInterval, a double, uses ReadAsDouble.
        /// </summary>
        public static readonly AtomicElement<float> ZoomFactorElement = new AtomicElement<float>(nameof(_zoomFactor), ZoomFactorDefault,
            new AtomicVersion<float>(1, AppSettingsXml.Constants.V0001.ZoomFactor, AtomicReader.ReadAsFloat, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> InvertZoomDirectionElement = new AtomicElement<bool>(nameof(_invertZoomDirection), InvertZoomDirectionDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.InvertZoomDirection, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> ShowPatternLabelsElement = new AtomicElement<bool>(nameof(_showPatternLabels), ShowPatternLabelsDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.ShowPatternLabels, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> ShowPatternTooltipsElement = new AtomicElement<bool>(nameof(_showPatternTooltips), ShowPatternTooltipsDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.ShowPatternTooltips, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> ShowPlacementGroupsElement = new AtomicElement<bool>(nameof(_showPlacementGroups), ShowPlacementGroupsDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.ShowPlacementGroups, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> ShowNestEditorRulersElement = new AtomicElement<bool>(nameof(_showNestEditorRulers), ShowNestEditorRulersDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.ShowNestEditorRulers, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<RendererOption> SelectedRendererOptionElement = new AtomicElement<RendererOption>(nameof(_selectedRendererOption), SelectedRendererOptionDefault,
            new AtomicVersion<RendererOption>(1, AppSettingsXml.Constants.V0001.SelectedRendererOption, AtomicReader.ReadAsEnum<RendererOption>, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> EnableGeometrySmoothingElement = new AtomicElement<bool>(nameof(_enableGeometrySmoothing), EnableGeometrySmoothingDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.EnableGeometrySmoothing, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> EnableFillOutliningElement = new AtomicElement<bool>(nameof(_enableFillOutlining), EnableFillOutliningDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.EnableFillOutlining, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<NestEditorViewMode> NestEditorViewModeElement = new AtomicElement<NestEditorViewMode>(nameof(_nestEditorViewMode), NestEditorViewModeDefault,
            new AtomicVersion<NestEditorViewMode>(1, AppSettingsXml.Constants.V0001.NestEditorViewMode, AtomicReader.ReadAsEnum<NestEditorViewMode>, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> IsNestleElement = new AtomicElement<bool>(nameof(_isNestle), IsNestleDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.IsNestle, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> SnapCopiesToMaterialPatternHorizontalElement = new AtomicElement<bool>(nameof(_snapCopiesToMaterialPatternHorizontal), SnapCopiesToMaterialPatternHorizontalDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.SnapCopiesToMaterialPatternHorizontal, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> SnapCopiesToMaterialPatternVerticalElement = new AtomicElement<bool>(nameof(_snapCopiesToMaterialPatternVertical), SnapCopiesToMaterialPatternVerticalDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.SnapCopiesToMaterialPatternVertical, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> EnableAutoSaveElement = new AtomicElement<bool>(nameof(_enableAutoSave), EnableAutoSaveDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.EnableAutoSave, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<double> AutoSaveIntervalElement = new AtomicElement<double>(nameof(_autoSaveInterval), AutoSaveIntervalDefault,
            new AtomicVersion<double>(1, AppSettingsXml.Constants.V0001.AutoSaveInterval, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<string> AutoSaveFolderElement = new AtomicElement<string>(nameof(_autoSaveFolder), () => AutoSaveFolderDefault,
            new AtomicVersion<string>(1, AppSettingsXml.Constants.V0001.AutoSaveFolder, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<int> AutoSaveFilesToKeepElement = new AtomicElement<int>(nameof(_autoSaveFilesToKeep), AutoSaveFilesToKeepDefault,
            new AtomicVersion<int>(1, AppSettingsXml.Constants.V0001.AutoSaveFilesToKeep, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// The last purge date is read with ReadAsDateTime, and its element carries
        /// DateTime.MinValue as the default.
        /// </summary>
        public static readonly AtomicElement<DateTime> AutoSaveLastPurgeDateElement = new AtomicElement<DateTime>(nameof(_autoSaveLastPurgeDate), AutoSaveLastPurgeDateDefault,
            new AtomicVersion<DateTime>(1, AppSettingsXml.Constants.V0001.AutoSaveLastPurgeDate, AtomicReader.ReadAsDateTime, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<int> AutoSaveOldestToKeepElement = new AtomicElement<int>(nameof(_autoSaveOldestToKeep), AutoSaveOldestToKeepDefault,
            new AtomicVersion<int>(1, AppSettingsXml.Constants.V0001.AutoSaveOldestToKeep, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Child settings pass a factory for a new default object and use the reader and builder of
        /// their own XML class.
        /// </summary>
        public static readonly AtomicElement<DataCollectionSettings> DataCollectionSettingsElement = new AtomicElement<DataCollectionSettings>(nameof(_dataCollectionSettings), () => new DataCollectionSettings(),
            new AtomicVersion<DataCollectionSettings>(1, AppSettingsXml.Constants.V0001.DataCollectionSettings, DataCollectionSettingsXml.Reader.BuildObject, DataCollectionSettingsXml.Builder.BuildElement));

        public static readonly AtomicElement<PermissionSettings> PermissionSettingsElement = new AtomicElement<PermissionSettings>(nameof(_permissionSettings), () => new PermissionSettings(),
            new AtomicVersion<PermissionSettings>(1, AppSettingsXml.Constants.V0001.PermissionSettings, PermissionSettingsXml.ObjectBuilder.BuildObject, PermissionSettingsXml.ElementBuilder.BuildElement));

        public static readonly AtomicElement<DebugSettings> DebugSettingsElement = new AtomicElement<DebugSettings>(nameof(_debugSettings), () => new DebugSettings(),
            new AtomicVersion<DebugSettings>(1, AppSettingsXml.Constants.V0001.DebugSettings, DebugSettingsXml.Reader.BuildObject, DebugSettingsXml.Builder.BuildElement));

        public static readonly AtomicElement<ProjectorSettings> ProjectorSettingsElement = new AtomicElement<ProjectorSettings>(nameof(_projectorSettings), () => new ProjectorSettings(),
            new AtomicVersion<ProjectorSettings>(1, AppSettingsXml.Constants.V0001.ProjectorSettings, ProjectorSettingsXml.Reader.BuildObject, ProjectorSettingsXml.Builder.BuildElement));

        public static readonly AtomicElement<VisionSystemSettings> VisionSystemSettingsElement = new AtomicElement<VisionSystemSettings>(nameof(_visionSystemSettings), () => new VisionSystemSettings(),
            new AtomicVersion<VisionSystemSettings>(1, AppSettingsXml.Constants.V0001.VisionSystemSettings, VisionSystemSettingsXml.Reader.BuildObject, VisionSystemSettingsXml.Builder.BuildElement));

        /// <summary>
        /// A new child setting needs an element here alongside its backing field and property,
        /// following the same pattern as these.
        /// </summary>
        public static readonly AtomicElement<PrintSettings> PrintSettingsElement = new AtomicElement<PrintSettings>(nameof(_printSettings), () => new PrintSettings(),
            new AtomicVersion<PrintSettings>(1, AppSettingsXml.Constants.V0001.PrintSettings, PrintSettingsXml.Reader.BuildObject, PrintSettingsXml.Builder.BuildElement));

        #endregion
    }
}
