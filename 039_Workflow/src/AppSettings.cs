/*
 * Keeps the application's user settings in one object that raises change notifications, and reads
 * and writes them as an XML file beside the application, with one cached instance handed out
 * through Default. Load checks that the file exists, reads the version attribute on the root
 * element, has AppSettingsXmlReader build the object, and makes that object's unit converters the
 * current ones. It may also rewrite the file when the UI culture has an override, and it gathers
 * problems in an error record that is written to a log file. Each setting pairs a backing field
 * with a property whose setter goes through the base Set, and most settings also have a static
 * default and a static AtomicElement descriptor. The descriptor names the field, gives its
 * default, and gives its version-1 XML reader and builder. Reload and Reset copy another
 * instance's values into this one, and the public Save methods always serialize the cached
 * Default.
 */
using Quaneren.Common.UI;
using Quaneren.Common.UI.Updates;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Nesting.Settings;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Themes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using Unity;
using Workflow.Composition;
using Workflow.ProductCreate;
using Workflow.ProductPackaging;
using Workflow.ProductPackaging.Grouping;
using Workflow.ProductPackaging.Nesting;
using LengthUnits = Quaneren.Core.LengthUnits;

namespace Workflow
{
    /// <summary>
    /// Class for handling user settings that persist between sessions.
    /// </summary>
    [AtomicInstance]
    [Obfuscation(Exclude = true)] // this is read by reflection
    public class AppSettings : UiSettingsBase, IPresentationSettingsSource, IPresentationUnitSettings, IUnitSettings,
        IAlignmentManager, INestDefaults, IThemeSettings, IUpdateQuerySettings
    {
        #region Object Coordination
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AppSettings"/> class.
        /// </summary>
        public AppSettings()
        {
            // Runs after the field initializers, so the autonest settings field already holds a
            // fresh object at this point. Every construction runs this line, including the
            // throwaway instance that Reset builds and the fallback instances that Load returns.
            // Each one makes itself the SettingsSource reached through the AutonestSettings
            // member.
            AutonestSettings.SettingsSource = this;
        }
        #endregion // Constructors


        #region File Locations

        /// <summary>
        /// Name of the file to store user settings.
        /// </summary>
        public const string DefaultFileName = "user.settings";

        /// <summary>
        /// Default file location of the user settings file.
        /// </summary>
        public static string DefaultFileLocation
        {
            // Built again on each read from the application path. Default, Reload and the
            // parameterless Save all find the settings file through this property.
            get { return Path.Combine(ApplicationContainer.ApplicationPath, DefaultFileName); }
        }

        /// <summary>
        /// Default location of the log file for settings if anything goes wrong.
        /// </summary>
        public static string DefaultLogFileLocation
        {
            // Adds ".log" to the full settings file name, so the log is user.settings.log in the
            // same folder. Load writes its error record here each time it gets past the
            // file-existence check.
            get { return Path.Combine(ApplicationContainer.ApplicationPath, DefaultFileName + ".log"); }
        }
        #endregion // File Locations
        #endregion // Object Coordination


        #region Serialization
        #region Obtaining Settings

        /// <summary>
        /// Cache behind Default. It stays null until Default is first read, and the static
        /// Save(string) relies on that null to skip writing when no settings were ever loaded.
        /// </summary>
        private static AppSettings _default;

        /// <summary>
        /// Static default instance.
        /// </summary>
        public static AppSettings Default
        {
            // The first read loads the default file and keeps the result, and later reads return
            // the same object. If Load throws, for example on an I/O error, nothing is cached and
            // the next read tries again.
            get { return _default ?? (_default = Load(DefaultFileLocation)); }
        }

        /// <summary>
        /// Loads a new instance of the app settings object from the specified file.
        /// </summary>
        public static AppSettings Load(string fileName)
        {
            // A missing file is not treated as an error. Defaults are returned before the try
            // block, so no log file is written and the current unit converters are left as they
            // were.
            if (!File.Exists(fileName))
                return new AppSettings();

            // Assigned only on the full success path. Every other path inside the try either
            // returns a default instance or throws, which is what lets the final return compile.
            AppSettings appSettings;
            // Collects the problems found while reading, including those reported by the version
            // reader and the object builder it is passed to. The finally block writes it to the
            // log.
            var errorRecord = new AtomicErrorRecord();
            try
            {
                // An I/O failure throws out of Load, and a malformed file gives defaults. The
                // finally block still writes the log in both cases.
                var document = XDocument.Load(fileName);
                // A document with no root element gives a default instance. The return is inside
                // the try, so the finally block still writes this message to the log.
                if (document.Root == null)
                {
                    errorRecord.Add("Missing root element.");
                    return new AppSettings();
                }

                // The version is an attribute on the root element. Without it the file counts as
                // unreadable: defaults are returned and the reason is logged.
                var versionAttribute = document.Root.Attribute(AppSettingsXmlConstants.Version);
                if (versionAttribute == null)
                {
                    errorRecord.Add("Missing version attribute on application settings.");
                    return new AppSettings();
                }

                // Parses the attribute text as an integer. The reader gets CurrentVersion, through
                // a delegate, as the fallback value, and gets the error record for reporting. Save
                // passes CurrentVersion, which is 1, to the builder.
                var version = AtomicReader.ReadAsInteger(versionAttribute.Value, () => CurrentVersion, errorRecord);
                // Builds the settings object from the root element for the parsed version.
                // Problems go into the same error record that the finally block writes out.
                appSettings = AppSettingsXmlReader.BuildObject(document.Root, version, errorRecord);
                // Makes the loaded instance's length, angle and area converters the current
                // converters for the whole process. This happens only on this success path, so
                // each early return of defaults leaves the previous converters in place.
                LengthUnitsConverter.CurrentConverter = appSettings.LengthConverter;
                AngleUnitsConverter.CurrentConverter = appSettings.AngleConverter;
                AreaUnitsConverter.CurrentConverter = appSettings.AreaConverter;
                // Asks the base class for the UI culture that should be in effect, given the
                // application path and the culture read from the file.
                var correctUiCulture = UiSettingsBase.CheckForUiCultureOverride(
                    ApplicationContainer.ApplicationPath, appSettings.UiCulture, true);
                // The comparison is ordinal, so any difference in text or case counts. For
                // example, a file holding "en-us" and a result of "en-US" triggers the rewrite
                // below.
                if (!correctUiCulture.Equals(appSettings.UiCulture, StringComparison.Ordinal))
                {
                    // The nested try stops a failed write from discarding settings that were read
                    // successfully. The failure is only logged and the loaded object is still
                    // returned.
                    try
                    {
                        // The corrected culture is set on the loaded object first, so the file
                        // written next already contains it and the next Load finds no mismatch.
                        appSettings.UiCulture = correctUiCulture;
                        // Uses the private overload, which serializes the object it is given.
                        // During the first read of Default the cache is still null, so the public
                        // Save(string) would write nothing.
                        Save(fileName, appSettings);
                    }
                    catch (Exception ex)
                    {
                        // Logs the exception message through the format placeholder, and the load
                        // carries on.
                        errorRecord.Add("Error Saving {0}", ex.Message);
                    }
                }
            }
            catch (System.Xml.XmlException ex)
            {
                // Only XmlException is turned into defaults here. Its message goes to the log, and
                // any other exception type leaves Load after the finally block runs.
                errorRecord.Add("Failed reading the settings: {0}", ex.Message);
                return new AppSettings();
            }
            finally
            {
                // Runs on every path inside the try, including the early returns and any exception
                // leaving Load. It writes the collected entries together with the product version.
                errorRecord.WriteToFile(DefaultLogFileLocation, ApplicationContainer.Help.AboutProduct.Version);
            }

            // Reached only after the version was read and the object was built, and after any
            // culture correction was saved or logged.
            return appSettings;
        }
        
        /// <summary>
        /// Copies another instance's values into this object instead of replacing it, so everything
        /// that holds this reference, including the cached Default, sees the new values.
        /// </summary>
        private void CopyFrom(AppSettings settings)
        {
            // AtomicReflectionUtilities decides which members are copied. Values flow from the
            // argument into this instance.
            AtomicReflectionUtilities.CopyFrom(settings, this);
            // A single notification is raised once the whole copy is done.
            RaisePropertyChanged();
        }

        /// <summary>
        /// Reloads settings from file. Allos you to make changes and then revert if you do not like the consequences.
        /// </summary>
        public void Reload()
        {
            // Reads the default file again and copies it over the current values, which discards
            // edits that were not saved. If the file does not exist, this ends up the same as
            // Reset. The load can also rewrite the file when the UI culture has an override.
            CopyFrom(Load(DefaultFileLocation));
        }

        /// <summary>
        /// Resets (to default) settings that we choose to persist to the settings file.
        /// </summary>
        public void Reset()
        {
            // Copies a newly constructed instance over this one. The file is not touched until
            // Save is called, so a Reload after a Reset still brings back the stored values.
            CopyFrom(new AppSettings());
        }
        #endregion // Obtaining Settings


        #region Saving Settings

        /// <summary>
        /// Serializes exactly the object it is given and lets any exception reach the caller. Load,
        /// the one caller here, catches that exception itself and logs it.
        /// </summary>
        private static void Save(string fileName, AppSettings settings)
        {
            // Builds the root element named by AppSettingsXmlConstants.Root from the settings
            // object and tags it with CurrentVersion. The next Load therefore reads it with the
            // version-1 descriptors.
            var settingsElement = AppSettingsXmlBuilder.BuildElement(AppSettingsXmlConstants.Root, settings, CurrentVersion);
            var document = new XDocument(settingsElement);
            // Overwrites the whole file at once. Nothing already on disk is merged in.
            document.Save(fileName);
        }

        /// <summary>
        /// Saves the settings to the specified file name.
        /// </summary>
        /// <param name="fileName">Name of the file to save to.</param>
        public static void Save(string fileName)
        {
            // Errors are shown to the user and not rethrown, so callers cannot tell from this
            // method whether the write succeeded.
            try
            {
                // If Default was never read, nothing has been loaded, and the file is left as it
                // is instead of being overwritten with defaults.
                if (_default != null)
                {
                    // Serializes the cached Default, not the instance that started the save.
                    // Default is known to be non-null here, so reading it does not start a load.
                    var settingsElement = AppSettingsXmlBuilder.BuildElement(
                        AppSettingsXmlConstants.Root, Default, CurrentVersion);
                    var document = new XDocument(settingsElement);
                    // Writes to the path that was passed in, which can differ from the default
                    // location.
                    document.Save(fileName);
                }
            }
            catch (Exception ex)
            {
                // Shows only the exception message, and nothing is added to the settings log file.
                UniformMessageBox.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Saves the settings to the settings file.
        /// </summary>
        public void Save()
        {
            // Writes the cached Default to the default location, whichever instance this is called
            // on. An instance taken straight from Load is written only if it is that cached
            // object.
            Save(DefaultFileLocation);
        }
        #endregion // Saving Settings
        #endregion // Serialization


        #region Events

        /// <summary>
        /// Event thrown when settings are modified. Not triggered by any single setting, but by externally
        /// triggered changes.
        /// </summary>
        public event EventHandler SettingsChanged;


        /// <summary>
        /// Fires a <see cref="SettingsChanged"/> event.
        /// </summary>
        public void OnSettingsChanged()
        {
            // The delegate is copied first, so an unsubscribe on another thread between the null
            // check and the call cannot leave a null delegate to invoke.
            var handler = SettingsChanged;
            // Having no subscribers is a normal case and does nothing.
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        #endregion // Events
        #region Settings

        /// <summary>
        /// Raises a general change notification first and then hands the unit change to the base
        /// class, so listeners hear about it before the base handler runs.
        /// </summary>
        protected override void OnLengthUnitsChanged(LengthUnits oldUnits, LengthUnits newUnits)
        {
            // Called with no property name, so the notification names no single property.
            RaisePropertyChanged();
            base.OnLengthUnitsChanged(oldUnits, newUnits);
        }

        #region IPresentationSettingsSource Implementation

        /// <summary>
        /// Resolved from the application container on every read and never cached. Unity throws if
        /// no IToolCollectionSource can be resolved.
        /// </summary>
        public ToolCollection ToolCollection
        {
            get { return ApplicationContainer.Default.Resolve<IToolCollectionSource>().GetToolCollection(); }
        }

        /// <summary>
        /// A fixed value with no backing field and no setter, so it can neither be configured nor
        /// saved.
        /// </summary>
        public bool InvertZoomDirection
        {
            get { return false; }
        }

        /// <summary>
        /// Always 0. Callers going through IPresentationSettingsSource get this constant, not a
        /// stored zoom factor.
        /// </summary>
        public float ZoomFactor
        {
            get { return 0; }
        }

        /// <summary>
        /// Always null, like the editor, pattern editor, plotting and printed graphics settings
        /// below. Code reading these through the interface gets null every time.
        /// </summary>
        public IProjectSettingsSource ProjectSettings
        {
            get { return null; }
        }

        public IEditorSettings EditorSettings
        {
            get { return null; }
        }

        public IEditorSettings PatternEditorSettings
        {
            get { return null; }
        }

        public IPlottingSettings PlottingSettings
        {
            get { return null; }
        }

        public IPrintedGraphicsSettings PrintedGraphicsSettings
        {
            get { return null; }
        }
        #endregion // IPresentationSettingsSource Implementation
        #region General Settings
        #region HideUnlockDialog

        /// <summary>
        /// Default value for the <see cref="AppSettings.HideUnlockDialog"/> property.
        /// </summary>
        public const bool HideUnlockDialogDefault = false;

        /// <summary>
        /// Starts as false, which equals HideUnlockDialogDefault. The field is not initialized from
        /// that constant, so the two match only because false is the type's default.
        /// </summary>
        private bool _hideUnlockDialog;

        /// <summary>
        /// Gets/sets whether the unlock dialog should be hidden.
        /// </summary>
        public bool HideUnlockDialog
        {
            get { return _hideUnlockDialog; }
            // Every setter in this class writes through the base class Set, passing a lambda that
            // names the property, a reference to the backing field, and the new value.
            set { Set(() => HideUnlockDialog, ref _hideUnlockDialog, value); }
        }
        #endregion // HideUnlockDialog
        #region UpdateQueryFrequencySetting

        /// <summary>
        /// Default value for the <see cref="AppSettings.UpdateQueryFrequencySetting"/> property.
        /// </summary>
        public const UpdateQueryFrequency UpdateQueryFrequencyDefault = UpdateQueryFrequency.Weekly;

        /// <summary>
        /// Initialized with the literal Weekly instead of UpdateQueryFrequencyDefault, so changing
        /// one of the two means changing the other as well.
        /// </summary>
        private UpdateQueryFrequency _updateQueryFrequencySetting = UpdateQueryFrequency.Weekly;

        /// <summary>
        /// Gets/sets the frequency that the software should automatically query for updates.
        /// </summary>
        public UpdateQueryFrequency UpdateQueryFrequencySetting
        {
            get { return _updateQueryFrequencySetting; }
            set { Set(() => UpdateQueryFrequencySetting, ref _updateQueryFrequencySetting, value); }
        }
        #endregion // UpdateQueryFrequencySetting
        #region ColumnConfigurationName

        /// <summary>
        /// Starts null on a new instance, while the descriptor's default is an empty string. A
        /// reset instance therefore holds null, while a loaded one may hold an empty string.
        /// </summary>
        private string _columnConfigurationName;

        /// <summary>
        /// Gets/sets the Name of the column configuration or view last used.
        /// </summary>
        public string ColumnConfigurationName
        {
            get { return _columnConfigurationName; }
            set { Set(() => ColumnConfigurationName, ref _columnConfigurationName, value); }
        }
        #endregion // ColumnConfigurationName
        #region ShowLoadWorkflowEnvironmentButton

        /// <summary>
        /// Default value for the <see cref="AppSettings.ShowLoadWorkflowEnvironmentButton"/> property.
        /// </summary>
        public const bool ShowLoadWorkflowEnvironmentButtonDefault = false;

        /// <summary>
        /// False by the language default, which matches ShowLoadWorkflowEnvironmentButtonDefault.
        /// </summary>
        private bool _showLoadWorkflowEnvironmentButton;

        /// <summary>
        /// Gets/sets whether a button should be displayed for loading workflow environment files.
        /// </summary>
        public bool ShowLoadWorkflowEnvironmentButton
        {
            get { return _showLoadWorkflowEnvironmentButton; }
            set { Set(() => ShowLoadWorkflowEnvironmentButton, ref _showLoadWorkflowEnvironmentButton, value); }
        }
        #endregion // ShowLoadWorkflowEnvironmentButton
        #region DestinationRootFolder

        /// <summary>
        /// Default value for the <see cref="AppSettings.DestinationRootFolder"/> property.
        /// </summary>
        public const string DestinationRootFolderDefault = "";

        /// <summary>
        /// Empty by default. This class never checks whether the path exists or is valid.
        /// </summary>
        private string _destinationRootFolder = DestinationRootFolderDefault;

        /// <summary>
        /// Gets/sets the folder where orders will be moved to after they are completed.
        /// </summary>
        public string DestinationRootFolder
        {
            get { return _destinationRootFolder; }
            set { Set(() => DestinationRootFolder, ref _destinationRootFolder, value); }
        }
        #endregion // DestinationRootFolder
        #endregion // General Settings
        #region Nest Settings
        #region AutonestSettings

        /// <summary>
        /// Default value for the <see cref="AppSettings.AutonestSettings"/> property.
        /// </summary>
        public static AutonestSettings AutonestSettingsDefault
        {
            // Returns a new object on each read, so no two instances share an autonest settings
            // object through this default.
            get { return new AutonestSettings(); }
        }

        /// <summary>
        /// Each AppSettings instance gets its own object from the static property above.
        /// </summary>
        private AutonestSettings _autonestSettings = AutonestSettingsDefault;

        /// <summary>
        /// Gets/sets autonest settings.
        /// </summary>
        public AutonestSettings AutonestSettings
        {
            // The getter never returns null. If null has been stored, for example through the
            // setter, the next read replaces it with a new default object and keeps that one.
            get { return _autonestSettings ?? (_autonestSettings = AutonestSettingsDefault); }
            set { Set(() => AutonestSettings, ref _autonestSettings, value); }
        }
        #endregion // AutonestSettings
        #region ForgeSettings

        /// <summary>
        /// Unlike the autonest field, this starts as the single static ForgeSettingsDefault object.
        /// Every instance not yet given its own forge settings shares that object, so a change made
        /// through one of them is seen through all of them.
        /// </summary>
        private ForgeSettings _forgeSettings = ForgeSettingsDefault;

        /// <summary>
        /// Gets/sets the forge settings.
        /// </summary>
        public ForgeSettings ForgeSettings
        {
            get { return _forgeSettings; }
            set { Set(() => ForgeSettings, ref _forgeSettings, value); }
        }
        #endregion // ForgeSettings
        #region DefaultPlotterLength

        /// <summary>
        /// Starts at DefaultPlotterLengthDefault, which is 140.0. This class does not fix a unit
        /// for it.
        /// </summary>
        private double _defaultPlotterLength = DefaultPlotterLengthDefault;

        /// <summary>
        /// Gets/sets the default plotter length.
        /// </summary>
        public double DefaultPlotterLength
        {
            get { return _defaultPlotterLength; }
            set { Set(() => DefaultPlotterLength, ref _defaultPlotterLength, value); }
        }
        #endregion // DefaultPlotterLength

        #region AlignmentLayer

        /// <summary>
        /// Starts at 0, which AlignmentEnabled reports as alignment switched off.
        /// </summary>
        private int _alignmentLayer = AlignmentLayerDefault;

        /// <summary>
        /// Gets/sets which alignment layer is used when nesting.
        /// </summary>
        public int AlignmentLayer
        {
            get { return _alignmentLayer; }
            set 
            { 
                Set(() => AlignmentLayer, ref _alignmentLayer, value);
                // AlignmentEnabled is computed from this field and has no setter, so its change is
                // announced here, after the field has been written.
                RaisePropertyChanged(() => AlignmentEnabled);
            }
        }
        #endregion // AlignmentLayer
        #region AlignmentEnabled
        /// <summary>
        /// Gets whether alignment is enabled.
        /// </summary>
        public bool AlignmentEnabled
        {
            // Any nonzero layer counts as enabled: 0 gives false, and 2 or -1 give true.
            get { return _alignmentLayer != 0; }
        }
        #endregion // AlignmentEnabled

        #region CurrentAlignmentLayer
        /// <summary>
        /// Gets which alignment layer is used when nesting.
        /// </summary>
        public AlignmentLayer CurrentAlignmentLayer
        {
            // Looks up the layer object for the stored number through AlignmentManager on every
            // read. Nothing is cached here, and what comes back for an unknown number depends on
            // that method.
            get { return ProductPackaging.Nesting.AlignmentManager.GetAlignmentLayer(_alignmentLayer); }
        }
        #endregion // CurrentAlignmentLayer

        #region AlignmentDirection

        /// <summary>
        /// Horizontal for a new instance.
        /// </summary>
        private AlignmentDirection _alignmentDirection = AlignmentDirectionDefault;

        /// <summary>
        /// Gets/sets the default alignment direction during nesting.
        /// </summary>
        public AlignmentDirection AlignmentDirection
        {
            get { return _alignmentDirection; }
            set { Set(() => AlignmentDirection, ref _alignmentDirection, value); }
        }
        #endregion // AlignmentDirection

        #region SnapHorizontal

        /// <summary>
        /// Read by GetAutoNestingSnappingAxes, where true adds Axis.X to the result.
        /// </summary>
        private bool _snapHorizontal = SnapHorizontalDefault;

        /// <summary>
        /// Gets/sets whether horizontal snapping is enabled.
        /// </summary>
        public bool SnapHorizontal
        {
            get { return _snapHorizontal; }
            set { Set(() => SnapHorizontal, ref _snapHorizontal, value); }
        }
        #endregion // SnapHorizontal

        #region SnapVertical

        /// <summary>
        /// Read by GetAutoNestingSnappingAxes, where true adds Axis.Y to the result.
        /// </summary>
        private bool _snapVertical = SnapVerticalDefault;

        /// <summary>
        /// Gets/sets whether vertical snapping is enabled.
        /// </summary>
        public bool SnapVertical
        {
            get { return _snapVertical; }
            set { Set(() => SnapVertical, ref _snapVertical, value); }
        }
        #endregion // SnapVertical

        #region GetAutoNestingSnappingAxes
        /// <summary>
        /// Gets the axes we are snapping on.
        /// </summary>
        /// <returns></returns>
        public Axis GetAutoNestingSnappingAxes()
        {
            // This starts from the empty value of the Axis enum and adds one flag per enabled
            // direction. With both snaps on the result is X | Y; with both off
            // it stays empty.
            var axis = new Axis();
            if (SnapHorizontal)
                axis |= Axis.X;
            if (SnapVertical)
                axis |= Axis.Y;
            return axis;
        }
        #endregion // GetAutoNestingSnappingAxes
        #endregion // Nest Settings
        #region Process

        #region EnableAutonesting

        /// <summary>
        /// True for a new instance, from EnableAutonestingDefault.
        /// </summary>
        private bool _enableAutonesting = EnableAutonestingDefault;

        /// <summary>
        /// Gets/sets whether nested placement of products is enabled.
        /// </summary>
        public bool EnableAutonesting
        {
            get { return _enableAutonesting; }
            set { Set(() => EnableAutonesting, ref _enableAutonesting, value); }
        }
        #endregion // EnableAutonesting

        #region ProcessOrdersAutomatically

        /// <summary>
        /// True by default, so orders are processed without waiting for the user to batch them
        /// manually.
        /// </summary>
        private bool _processOrdersAutomatically = ProcessOrdersAutomaticallyDefault;

        /// <summary>
        /// Gets/sets whether jobs should be processed automatically, or defer until the user batches them
        /// manually.
        /// </summary>
        public bool ProcessOrdersAutomatically
        {
            get { return _processOrdersAutomatically; }
            set { Set(() => ProcessOrdersAutomatically, ref _processOrdersAutomatically, value); }
        }
        #endregion // ProcessOrdersAutomatically

        #region MoveOrdersToDestinationAutomatically

        /// <summary>
        /// False by default. The target folder comes from DestinationRootFolder, which starts
        /// empty.
        /// </summary>
        private bool _moveOrdersToDestinationAutomatically = MoveOrdersToDestinationAutomaticallyDefault;

        /// <summary>
        /// Gets/sets whether orders should be moved after processing.
        /// </summary>
        public bool MoveOrdersToDestinationAutomatically
        {
            get { return _moveOrdersToDestinationAutomatically; }
            set { Set(() => MoveOrdersToDestinationAutomatically, ref _moveOrdersToDestinationAutomatically, value); }
        }
        #endregion // MoveOrdersToDestinationAutomatically

        #region OpenCreatedFilesAutomatically

        /// <summary>
        /// False for a new instance.
        /// </summary>
        private bool _openCreatedFilesAutomatically = OpenCreatedFilesAutomaticallyDefault;

        /// <summary>
        /// Gets/sets whether open created files should be opened when finished.
        /// </summary>
        public bool OpenCreatedFilesAutomatically
        {
            get { return _openCreatedFilesAutomatically; }
            set { Set(() => OpenCreatedFilesAutomatically, ref _openCreatedFilesAutomatically, value); }
        }
        #endregion // OpenCreatedFilesAutomatically
        #region CreateProductLabelPattern

        /// <summary>
        /// True for a new instance.
        /// </summary>
        private bool _createProductLabelPattern = CreateProductLabelPatternDefault;

        /// <summary>
        /// Gets/sets whether to create the product label pattern during order processing.
        /// </summary>
        public bool CreateProductLabelPattern
        {
            get { return _createProductLabelPattern; }
            set { Set(() => CreateProductLabelPattern, ref _createProductLabelPattern, value); }
        }
        #endregion // CreateProductLabelPattern
        #endregion // Process
        #region General

        #region ShowNestingOptions

        /// <summary>
        /// True for a new instance.
        /// </summary>
        private bool _showNestingOptions = ShowNestingOptionsDefault;

        /// <summary>
        /// Gets/sets whether nesting options are shown on the UI.
        /// </summary>
        public bool ShowNestingOptions
        {
            get { return _showNestingOptions; }
            set { Set(() => ShowNestingOptions, ref _showNestingOptions, value); }
        }
        #endregion // ShowNestingOptions
        #region IncludeEnvironmentInDiagnosticFile

        /// <summary>
        /// False by default, which keeps the environment out of the diagnostics file unless the
        /// user asks for it.
        /// </summary>
        private bool _includeEnvironmentInDiagnosticFile = IncludeEnvironmentInDiagnosticFileDefault;

        /// <summary>
        /// Gets/sets whether the diagnostics file should include all the databases.
        /// </summary>
        /// <remarks>
        /// Since this can make for a very large zip file, it's an option.
        /// </remarks>
        public bool IncludeEnvironmentInDiagnosticFile
        {
            get { return _includeEnvironmentInDiagnosticFile; }
            set { Set(() => IncludeEnvironmentInDiagnosticFile, ref _includeEnvironmentInDiagnosticFile, value); }
        }
        #endregion // IncludeEnvironmentInDiagnosticFile
        #region IncludeMaterialLibraryInDiagnosticFile

        /// <summary>
        /// True by default, unlike the environment option above.
        /// </summary>
        private bool _includeMaterialLibraryInDiagnosticFile = IncludeMaterialLibraryInDiagnosticFileDefault;

        /// <summary>
        /// Gets/sets whether the diagnostics file should include the material library.
        /// </summary>
        /// <remarks>
        /// Since this can make for a very large zip file, it's an option.
        /// </remarks>
        public bool IncludeMaterialLibraryInDiagnosticFile
        {
            get { return _includeMaterialLibraryInDiagnosticFile; }
            set { Set(() => IncludeMaterialLibraryInDiagnosticFile, ref _includeMaterialLibraryInDiagnosticFile, value); }
        }
        #endregion // IncludeMaterialLibraryInDiagnosticFile
        #region DefaultTargetBiteSize

        /// <summary>
        /// Starts at 20.0. This class does not fix a unit for it.
        /// </summary>
        private double _defaultTargetBiteSize = DefaultTargetBiteSizeDefault;

        /// <summary>
        /// Gets/sets the default target bite size to use when converting to G-Code.
        /// </summary>
        public double DefaultTargetBiteSize
        {
            get { return _defaultTargetBiteSize; }
            set { Set(() => DefaultTargetBiteSize, ref _defaultTargetBiteSize, value); }
        }
        #endregion // DefaultTargetBiteSize

        #region PatternViewMode

        /// <summary>
        /// SmallImage by default, the same as NestViewMode.
        /// </summary>
        private FileEntryViewMode _patternViewMode = PatternViewModeDefault;

        /// <summary>
        /// Gets/sets the view mode of the available patterns.
        /// </summary>
        public FileEntryViewMode PatternViewMode
        {
            get { return _patternViewMode; }
            set
            {
                Set(() => PatternViewMode, ref _patternViewMode, value);
                // Raised after Set on every assignment, with EventArgs.Empty. The call does not
                // depend on what Set did, so writing the same value again still raises it.
                PatternViewModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised only by the PatternViewMode setter. Handlers read the new mode from the sender,
        /// because the event arguments carry nothing.
        /// </summary>
        public event EventHandler PatternViewModeChanged;

        #endregion // PatternViewMode

        #region NestViewMode

        private FileEntryViewMode _nestViewMode = NestViewModeDefault;

        /// <summary>
        /// Gets/sets the view mode of the available nests.
        /// </summary>
        public FileEntryViewMode NestViewMode
        {
            get { return _nestViewMode; }
            set
            {
                Set(() => NestViewMode, ref _nestViewMode, value);
                // As with the pattern view mode, raised after every assignment, including one that
                // stores an unchanged value.
                NestViewModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised only by the NestViewMode setter.
        /// </summary>
        public event EventHandler NestViewModeChanged;

        #endregion // NestViewMode
        #region MaterialLibraryServerNames

        /// <summary>
        /// Default for <see cref="AppSettings.MaterialLibraryServerNames"/> property.
        /// </summary>
        public static List<NamedPipeServerNameItem> MaterialLibraryServerNamesDefault
        {
            // Returns a new empty list on each read, so no two instances start with the same list
            // object.
            get { return new List<NamedPipeServerNameItem>(); }
        }

        /// <summary>
        /// Each instance starts with its own empty list.
        /// </summary>
        private List<NamedPipeServerNameItem> _materialLibraryServerNames = MaterialLibraryServerNamesDefault;

        /// <summary>
        /// Gets/sets names of the MaterialLibrarySericeWCF Router servers.
        /// </summary>
        public List<NamedPipeServerNameItem> MaterialLibraryServerNames
        {
            // Returns the live list. Adding or removing items changes the settings without going
            // through Set, so no property change is raised for that.
            get { return _materialLibraryServerNames; }
            set { Set(() => MaterialLibraryServerNames, ref _materialLibraryServerNames, value); }
        }

        /// <summary>
        /// Holds one server name, separate from the list above. A new instance starts with
        /// MaterialLibraryServerNameDefault.
        /// </summary>
        private string _materialLibraryServerName = MaterialLibraryServerNameDefault;

        /// <summary>
        /// Gets/sets the name of the MaterialLibrarySericeWCF Router Server.
        /// </summary>
        public string MaterialLibraryServerName
        {
            get { return _materialLibraryServerName; }
            set { Set(() => MaterialLibraryServerName, ref _materialLibraryServerName, value); }
        }

        /// <summary>
        /// True for a new instance.
        /// </summary>
        private bool _isTerminatingMaterialLibraryServer = IsTerminatingMaterialLibraryServerDefault;

        /// <summary>
        /// Gets/sets whether or not the server running the MaterialLibrarySericeWCF is being terminated.
        /// </summary>
        public bool IsTerminatingMaterialLibraryServer
        {
            get { return _isTerminatingMaterialLibraryServer; }
            set { Set(() => IsTerminatingMaterialLibraryServer, ref _isTerminatingMaterialLibraryServer, value); }
        }

        #endregion // MaterialLibraryServerName
        #endregion // General
        #region Layout
        #region ProjectFilesPanelGridWidth

        /// <summary>
        /// Each panel's width and unit are stored as two separate settings, which the descriptors
        /// below serialize as a double and an enum. GridLength is rebuilt from them on demand. The
        /// default of 1 with the Star unit makes the panel one equal share of its grid's star
        /// space.
        /// </summary>
        private double _projectFilesPanelGridWidth = ProjectFilesPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the width of the project files panel.
        /// </summary>
        public double ProjectFilesPanelGridWidth
        {
            get { return _projectFilesPanelGridWidth; }
            set { Set(() => ProjectFilesPanelGridWidth, ref _projectFilesPanelGridWidth, value); }
        }

        /// <summary>
        /// Star by default, so the width above is a proportional weight, not a number of pixels.
        /// </summary>
        private GridUnitType _projectFilesPanelGridUnitType = ProjectFilesPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the project files panel.
        /// </summary>
        public GridUnitType ProjectFilesPanelGridUnitType
        {
            get { return _projectFilesPanelGridUnitType; }
            set { Set(() => ProjectFilesPanelGridUnitType, ref _projectFilesPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the project files panel.
        /// </summary>
        public GridLength ProjectFilesPanelGridLength
        {
            // Rebuilt on every read. WPF's GridLength constructor rejects NaN and infinite values,
            // so a width like that read from the file makes this getter throw.
            get { return new GridLength(ProjectFilesPanelGridWidth, ProjectFilesPanelGridUnitType); }
            set
            {
                // The two halves are written one after the other, each through its own setter. A
                // listener reacting to the width change still sees the old unit, so going from 1*
                // to 300 pixels passes through 300*.
                ProjectFilesPanelGridWidth = value.Value;
                ProjectFilesPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // ProjectFilesPanelGridWidth

        #region PatternsPanelGridWidth

        /// <summary>
        /// Starts at one Star share. If the project files panel is also 1* in the same grid, each
        /// gets half of the star space.
        /// </summary>
        private double _patternsPanelGridWidth = PatternsPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the patterns panel.
        /// </summary>
        public double PatternsPanelGridWidth
        {
            get { return _patternsPanelGridWidth; }
            set { Set(() => PatternsPanelGridWidth, ref _patternsPanelGridWidth, value); }
        }

        private GridUnitType _patternsPanelGridUnitType = PatternsPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the patterns panel.
        /// </summary>
        public GridUnitType PatternsPanelGridUnitType
        {
            get { return _patternsPanelGridUnitType; }
            set { Set(() => PatternsPanelGridUnitType, ref _patternsPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the patterns panel.
        /// </summary>
        public GridLength PatternsPanelGridLength
        {
            // A new GridLength on each read, so a value held by a caller does not follow later
            // changes.
            get { return new GridLength(PatternsPanelGridWidth, PatternsPanelGridUnitType); }
            set
            {
                // Width first, then unit, as two separate Set calls, the same order as every other
                // panel.
                PatternsPanelGridWidth = value.Value;
                PatternsPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // PatternsPanelGridWidth

        #region MaterialsPanelGridWidth

        /// <summary>
        /// Starts at 1 with Star, like every other panel except the order history destination files
        /// panel.
        /// </summary>
        private double _materialsPanelGridWidth = MaterialsPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the materials panel.
        /// </summary>
        public double MaterialsPanelGridWidth
        {
            get { return _materialsPanelGridWidth; }
            set { Set(() => MaterialsPanelGridWidth, ref _materialsPanelGridWidth, value); }
        }

        private GridUnitType _materialsPanelGridUnitType = MaterialsPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the materials panel.
        /// </summary>
        public GridUnitType MaterialsPanelGridUnitType
        {
            get { return _materialsPanelGridUnitType; }
            set { Set(() => MaterialsPanelGridUnitType, ref _materialsPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the materials panel.
        /// </summary>
        public GridLength MaterialsPanelGridLength
        {
            // Combines the two stored values, so a stored 2 with Star reads back as 2*.
            get { return new GridLength(MaterialsPanelGridWidth, MaterialsPanelGridUnitType); }
            set
            {
                // Takes Value and GridUnitType from the incoming length, so 250 pixels is stored
                // as width 250 and unit Pixel.
                MaterialsPanelGridWidth = value.Value;
                MaterialsPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // MaterialsPanelGridWidth

        #region ProductPatternsPanelGridWidth

        /// <summary>
        /// Default 1, read with the Star unit below as a weight of one.
        /// </summary>
        private double _productPatternsPanelGridWidth = ProductPatternsPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the product patterns panel.
        /// </summary>
        public double ProductPatternsPanelGridWidth
        {
            get { return _productPatternsPanelGridWidth; }
            set { Set(() => ProductPatternsPanelGridWidth, ref _productPatternsPanelGridWidth, value); }
        }

        private GridUnitType _productPatternsPanelGridUnitType = ProductPatternsPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the product patterns panel.
        /// </summary>
        public GridUnitType ProductPatternsPanelGridUnitType
        {
            get { return _productPatternsPanelGridUnitType; }
            set { Set(() => ProductPatternsPanelGridUnitType, ref _productPatternsPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the product patterns panel.
        /// </summary>
        public GridLength ProductPatternsPanelGridLength
        {
            // Built from the two fields each time it is read.
            get { return new GridLength(ProductPatternsPanelGridWidth, ProductPatternsPanelGridUnitType); }
            set
            {
                // The width is stored before the unit, as with the other panels.
                ProductPatternsPanelGridWidth = value.Value;
                ProductPatternsPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // ProductPatternsPanelGridWidth

        #region ProductPropertiesPanelGridWidth

        /// <summary>
        /// Default 1 with Star.
        /// </summary>
        private double _productPropertiesPanelGridWidth = ProductPropertiesPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the product properties panel.
        /// </summary>
        public double ProductPropertiesPanelGridWidth
        {
            get { return _productPropertiesPanelGridWidth; }
            set { Set(() => ProductPropertiesPanelGridWidth, ref _productPropertiesPanelGridWidth, value); }
        }

        private GridUnitType _productPropertiesPanelGridUnitType = ProductPropertiesPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the product properties panel.
        /// </summary>
        public GridUnitType ProductPropertiesPanelGridUnitType
        {
            get { return _productPropertiesPanelGridUnitType; }
            set { Set(() => ProductPropertiesPanelGridUnitType, ref _productPropertiesPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the product properties panel.
        /// </summary>
        public GridLength ProductPropertiesPanelGridLength
        {
            // A stored width of 3 with Star reads back as 3*.
            get { return new GridLength(ProductPropertiesPanelGridWidth, ProductPropertiesPanelGridUnitType); }
            set
            {
                // Two writes, two separate Set calls. The width and unit never change in one step.
                ProductPropertiesPanelGridWidth = value.Value;
                ProductPropertiesPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // ProductPropertiesPanelGridWidth

        #region PackageItemsPanelGridWidth

        /// <summary>
        /// Default 1 with Star.
        /// </summary>
        private double _packageItemsPanelGridWidth = PackageItemsPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the package items panel.
        /// </summary>
        public double PackageItemsPanelGridWidth
        {
            get { return _packageItemsPanelGridWidth; }
            set { Set(() => PackageItemsPanelGridWidth, ref _packageItemsPanelGridWidth, value); }
        }

        private GridUnitType _packageItemsPanelGridUnitType = PackageItemsPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the package items panel.
        /// </summary>
        public GridUnitType PackageItemsPanelGridUnitType
        {
            get { return _packageItemsPanelGridUnitType; }
            set { Set(() => PackageItemsPanelGridUnitType, ref _packageItemsPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the package items panel.
        /// </summary>
        public GridLength PackageItemsPanelGridLength
        {
            // Rebuilt from the width and unit fields each time it is read.
            get { return new GridLength(PackageItemsPanelGridWidth, PackageItemsPanelGridUnitType); }
            set
            {
                // The width goes first, so a handler on the width still sees the old unit.
                PackageItemsPanelGridWidth = value.Value;
                PackageItemsPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // PackageItemsPanelGridWidth

        #region PackageDestinationsPanelGridWidth

        /// <summary>
        /// Default 1 with Star.
        /// </summary>
        private double _packageDestinationsPanelGridWidth = PackageDestinationsPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the package destinations panel.
        /// </summary>
        public double PackageDestinationsPanelGridWidth
        {
            get { return _packageDestinationsPanelGridWidth; }
            set { Set(() => PackageDestinationsPanelGridWidth, ref _packageDestinationsPanelGridWidth, value); }
        }

        private GridUnitType _packageDestinationsPanelGridUnitType = PackageDestinationsPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the package destinations panel.
        /// </summary>
        public GridUnitType PackageDestinationsPanelGridUnitType
        {
            get { return _packageDestinationsPanelGridUnitType; }
            set { Set(() => PackageDestinationsPanelGridUnitType, ref _packageDestinationsPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the package destinations panel.
        /// </summary>
        public GridLength PackageDestinationsPanelGridLength
        {
            // Reads back the pair as one GridLength value.
            get { return new GridLength(PackageDestinationsPanelGridWidth, PackageDestinationsPanelGridUnitType); }
            set
            {
                // The same two-step write as the other panels.
                PackageDestinationsPanelGridWidth = value.Value;
                PackageDestinationsPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // PackageDestinationsPanelGridWidth

        #region PackageOperationsPanelGridWidth

        /// <summary>
        /// Default 1 with Star.
        /// </summary>
        private double _packageOperationsPanelGridWidth = PackageOperationsPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the package operations panel.
        /// </summary>
        public double PackageOperationsPanelGridWidth
        {
            get { return _packageOperationsPanelGridWidth; }
            set { Set(() => PackageOperationsPanelGridWidth, ref _packageOperationsPanelGridWidth, value); }
        }

        private GridUnitType _packageOperationsPanelGridUnitType = PackageOperationsPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the package operations panel.
        /// </summary>
        public GridUnitType PackageOperationsPanelGridUnitType
        {
            get { return _packageOperationsPanelGridUnitType; }
            set { Set(() => PackageOperationsPanelGridUnitType, ref _packageOperationsPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the package operations panel.
        /// </summary>
        public GridLength PackageOperationsPanelGridLength
        {
            // Rebuilt on every read from the two stored values.
            get { return new GridLength(PackageOperationsPanelGridWidth, PackageOperationsPanelGridUnitType); }
            set
            {
                // The width is written before the unit.
                PackageOperationsPanelGridWidth = value.Value;
                PackageOperationsPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // PackageOperationsPanelGridWidth

        #region PackageDetailsPanelGridWidth

        /// <summary>
        /// Default 1 with Star.
        /// </summary>
        private double _packageDetailsPanelGridWidth = PackageDetailsPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the package details panel.
        /// </summary>
        public double PackageDetailsPanelGridWidth
        {
            get { return _packageDetailsPanelGridWidth; }
            set { Set(() => PackageDetailsPanelGridWidth, ref _packageDetailsPanelGridWidth, value); }
        }

        private GridUnitType _packageDetailsPanelGridUnitType = PackageDetailsPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the package details panel.
        /// </summary>
        public GridUnitType PackageDetailsPanelGridUnitType
        {
            get { return _packageDetailsPanelGridUnitType; }
            set { Set(() => PackageDetailsPanelGridUnitType, ref _packageDetailsPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the package details panel.
        /// </summary>
        public GridLength PackageDetailsPanelGridLength
        {
            // Combines the stored width and unit each time.
            get { return new GridLength(PackageDetailsPanelGridWidth, PackageDetailsPanelGridUnitType); }
            set
            {
                // Splits the GridLength into its two stored parts.
                PackageDetailsPanelGridWidth = value.Value;
                PackageDetailsPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // PackageDetailsPanelGridWidth

        #region PackageItemPanelGridWidth

        /// <summary>
        /// Default 1 with Star. This panel is separate from the package items panel above.
        /// </summary>
        private double _packageItemPanelGridWidth = PackageItemPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the package item panel.
        /// </summary>
        public double PackageItemPanelGridWidth
        {
            get { return _packageItemPanelGridWidth; }
            set { Set(() => PackageItemPanelGridWidth, ref _packageItemPanelGridWidth, value); }
        }

        private GridUnitType _packageItemPanelGridUnitType = PackageItemPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the package item panel.
        /// </summary>
        public GridUnitType PackageItemPanelGridUnitType
        {
            get { return _packageItemPanelGridUnitType; }
            set { Set(() => PackageItemPanelGridUnitType, ref _packageItemPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the package item panel.
        /// </summary>
        public GridLength PackageItemPanelGridLength
        {
            // Rebuilt on every read.
            get { return new GridLength(PackageItemPanelGridWidth, PackageItemPanelGridUnitType); }
            set
            {
                // The width is written, then the unit.
                PackageItemPanelGridWidth = value.Value;
                PackageItemPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // PackageItemPanelGridWidth

        #region OrderFilesPanelGridWidth

        /// <summary>
        /// Default 1 with Star.
        /// </summary>
        private double _orderFilesPanelGridWidth = OrderFilesPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the order files panel.
        /// </summary>
        public double OrderFilesPanelGridWidth
        {
            get { return _orderFilesPanelGridWidth; }
            set { Set(() => OrderFilesPanelGridWidth, ref _orderFilesPanelGridWidth, value); }
        }

        private GridUnitType _orderFilesPanelGridUnitType = OrderFilesPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the order files panel.
        /// </summary>
        public GridUnitType OrderFilesPanelGridUnitType
        {
            get { return _orderFilesPanelGridUnitType; }
            set { Set(() => OrderFilesPanelGridUnitType, ref _orderFilesPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the order files panel.
        /// </summary>
        public GridLength OrderFilesPanelGridLength
        {
            // Rebuilt on every read from the width and unit.
            get { return new GridLength(OrderFilesPanelGridWidth, OrderFilesPanelGridUnitType); }
            set
            {
                // The same two-step write: the width first, then the unit.
                OrderFilesPanelGridWidth = value.Value;
                OrderFilesPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // OrderFilesPanelGridWidth

        #region OrderPropertiesPanelGridWidth

        /// <summary>
        /// Default 1 with Star.
        /// </summary>
        private double _orderPropertiesPanelGridWidth = OrderPropertiesPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the order properties panel.
        /// </summary>
        public double OrderPropertiesPanelGridWidth
        {
            get { return _orderPropertiesPanelGridWidth; }
            set { Set(() => OrderPropertiesPanelGridWidth, ref _orderPropertiesPanelGridWidth, value); }
        }

        private GridUnitType _orderPropertiesPanelGridUnitType = OrderPropertiesPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the order properties panel.
        /// </summary>
        public GridUnitType OrderPropertiesPanelGridUnitType
        {
            get { return _orderPropertiesPanelGridUnitType; }
            set { Set(() => OrderPropertiesPanelGridUnitType, ref _orderPropertiesPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the order properties panel.
        /// </summary>
        public GridLength OrderPropertiesPanelGridLength
        {
            // Combines the stored pair.
            get { return new GridLength(OrderPropertiesPanelGridWidth, OrderPropertiesPanelGridUnitType); }
            set
            {
                // Stores Value and GridUnitType separately.
                OrderPropertiesPanelGridWidth = value.Value;
                OrderPropertiesPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // OrderPropertiesPanelGridWidth

        #region OrderHistoryFilesPanelGridWidth

        /// <summary>
        /// Default 1 with Star.
        /// </summary>
        private double _orderHistoryFilesPanelGridWidth = OrderHistoryFilesPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the order history files panel.
        /// </summary>
        public double OrderHistoryFilesPanelGridWidth
        {
            get { return _orderHistoryFilesPanelGridWidth; }
            set { Set(() => OrderHistoryFilesPanelGridWidth, ref _orderHistoryFilesPanelGridWidth, value); }
        }

        private GridUnitType _orderHistoryFilesPanelGridUnitType = OrderHistoryFilesPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the order history files panel.
        /// </summary>
        public GridUnitType OrderHistoryFilesPanelGridUnitType
        {
            get { return _orderHistoryFilesPanelGridUnitType; }
            set { Set(() => OrderHistoryFilesPanelGridUnitType, ref _orderHistoryFilesPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the order history files panel.
        /// </summary>
        public GridLength OrderHistoryFilesPanelGridLength
        {
            // Rebuilt on every read.
            get { return new GridLength(OrderHistoryFilesPanelGridWidth, OrderHistoryFilesPanelGridUnitType); }
            set
            {
                // The width first, then the unit.
                OrderHistoryFilesPanelGridWidth = value.Value;
                OrderHistoryFilesPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // OrderHistoryFilesPanelGridWidth

        #region OrderHistoryOrdersPanelGridWidth

        /// <summary>
        /// Default 1 with Star.
        /// </summary>
        private double _orderHistoryOrdersPanelGridWidth = OrderHistoryOrdersPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the order history orders panel.
        /// </summary>
        public double OrderHistoryOrdersPanelGridWidth
        {
            get { return _orderHistoryOrdersPanelGridWidth; }
            set { Set(() => OrderHistoryOrdersPanelGridWidth, ref _orderHistoryOrdersPanelGridWidth, value); }
        }

        private GridUnitType _orderHistoryOrdersPanelGridUnitType = OrderHistoryOrdersPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the order history orders panel.
        /// </summary>
        public GridUnitType OrderHistoryOrdersPanelGridUnitType
        {
            get { return _orderHistoryOrdersPanelGridUnitType; }
            set { Set(() => OrderHistoryOrdersPanelGridUnitType, ref _orderHistoryOrdersPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the order history orders panel.
        /// </summary>
        public GridLength OrderHistoryOrdersPanelGridLength
        {
            // Combines the stored width and unit.
            get { return new GridLength(OrderHistoryOrdersPanelGridWidth, OrderHistoryOrdersPanelGridUnitType); }
            set
            {
                // Stores the two parts one after the other.
                OrderHistoryOrdersPanelGridWidth = value.Value;
                OrderHistoryOrdersPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // OrderHistoryOrdersPanelGridWidth

        #region OrderHistoryProductsPanelGridWidth

        /// <summary>
        /// Default 1 with Star.
        /// </summary>
        private double _orderHistoryProductsPanelGridWidth = OrderHistoryProductsPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the order history products panel.
        /// </summary>
        public double OrderHistoryProductsPanelGridWidth
        {
            get { return _orderHistoryProductsPanelGridWidth; }
            set { Set(() => OrderHistoryProductsPanelGridWidth, ref _orderHistoryProductsPanelGridWidth, value); }
        }

        private GridUnitType _orderHistoryProductsPanelGridUnitType = OrderHistoryProductsPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the order history products panel.
        /// </summary>
        public GridUnitType OrderHistoryProductsPanelGridUnitType
        {
            get { return _orderHistoryProductsPanelGridUnitType; }
            set { Set(() => OrderHistoryProductsPanelGridUnitType, ref _orderHistoryProductsPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the order history products panel.
        /// </summary>
        public GridLength OrderHistoryProductsPanelGridLength
        {
            // Rebuilt on every read.
            get { return new GridLength(OrderHistoryProductsPanelGridWidth, OrderHistoryProductsPanelGridUnitType); }
            set
            {
                // The width first, then the unit.
                OrderHistoryProductsPanelGridWidth = value.Value;
                OrderHistoryProductsPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // OrderHistoryProductsPanelGridWidth

        #region OrderHistoryMaterialsPanelGridWidth

        /// <summary>
        /// Default 1 with Star.
        /// </summary>
        private double _orderHistoryMaterialsPanelGridWidth = OrderHistoryMaterialsPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the order history materials panel.
        /// </summary>
        public double OrderHistoryMaterialsPanelGridWidth
        {
            get { return _orderHistoryMaterialsPanelGridWidth; }
            set { Set(() => OrderHistoryMaterialsPanelGridWidth, ref _orderHistoryMaterialsPanelGridWidth, value); }
        }

        private GridUnitType _orderHistoryMaterialsPanelGridUnitType = OrderHistoryMaterialsPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the order history materials panel.
        /// </summary>
        public GridUnitType OrderHistoryMaterialsPanelGridUnitType
        {
            get { return _orderHistoryMaterialsPanelGridUnitType; }
            set { Set(() => OrderHistoryMaterialsPanelGridUnitType, ref _orderHistoryMaterialsPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the order history materials panel.
        /// </summary>
        public GridLength OrderHistoryMaterialsPanelGridLength
        {
            // Combines the stored pair into one GridLength.
            get { return new GridLength(OrderHistoryMaterialsPanelGridWidth, OrderHistoryMaterialsPanelGridUnitType); }
            set
            {
                // Two separate writes, the width before the unit.
                OrderHistoryMaterialsPanelGridWidth = value.Value;
                OrderHistoryMaterialsPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // OrderHistoryMaterialsPanelGridWidth

        #region OrderHistoryDestinationFilesPanelGridWidth

        /// <summary>
        /// Starts at 450, while every other panel width starts at 1. Its unit is still Star.
        /// </summary>
        private double _orderHistoryDestinationFilesPanelGridWidth = OrderHistoryDestinationFilesPanelGridWidthDefault;

        /// <summary>
        /// Gets/sets the size of the order history destination files panel.
        /// </summary>
        public double OrderHistoryDestinationFilesPanelGridWidth
        {
            get { return _orderHistoryDestinationFilesPanelGridWidth; }
            set { Set(() => OrderHistoryDestinationFilesPanelGridWidth, ref _orderHistoryDestinationFilesPanelGridWidth, value); }
        }

        private GridUnitType _orderHistoryDestinationFilesPanelGridUnitType = OrderHistoryDestinationFilesPanelGridUnitTypeDefault;

        /// <summary>
        /// Gets/sets the width unit type for the order history destination files panel.
        /// </summary>
        public GridUnitType OrderHistoryDestinationFilesPanelGridUnitType
        {
            get { return _orderHistoryDestinationFilesPanelGridUnitType; }
            set { Set(() => OrderHistoryDestinationFilesPanelGridUnitType, ref _orderHistoryDestinationFilesPanelGridUnitType, value); }
        }

        /// <summary>
        /// Gets/sets the width and width unit type of the order history destination files panel.
        /// </summary>
        public GridLength OrderHistoryDestinationFilesPanelGridLength
        {
            // With the default values this reads back as 450*, a star weight rather than 450
            // pixels.
            get { return new GridLength(OrderHistoryDestinationFilesPanelGridWidth, OrderHistoryDestinationFilesPanelGridUnitType); }
            set
            {
                // The same two-step write as the other panels.
                OrderHistoryDestinationFilesPanelGridWidth = value.Value;
                OrderHistoryDestinationFilesPanelGridUnitType = value.GridUnitType;
            }
        }
        #endregion // OrderHistoryDestinationFilesPanelGridWidth
        #endregion // Layout
        #region Global

        #region ShowAdditionalColumnTypeConfirmation

        /// <summary>
        /// True for a new instance.
        /// </summary>
        private bool _showAdditionalColumnTypeConfirmation = ShowAdditionalColumnTypeConfirmationDefault;

        /// <summary>
        /// Gets/sets whether we should show the confirmation before adding an additional column Type.
        /// </summary>
        public bool ShowAdditionalColumnTypeConfirmation
        {
            get { return _showAdditionalColumnTypeConfirmation; }
            set { Set(() => ShowAdditionalColumnTypeConfirmation, ref _showAdditionalColumnTypeConfirmation, value); }
        }
        #endregion //  ShowAdditionalColumnTypeConfirmation

        #region AddAdditionalColumnTypeWhenSwitching

        /// <summary>
        /// False for a new instance.
        /// </summary>
        private bool _addAdditionalColumnTypeWhenSwitching = AddAdditionalColumnTypeWhenSwitchingDefault;

        /// <summary>
        /// Gets/sets whether additional column Types should be added when switching configurations.
        /// </summary>
        public bool AddAdditionalColumnTypeWhenSwitching
        {
            get { return _addAdditionalColumnTypeWhenSwitching; }
            set { Set(() => AddAdditionalColumnTypeWhenSwitching, ref _addAdditionalColumnTypeWhenSwitching, value); }
        }
        #endregion // AddAdditionalColumnTypeWhenSwitching

        #region OnlyShowOrderPropertyIssues

        /// <summary>
        /// False by default. Writing it also raises OnlyShowOrderPropertyIssuesChanged.
        /// </summary>
        private bool _onlyShowOrderPropertyIssues = OnlyShowOrderPropertyIssuesDefault;

        /// <summary>
        /// Gets/sets whether the UI should only show order property issues.
        /// </summary>
        public bool OnlyShowOrderPropertyIssues
        {
            get { return _onlyShowOrderPropertyIssues; }
            set
            {
                Set(() => OnlyShowOrderPropertyIssues, ref _onlyShowOrderPropertyIssues, value);
                // Raised after Set on every write, with EventArgs.Empty, whether or not the value
                // changed.
                OnlyShowOrderPropertyIssuesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised only from the OnlyShowOrderPropertyIssues setter above.
        /// </summary>
        public event EventHandler OnlyShowOrderPropertyIssuesChanged;
        #endregion // OnlyShowOrderPropertyIssues

        #region PlacePatternsByProjectLocation

        /// <summary>
        /// False for a new instance.
        /// </summary>
        private bool _placePatternsByProjectLocation = PlacePatternsByProjectLocationDefault;

        /// <summary>
        /// Gets/sets whether the UI require the user to place patterns 
        /// </summary>
        public bool PlacePatternsByProjectLocation
        {
            get { return _placePatternsByProjectLocation; }
            set { Set(() => PlacePatternsByProjectLocation, ref _placePatternsByProjectLocation, value); }
        }
        #endregion // PlacePatternsByProjectLocation

        #region SelectedGroupColumnType

        /// <summary>
        /// GroupColumnType.Default for a new instance.
        /// </summary>
        private GroupColumnType _selectedGroupColumnType = SelectedGroupColumnTypeDefault;

        /// <summary>
        /// Gets/sets the column type to group by for workflow orders.
        /// </summary>
        public GroupColumnType SelectedGroupColumnType
        {
            get { return _selectedGroupColumnType; }
            set { Set(() => SelectedGroupColumnType, ref _selectedGroupColumnType, value); }
        }
        #endregion //  SelectedGroupColumnType

        #region ShowRemoveAllMaterialTreesConfirmation

        /// <summary>
        /// True for a new instance.
        /// </summary>
        private bool _showRemoveAllMaterialTreesConfirmation = ShowRemoveAllMaterialTreesConfirmationDefault;

        /// <summary>
        /// Gets/sets whether the confirmation dialog should be shown when the Remove All button is pressed in the Material Tree editing dialog
        /// </summary>
        public bool ShowRemoveAllMaterialTreesConfirmation
        {
            get { return _showRemoveAllMaterialTreesConfirmation; }
            set { Set(() => ShowRemoveAllMaterialTreesConfirmation, ref _showRemoveAllMaterialTreesConfirmation, value); }
        }
        #endregion // ShowRemoveAllMaterialTreesConfirmation
        #endregion // Global
        #endregion // Settings
        #region Serialization

        /// <summary>
        /// Current version of the settings file.
        /// </summary>
        public static readonly int CurrentVersion = 1;

        #region Version 1
        /// <summary>
        /// Each descriptor ties a backing field, named by its string, to a default value and a
        /// version entry. In that entry, 1 is the file version, the V0001 constant gives the XML
        /// name, and the reader and builder convert between the stored text and the value.
        /// </summary>
        public static readonly AtomicElement<string> UiCultureElement
            = new AtomicElement<string>(
                "_uiCulture",
                UiCultureDefault,
                new AtomicVersion<string>(1, AppSettingsXmlConstants.V0001.UiCulture, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs<string>));

        /// <summary>
        /// Point values are parsed by ReadAsPoint and given to the builder unchanged.
        /// </summary>
        public static readonly AtomicElement<Point> MainWindowLocationElement
            = new AtomicElement<Point>(
                "_mainWindowLocation",
                MainWindowLocationDefault,
                new AtomicVersion<Point>(1, AppSettingsXmlConstants.V0001.MainWindowLocation, AtomicReader.ReadAsPoint, AtomicBuilder.BuildAsIs<Point>));

        /// <summary>
        /// Size values are parsed by ReadAsSize, with the same as-is builder.
        /// </summary>
        public static readonly AtomicElement<Size> MainWindowSizeElement
            = new AtomicElement<Size>(
                "_mainWindowSize",
                MainWindowSizeDefault,
                new AtomicVersion<Size>(1, AppSettingsXmlConstants.V0001.MainWindowSize, AtomicReader.ReadAsSize, AtomicBuilder.BuildAsIs<Size>));

        /// <summary>
        /// A boolean read by ReadAsBoolean.
        /// </summary>
        public static readonly AtomicElement<bool> MainWindowMaximizedElement
            = new AtomicElement<bool>(
                "_mainWindowMaximized",
                MainWindowMaximizedDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.MainWindowMaximized, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// The theme index is stored as an integer and parsed by ReadAsInteger.
        /// </summary>
        public static readonly AtomicElement<int> SelectedThemeIndexElement
            = new AtomicElement<int>(
                "_selectedThemeIndex",
                SelectedThemeIndexDefault,
                new AtomicVersion<int>(1, AppSettingsXmlConstants.V0001.SelectedThemeIndex, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs<int>));

        /// <summary>
        /// Enum values are parsed by ReadAsEnum for their enum type. The angle, area and other enum
        /// entries below follow the same pattern.
        /// </summary>
        public static readonly AtomicElement<LengthUnits> LengthUnitsElement =
            new AtomicElement<LengthUnits>(
                "_lengthUnits",
                LengthUnitsDefault,
                new AtomicVersion<LengthUnits>(1, AppSettingsXmlConstants.V0001.LengthUnits, AtomicReader.ReadAsEnum<LengthUnits>, AtomicBuilder.BuildAsIs<LengthUnits>));

        /// <summary>
        /// Kept as a string, not a number, matching the names of its field and default.
        /// </summary>
        public static readonly AtomicElement<string> LengthUnitsDigitCountElement =
            new AtomicElement<string>(
                "_lengthUnitsDigitCountString",
                LengthUnitsDigitCountStringDefault,
                new AtomicVersion<string>(1, AppSettingsXmlConstants.V0001.LengthUnitsDigitCount, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs<string>));

        /// <summary>
        /// Area units use the LengthUnits enum, the same type as length units.
        /// </summary>
        public static readonly AtomicElement<LengthUnits> AreaUnitsElement =
            new AtomicElement<LengthUnits>(
                "_areaUnits",
                AreaUnitsDefault,
                new AtomicVersion<LengthUnits>(1, AppSettingsXmlConstants.V0001.AreaUnits, AtomicReader.ReadAsEnum<LengthUnits>, AtomicBuilder.BuildAsIs<LengthUnits>));

        /// <summary>
        /// Angle units use their own AngleUnits enum.
        /// </summary>
        public static readonly AtomicElement<AngleUnits> AngleUnitsElement =
            new AtomicElement<AngleUnits>(
                "_angleUnits",
                AngleUnitsDefault,
                new AtomicVersion<AngleUnits>(1, AppSettingsXmlConstants.V0001.AngleUnits, AtomicReader.ReadAsEnum<AngleUnits>, AtomicBuilder.BuildAsIs<AngleUnits>));

        /// <summary>
        /// The string equals the backing field declared above, _hideUnlockDialog, so the two must
        /// stay identical.
        /// </summary>
        public static readonly AtomicElement<bool> HideUnlockDialogElement
            = new AtomicElement<bool>(
                "_hideUnlockDialog",
                HideUnlockDialogDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.HideUnlockDialog, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// The field name is _updateQueryFrequencySetting while the XML name constant is
        /// QueryUpdateFrequency. The two names are kept separately.
        /// </summary>
        public static readonly AtomicElement<UpdateQueryFrequency> UpdateQueryFrequencyElement
            = new AtomicElement<UpdateQueryFrequency>(
                "_updateQueryFrequencySetting",
                UpdateQueryFrequencyDefault,
                new AtomicVersion<UpdateQueryFrequency>(1, AppSettingsXmlConstants.V0001.QueryUpdateFrequency, AtomicReader.ReadAsEnum<UpdateQueryFrequency>, AtomicBuilder.BuildAsIs<UpdateQueryFrequency>));

        /// <summary>
        /// Integer delay, parsed by ReadAsInteger.
        /// </summary>
        public static readonly AtomicElement<int> ToolTipInitialShowDelayElement
            = new AtomicElement<int>(
                "_toolTipInitialShowDelay",
                ToolTipInitialShowDelayDefault,
                new AtomicVersion<int>(1, AppSettingsXmlConstants.V0001.ToolTipInitialShowDelay, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs<int>));

        /// <summary>
        /// Uses an empty string as its default directly, since there is no
        /// ColumnConfigurationNameDefault. A new instance's field still starts null.
        /// </summary>
        public static readonly AtomicElement<string> ColumnConfigurationNameElement
            = new AtomicElement<string>(
                "_columnConfigurationName",
                "",
                new AtomicVersion<string>(1, AppSettingsXmlConstants.V0001.ColumnConfigurationName, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs<string>));

        /// <summary>
        /// Default from the constant ShowLoadWorkflowEnvironmentButtonDefault, which is false.
        /// </summary>
        public static readonly AtomicElement<bool> ShowLoadWorkflowEnvironmentButtonElement
            = new AtomicElement<bool>(
                "_showLoadWorkflowEnvironmentButton",
                ShowLoadWorkflowEnvironmentButtonDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.ShowLoadWorkflowEnvironmentButton, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// Default from the constant DestinationRootFolderDefault, an empty string.
        /// </summary>
        public static readonly AtomicElement<string> DestinationRootFolderElement
           = new AtomicElement<string>(
               "_destinationRootFolder",
               DestinationRootFolderDefault,
               new AtomicVersion<string>(1, AppSettingsXmlConstants.V0001.DestinationRootFolder, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs<string>));

        /// <summary>
        /// Takes a delegate for its default, so each use gets a new object from
        /// AutonestSettingsDefault. The value is read and written by the AutonestSettingsXml reader
        /// and builder, not by the scalar helpers.
        /// </summary>
        public static readonly AtomicElement<AutonestSettings> AutonestSettingsElement
            = new AtomicElement<AutonestSettings>(
                "_autonestSettings",
                () => AutonestSettingsDefault,
                new AtomicVersion<AutonestSettings>(1, AppSettingsXmlConstants.V0001.AutonestSettings, AutonestSettingsXml.Reader.BuildObject, AutonestSettingsXml.Builder.BuildElement));

        /// <summary>
        /// Created once, the first time the class is used, and then shared. Every new instance's
        /// forge settings field and every call of the delegate below return this same object.
        /// </summary>
        public static readonly ForgeSettings ForgeSettingsDefault
            = new ForgeSettings();
        /// <summary>
        /// The default delegate returns the shared ForgeSettingsDefault object, not a copy.
        /// ForgeSettingsXml supplies the reader and builder.
        /// </summary>
        public static readonly AtomicElement<ForgeSettings> ForgeSettingsElement
            = new AtomicElement<ForgeSettings>(
                "_forgeSettings",
                () => ForgeSettingsDefault,
                new AtomicVersion<ForgeSettings>(1, AppSettingsXmlConstants.V0001.ForgeSettings, ForgeSettingsXml.ObjectBuilder.BuildObject, ForgeSettingsXml.ElementBuilder.BuildElement));

        /// <summary>
        /// Each static default sits above the descriptor that reads it. Static readonly fields are
        /// initialized in text order, so a descriptor moved above its default would capture 0.0
        /// instead of 140.0. Constants such as HideUnlockDialogDefault are not affected by order.
        /// </summary>
        public static readonly double DefaultPlotterLengthDefault = 140.0;
        public static readonly AtomicElement<double> DefaultPlotterLengthElement
            = new AtomicElement<double>(
                "_defaultPlotterLength",
                DefaultPlotterLengthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.DefaultPlotterLength, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        /// <summary>
        /// 0 means alignment is off, as AlignmentEnabled reports.
        /// </summary>
        public static readonly int AlignmentLayerDefault = 0;
        public static readonly AtomicElement<int> AlignmentLayerElement
            = new AtomicElement<int>(
                "_alignmentLayer",
                AlignmentLayerDefault,
                new AtomicVersion<int>(1, AppSettingsXmlConstants.V0001.AlignmentLayer, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs<int>));

        /// <summary>
        /// Horizontal, parsed as an AlignmentDirection enum.
        /// </summary>
        public static readonly AlignmentDirection AlignmentDirectionDefault = AlignmentDirection.Horizontal;
        public static readonly AtomicElement<AlignmentDirection> AlignmentDirectionElement
            = new AtomicElement<AlignmentDirection>(
                "_alignmentDirection",
                AlignmentDirectionDefault,
                new AtomicVersion<AlignmentDirection>(1, AppSettingsXmlConstants.V0001.AlignmentDirection, AtomicReader.ReadAsEnum<AlignmentDirection>, AtomicBuilder.BuildAsIs<AlignmentDirection>));

        /// <summary>
        /// False for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool SnapHorizontalDefault = false;
        public static readonly AtomicElement<bool> SnapHorizontalElement
            = new AtomicElement<bool>(
                "_snapHorizontal",
                SnapHorizontalDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.SnapHorizontal, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// False for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool SnapVerticalDefault = false;
        public static readonly AtomicElement<bool> SnapVerticalElement
            = new AtomicElement<bool>(
                "_snapVertical",
                SnapVerticalDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.SnapVertical, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// True for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool EnableAutonestingDefault = true;
        public static readonly AtomicElement<bool> EnableAutonestingElement
            = new AtomicElement<bool>(
                "_enableAutonesting",
                EnableAutonestingDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.EnableAutonesting, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// True for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool ProcessOrdersAutomaticallyDefault = true;
        public static readonly AtomicElement<bool> ProcessOrdersAutomaticallyElement
            = new AtomicElement<bool>(
                "_processOrdersAutomatically",
                ProcessOrdersAutomaticallyDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.ProcessOrdersAutomatically, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// False for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool MoveOrdersToDestinationAutomaticallyDefault = false;
        public static readonly AtomicElement<bool> MoveOrdersToDestinationAutomaticallyElement
            = new AtomicElement<bool>(
                "_moveOrdersToDestinationAutomatically",
                MoveOrdersToDestinationAutomaticallyDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.MoveOrdersToDestinationAutomatically, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// False for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool OpenCreatedFilesAutomaticallyDefault = false;
        public static readonly AtomicElement<bool> OpenCreatedFilesAutomaticallyElement
            = new AtomicElement<bool>(
                "_openCreatedFilesAutomatically",
                OpenCreatedFilesAutomaticallyDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.OpenCreatedFilesAutomatically, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// True for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool CreateProductLabelPatternDefault = true;
        public static readonly AtomicElement<bool> CreateProductLabelPatternElement
            = new AtomicElement<bool>(
                "_createProductLabelPattern",
                CreateProductLabelPatternDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.CreateProductLabelPattern, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// True for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool ShowNestingOptionsDefault = true;
        public static readonly AtomicElement<bool> ShowNestingOptionsElement
            = new AtomicElement<bool>(
            "_showNestingOptions",
            ShowNestingOptionsDefault,
            new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.ShowNestingOptions, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// False for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool IncludeEnvironmentInDiagnosticFileDefault = false;
        public static readonly AtomicElement<bool> IncludeEnvironmentInDiagnosticFileElement
            = new AtomicElement<bool>(
                "_includeEnvironmentInDiagnosticFile",
                IncludeEnvironmentInDiagnosticFileDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.IncludeEnvironmentInDiagnosticFile, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// True for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool IncludeMaterialLibraryInDiagnosticFileDefault = true;
        public static readonly AtomicElement<bool> IncludeMaterialLibraryInDiagnosticFileElement
            = new AtomicElement<bool>(
                "_includeMaterialLibraryInDiagnosticFile",
                IncludeMaterialLibraryInDiagnosticFileDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.IncludeMaterialLibraryInDiagnosticFile, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// 20.0, parsed as a double.
        /// </summary>
        public static readonly double DefaultTargetBiteSizeDefault = 20.0;
        public static readonly AtomicElement<double> DefaultTargetBiteSizeElement
            = new AtomicElement<double>(
                "_defaultTargetBiteSize",
                DefaultTargetBiteSizeDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.DefaultTargetBiteSize, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        /// <summary>
        /// SmallImage, the same as the nest view default below.
        /// </summary>
        public static readonly FileEntryViewMode PatternViewModeDefault =
            FileEntryViewMode.SmallImage;
        public static readonly AtomicElement<FileEntryViewMode> PatternViewModeElement
            = new AtomicElement<FileEntryViewMode>(
                "_patternViewMode",
                PatternViewModeDefault,
                new AtomicVersion<FileEntryViewMode>(1, AppSettingsXmlConstants.V0001.PatternViewMode, AtomicReader.ReadAsEnum<FileEntryViewMode>, AtomicBuilder.BuildAsIs<FileEntryViewMode>));

        /// <summary>
        /// SmallImage for nests as well.
        /// </summary>
        public static readonly FileEntryViewMode NestViewModeDefault =
            FileEntryViewMode.SmallImage;
        public static readonly AtomicElement<FileEntryViewMode> NestViewModeElement
            = new AtomicElement<FileEntryViewMode>(
                "_nestViewMode",
                NestViewModeDefault,
                new AtomicVersion<FileEntryViewMode>(1, AppSettingsXmlConstants.V0001.NestViewMode, AtomicReader.ReadAsEnum<FileEntryViewMode>, AtomicBuilder.BuildAsIs<FileEntryViewMode>));

        /// <summary>
        /// The list default is a delegate, so each use builds a new empty list. Items are read and
        /// written as a list by the NamedPipeServerNameItemXml builders.
        /// </summary>
        public static readonly AtomicElement<List<NamedPipeServerNameItem>> MaterialLibraryServerNamesElement
            = new AtomicElement<List<NamedPipeServerNameItem>>(
                "_materialLibraryServerNames",
                () => MaterialLibraryServerNamesDefault,
                new AtomicVersion<List<NamedPipeServerNameItem>>(1, AppSettingsXmlConstants.V0001.MaterialLibraryServerNames, NamedPipeServerNameItemXml.ObjectBuilder.BuildList, NamedPipeServerNameItemXml.ElementBuilder.BuildFromList));

        /// <summary>
        /// A plain string, read and written as is.
        /// </summary>
        public static readonly string MaterialLibraryServerNameDefault = ".";
        public static readonly AtomicElement<string> MaterialLibraryServerNameElement
            = new AtomicElement<string>(
                "_materialLibraryServerName",
                MaterialLibraryServerNameDefault,
                new AtomicVersion<string>(1, AppSettingsXmlConstants.V0001.MaterialLibraryServerName, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs<string>));

        /// <summary>
        /// True for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool IsTerminatingMaterialLibraryServerDefault = true;
        public static readonly AtomicElement<bool> IsTerminatingMaterialLibraryServerElement
            = new AtomicElement<bool>(
                "_isTerminatingMaterialLibraryServer",
                IsTerminatingMaterialLibraryServerDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.IsTerminatingMaterialLibraryServer, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// 1 with the Star unit below, which is a weight of one.
        /// </summary>
        public static readonly double ProjectFilesPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> ProjectFilesPanelGridWidthElement
            = new AtomicElement<double>(
                "_projectFilesPanelGridWidth",
                ProjectFilesPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.ProjectFilesPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        /// <summary>
        /// Star for every panel's unit default.
        /// </summary>
        public static readonly GridUnitType ProjectFilesPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> ProjectFilesPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_projectFilesPanelGridUnitType",
                ProjectFilesPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.ProjectFilesPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double PatternsPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> PatternsPanelGridWidthElement
            = new AtomicElement<double>(
                "_patternsPanelGridWidth",
                PatternsPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.PatternsPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType PatternsPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> PatternsPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_patternsPanelGridUnitType",
                PatternsPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.PatternsPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double MaterialsPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> MaterialsPanelGridWidthElement 
            = new AtomicElement<double>(
                "_materialsPanelGridWidth",
                MaterialsPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.MaterialsPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType MaterialsPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> MaterialsPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_materialsPanelGridUnitType",
                MaterialsPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.MaterialsPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double ProductPatternsPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> ProductPatternsPanelGridWidthElement
            = new AtomicElement<double>(
                "_productPatternsPanelGridWidth",
                ProductPatternsPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.ProductPatternsPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType ProductPatternsPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> ProductPatternsPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_productPatternsPanelGridUnitType",
                ProductPatternsPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.ProductPatternsPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double ProductPropertiesPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> ProductPropertiesPanelGridWidthElement
            = new AtomicElement<double>(
                "_productPropertiesPanelGridWidth",
                ProductPropertiesPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.ProductPropertiesPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType ProductPropertiesPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> ProductPropertiesPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_productPropertiesPanelGridUnitType",
                ProductPropertiesPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.ProductPropertiesPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double PackageItemsPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> PackageItemsPanelGridWidthElement
            = new AtomicElement<double>(
                "_packageItemsPanelGridWidth",
                PackageItemsPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.PackageItemsPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType PackageItemsPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> PackageItemsPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_packageItemsPanelGridUnitType",
                PackageItemsPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.PackageItemsPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double PackageDestinationsPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> PackageDestinationsPanelGridWidthElement
            = new AtomicElement<double>(
                "_packageDestinationsPanelGridWidth",
                PackageDestinationsPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.PackageDestinationsPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType PackageDestinationsPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> PackageDestinationsPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_packageDestinationsPanelGridUnitType",
                PackageDestinationsPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.PackageDestinationsPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double PackageOperationsPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> PackageOperationsPanelGridWidthElement
            = new AtomicElement<double>(
                "_packageOperationsPanelGridWidth",
                PackageOperationsPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.PackageOperationsPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType PackageOperationsPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> PackageOperationsPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_packageOperationsPanelGridUnitType",
                PackageOperationsPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.PackageOperationsPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double PackageDetailsPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> PackageDetailsPanelGridWidthElement
            = new AtomicElement<double>(
                "_packageDetailsPanelGridWidth",
                PackageDetailsPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.PackageDetailsPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType PackageDetailsPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> PackageDetailsPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_packageDetailsPanelGridUnitType",
                PackageDetailsPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.PackageDetailsPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double PackageItemPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> PackageItemPanelGridWidthElement
            = new AtomicElement<double>(
                "_packageItemPanelGridWidth",
                PackageItemPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.PackageItemPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType PackageItemPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> PackageItemPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_packageItemPanelGridUnitType",
                PackageItemPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.PackageItemPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double OrderFilesPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> OrderFilesPanelGridWidthElement
            = new AtomicElement<double>(
                "_orderFilesPanelGridWidth",
                OrderFilesPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.OrderFilesPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType OrderFilesPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> OrderFilesPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_orderFilesPanelGridUnitType",
                OrderFilesPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.OrderFilesPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double OrderPropertiesPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> OrderPropertiesPanelGridWidthElement
            = new AtomicElement<double>(
                "_orderPropertiesPanelGridWidth",
                OrderPropertiesPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.OrderPropertiesPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType OrderPropertiesPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> OrderPropertiesPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_orderPropertiesPanelGridUnitType",
                OrderPropertiesPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.OrderPropertiesPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double OrderHistoryFilesPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> OrderHistoryFilesPanelGridWidthElement
            = new AtomicElement<double>(
                "_orderHistoryFilesPanelGridWidth",
                OrderHistoryFilesPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.OrderHistoryFilesPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType OrderHistoryFilesPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> OrderHistoryFilesPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_orderHistoryFilesPanelGridUnitType",
                OrderHistoryFilesPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.OrderHistoryFilesPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double OrderHistoryOrdersPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> OrderHistoryOrdersPanelGridWidthElement
            = new AtomicElement<double>(
                "_orderHistoryOrdersPanelGridWidth",
                OrderHistoryOrdersPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.OrderHistoryOrdersPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType OrderHistoryOrdersPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> OrderHistoryOrdersPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_orderHistoryOrdersPanelGridUnitType",
                OrderHistoryOrdersPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.OrderHistoryOrdersPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double OrderHistoryProductsPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> OrderHistoryProductsPanelGridWidthElement
            = new AtomicElement<double>(
                "_orderHistoryProductsPanelGridWidth",
                OrderHistoryProductsPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.OrderHistoryProductsPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType OrderHistoryProductsPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> OrderHistoryProductsPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_orderHistoryProductsPanelGridUnitType",
                OrderHistoryProductsPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.OrderHistoryProductsPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 1 with Star.
        /// </summary>
        public static readonly double OrderHistoryMaterialsPanelGridWidthDefault = 1;
        public static readonly AtomicElement<double> OrderHistoryMaterialsPanelGridWidthElement
            = new AtomicElement<double>(
                "_orderHistoryMaterialsPanelGridWidth",
                OrderHistoryMaterialsPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.OrderHistoryMaterialsPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        public static readonly GridUnitType OrderHistoryMaterialsPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> OrderHistoryMaterialsPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_orderHistoryMaterialsPanelGridUnitType",
                OrderHistoryMaterialsPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.OrderHistoryMaterialsPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// 450, while every other panel width is 1. With the Star unit below it is a weight, so
        /// next to a single 1* column in the same grid it would take 450 of every 451 parts of the
        /// star space.
        /// </summary>
        public static readonly double OrderHistoryDestinationFilesPanelGridWidthDefault = 450;
        public static readonly AtomicElement<double> OrderHistoryDestinationFilesPanelGridWidthElement
            = new AtomicElement<double>(
                "_orderHistoryDestinationFilesPanelGridWidth",
                OrderHistoryDestinationFilesPanelGridWidthDefault,
                new AtomicVersion<double>(1, AppSettingsXmlConstants.V0001.OrderHistoryDestinationFilesPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        /// <summary>
        /// Star as well, so the 450 above is read as a weight.
        /// </summary>
        public static readonly GridUnitType OrderHistoryDestinationFilesPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> OrderHistoryDestinationFilesPanelGridUnitTypeElement
            = new AtomicElement<GridUnitType>(
                "_orderHistoryDestinationFilesPanelGridUnitType",
                OrderHistoryDestinationFilesPanelGridUnitTypeDefault,
                new AtomicVersion<GridUnitType>(1, AppSettingsXmlConstants.V0001.OrderHistoryDestinationFilesPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs<GridUnitType>));

        /// <summary>
        /// True for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool ShowAdditionalColumnTypeConfirmationDefault = true;
        public static readonly AtomicElement<bool> ShowAdditionalColumnTypeConfirmationElement
            = new AtomicElement<bool>(
                "_showAdditionalColumnTypeConfirmation",
                ShowAdditionalColumnTypeConfirmationDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.ShowAdditionalColumnTypeConfirmation, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// False for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool AddAdditionalColumnTypeWhenSwitchingDefault = false;
        public static readonly AtomicElement<bool> AddAdditionalColumnTypeWhenSwitchingElement
            = new AtomicElement<bool>(
                "_addAdditionalColumnTypeWhenSwitching",
                AddAdditionalColumnTypeWhenSwitchingDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.AddAdditionalColumnTypeWhenSwitching, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// False for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool OnlyShowOrderPropertyIssuesDefault = false;
        public static readonly AtomicElement<bool> OnlyShowOrderPropertyIssuesElement
            = new AtomicElement<bool>(
                "_onlyShowOrderPropertyIssues",
                OnlyShowOrderPropertyIssuesDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.OnlyShowOrderPropertyIssues, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// False for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool PlacePatternsByProjectLocationDefault = false;
        public static readonly AtomicElement<bool> PlacePatternsByProjectLocationElement
            = new AtomicElement<bool>(
                "_placePatternsByProjectLocation",
                PlacePatternsByProjectLocationDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.PlacePatternsByProjectLocation, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// GroupColumnType.Default, parsed as an enum.
        /// </summary>
        public static readonly GroupColumnType SelectedGroupColumnTypeDefault = GroupColumnType.Default;
        public static readonly AtomicElement<GroupColumnType> SelectedGroupColumnTypeElement
            = new AtomicElement<GroupColumnType>(
                "_selectedGroupColumnType",
                SelectedGroupColumnTypeDefault,
                new AtomicVersion<GroupColumnType>(1, AppSettingsXmlConstants.V0001.SelectedGroupColumnType, AtomicReader.ReadAsEnum<GroupColumnType>, AtomicBuilder.BuildAsIs<GroupColumnType>));

        /// <summary>
        /// True for new instances and as the descriptor's default.
        /// </summary>
        public static readonly bool ShowRemoveAllMaterialTreesConfirmationDefault = true;
        public static readonly AtomicElement<bool> ShowRemoveAllMaterialTreesConfirmationElement
            = new AtomicElement<bool>(
                "_showRemoveAllMaterialTreesConfirmation",
                ShowRemoveAllMaterialTreesConfirmationDefault,
                new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.ShowRemoveAllMaterialTreesConfirmation, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        #endregion // Version 1
        #endregion // Serialization
    }
}
