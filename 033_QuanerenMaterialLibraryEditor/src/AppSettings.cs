/*
 * Keeps the editor's user preferences (list virtualization, sorting, filtering, search scope,
 * import and comparison options, server names and panel grid sizes) as a change-notifying object
 * that is read from and written to an XML file in the application data folder. Load parses the
 * file, reads its version attribute and hands the root element to AppSettingsXml's object builder.
 * Save runs the element builder the other way over the shared Default instance. Each setting is
 * declared the same way: a default value, a static AtomicElement describing how it is read and
 * written, a backing field and a notifying property. Reload and Reset replace values in place, so
 * code holding Default sees the new state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Quaneren.Common.UI;
using Quaneren.Common.UI.About;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Serialization;
using Quaneren.MaterialLibrary.Editor.Composition;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Themes;
using GalaSoft.MvvmLight;

namespace Quaneren.MaterialLibrary.Editor
{
    /// <summary>
    /// Change notification comes from the base type through the Set and RaisePropertyChanged calls
    /// below. The class also serves as theme settings through the explicitly implemented
    /// IThemeSettings member at the end.
    /// </summary>
    public class AppSettings : UiSettingsBase, IThemeSettings
    {
        #region SaveAndLoad

        /// <summary>
        /// The settings file and its log share this name; the log path appends ".log", and both sit
        /// under the application data path.
        /// </summary>
        public const string SettingsFileName = "user.settings";

        public static string DefaultFileLocation
        {
            get { return Path.Combine(ApplicationContainer.ApplicationDataPath, SettingsFileName); }
        }

        public static string DefaultLogFileLocation
        {
            get { return Path.Combine(ApplicationContainer.ApplicationDataPath, SettingsFileName + ".log"); }
        }

        private static AppSettings _default;
        /// <summary>
        /// Created on first access by loading DefaultFileLocation, and the same instance is
        /// returned afterwards. Reload and Reset change this object's values rather than replacing
        /// it.
        /// </summary>
        public static AppSettings Default
        {
            get { return _default ?? (_default = Load(DefaultFileLocation)); }
        }

        /// <summary>
        /// Returns a usable settings object in every outcome. When the file is absent, unreadable,
        /// lacks a root or lacks a version attribute, the result is a fresh instance with defaults.
        /// Problems go to the error record instead of escaping as exceptions.
        /// </summary>
        public static AppSettings Load(string fileName)
        {
            AppSettings appSettings = null;
            if (File.Exists(fileName))
            {
                // Errors are gathered here and written out in the finally block. That happens
                // whenever the file exists, even when loading succeeds. A missing file skips the
                // whole block, so nothing is logged.
                var errorRecord = new AtomicErrorRecord();
                try
                {
                    // XDocument.Load throws on malformed XML or read failures; those cases land in
                    // the catch below.
                    var document = XDocument.Load(fileName);
                    if (document.Root == null)
                    {
                        errorRecord.Add("Missing root element.");
                    }
                    else
                    {
                        // Without the version attribute the whole file is treated as unusable and
                        // defaults are returned, even if its child elements are well formed.
                        var versionAttribute = document.Root.Attribute(AppSettingsXml.Constants.Version);
                        if (versionAttribute == null)
                        {
                            errorRecord.Add("Missing version attribute on user settings.");
                        }
                        else
                        {
                            // The attribute text is parsed as an integer, with CurrentVersion
                            // supplied through a delegate and the error record passed along for
                            // any parse problem.
                            var version = AtomicReader.ReadAsInteger(versionAttribute.Value, () => CurrentVersion, errorRecord);
                            // The parsed version goes to the object builder together with the
                            // root. A null result falls through to the default instance below.
                            appSettings = AppSettingsXml.ObjectBuilder.BuildObject(document.Root, version, errorRecord);
                        }
                    }
                }
                catch (Exception reason)
                {
                    // Only the exception message is recorded. Any exception can only arise before
                    // or during the build call, so appSettings is still null here and defaults are
                    // used.
                    errorRecord.Add("Error Loading {0}", reason.Message);
                }
                finally
                {
                    // The product version from AboutProduct is passed to the log writer together
                    // with the log path.
                    var aboutProduct = new AboutProduct(true);
                    errorRecord.WriteToFile(DefaultLogFileLocation, aboutProduct.Version);
                }
            }

            // The missing-file case and every failed load end here with a default-constructed
            // instance, so callers never receive null.
            if (appSettings == null) appSettings = new AppSettings();

            // app settings cache
            LengthUnitsConverter.CurrentConverter = appSettings.LengthConverter;
            // These converter settings are static and are overwritten on every Load, including
            // Reload. Loading any file, not only the default one, therefore changes the global
            // length formatting.
            LengthUnitsConverter.LengthUnitsDigitCount = appSettings.LengthUnitsDigitCount;

            return appSettings;
        }

        /// <summary>
        /// Copies values from another instance into this one by reflection, then raises a change
        /// notification. This is how Reload and Reset update the shared Default object in place.
        /// </summary>
        private void CopyFrom(AppSettings settings)
        {
            AtomicReflectionUtilities.CopyFrom(settings, this);
            RaisePropertyChanged();
        }

        /// <summary>
        /// Loads the default file into a new object and copies it over this one. If the file is
        /// missing or broken, this instance receives the values of a default-constructed one. Load
        /// also refreshes the converter cache as a side effect.
        /// </summary>
        public void Reload()
        {
            CopyFrom(Load(DefaultFileLocation));
        }

        /// <summary>
        /// Restores defaults in memory only; nothing reaches the file until Save is called.
        /// </summary>
        public void Reset()
        {
            CopyFrom(new AppSettings());
        }

        /// <summary>
        /// Serializes AppSettings.Default, not an object passed in, and writes it to fileName.
        /// Failures are shown to the user in an error box instead of being thrown, so callers
        /// cannot tell whether the write succeeded.
        /// </summary>
        public static void Save(string fileName)
        {
            try
            {
                // The root name comes from AppSettingsXml.Constants.Root, and the version stamped
                // on it is CurrentVersion, which Load later reads back from the version attribute.
                var element = AppSettingsXml.ElementBuilder.BuildElement(AppSettingsXml.Constants.Root, AppSettings.Default, CurrentVersion);
                var document = new XDocument(element);
                document.Save(fileName);
            }
            catch (Exception exception)
            {
                UniformMessageBox.ShowError(exception.Message);
            }
        }

        /// <summary>
        /// Calls the static overload with the default path. What gets written is therefore the
        /// Default instance's state, whichever instance this is called on.
        /// </summary>
        public void Save()
        {
            AppSettings.Save(DefaultFileLocation);
        }

        /// <summary>
        /// Only checks that a file exists at the default location; it says nothing about whether
        /// that file will load.
        /// </summary>
        public static bool Exists
        {
            get { return File.Exists(DefaultFileLocation); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Written into the version attribute by Save and handed to ReadAsInteger during Load.
        /// Every element below registers only a version 1 mapping.
        /// </summary>
        public static readonly int CurrentVersion = 1;

        public static readonly bool IsVirtualizingMaterialCollectionDefault = true;
        /// <summary>
        /// Each AtomicElement pairs the backing field's name with the default value and a list of
        /// AtomicVersion entries. The name is taken with nameof, so it follows renames of the
        /// field. Each entry holds a version number, the XML name constant, a reader and a builder.
        /// Every other setting below repeats this shape.
        /// </summary>
        public static readonly AtomicElement<bool> IsVirtualizingMaterialCollectionElement = new AtomicElement<bool>(nameof(_isVirtualizingMaterialCollection), IsVirtualizingMaterialCollectionDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.IsVirtualizingMaterialCollection, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Field initializers give every new instance its defaults; both Load's fallback and Reset
        /// rely on them.
        /// </summary>
        private bool _isVirtualizingMaterialCollection= IsVirtualizingMaterialCollectionDefault;
        public bool IsVirtualizingMaterialCollection
        {
            get => _isVirtualizingMaterialCollection;
            set => Set(() => IsVirtualizingMaterialCollection, ref _isVirtualizingMaterialCollection, value);
        }

        public static readonly bool IsAutoSelectingFirstMaterialDefault = true;
        public static readonly AtomicElement<bool> IsAutoSelectingFirstMaterialElement = new AtomicElement<bool>(nameof(_isAutoSelectingFirstMaterial), IsAutoSelectingFirstMaterialDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.IsAutoSelectingFirstMaterial, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        private bool _isAutoSelectingFirstMaterial = IsAutoSelectingFirstMaterialDefault;
        public bool IsAutoSelectingFirstMaterial
        {
            get => _isAutoSelectingFirstMaterial;
            set => Set(() => IsAutoSelectingFirstMaterial, ref _isAutoSelectingFirstMaterial, value);
        }


        // List of server names used by the inspection controls
        // which may not be this instance of the application
        public static readonly AtomicElement<List<NamedPipeServerNameItem>> ServerNamesElement = new AtomicElement<List<NamedPipeServerNameItem>>(nameof(_serverNames), () => ServerNamesDefault,
            new AtomicVersion<List<NamedPipeServerNameItem>>(1, AppSettingsXml.Constants.V0001.ServerNames, NamedPipeServerNameItemXml.ObjectBuilder.BuildList, NamedPipeServerNameItemXml.ElementBuilder.BuildFromList));

        /// <summary>
        /// Initialized from ServerNamesDefault, which builds a new empty list, so separate
        /// instances do not share one list.
        /// </summary>
        private List<NamedPipeServerNameItem> _serverNames = AppSettings.ServerNamesDefault;
        /// <summary>
        /// A getter rather than a field, so every call returns a fresh empty list.
        /// ServerNamesElement likewise receives it through a delegate rather than a stored value.
        /// </summary>
        public static List<NamedPipeServerNameItem> ServerNamesDefault
        {
            get { return new List<NamedPipeServerNameItem>(); }
        }

        /// <summary>
        /// Adding or removing items in the returned list bypasses this setter, so no notification
        /// is raised from here for such changes.
        /// </summary>
        public List<NamedPipeServerNameItem> ServerNames
        {
            get => _serverNames;
            set => Set(() => ServerNames, ref _serverNames, value);
        }

        // The server name last used to connect from the inspection controls.
        public static readonly string ServerNameDefault = ".";
        public static readonly AtomicElement<string> ServerNameElement = new AtomicElement<string>(nameof(_serverName), ServerNameDefault,
            new AtomicVersion<string>(1, AppSettingsXml.Constants.V0001.ServerName, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));

        private string _serverName = AppSettings.ServerNameDefault;
        public string ServerName
        {
            get => _serverName;
            set => Set(() => ServerName, ref _serverName, value);
        }

        // Remember the current sort by 
        public static readonly SortBy SortByDefault = SortBy.Name;
        public static readonly AtomicElement<SortBy> SortByElement = new AtomicElement<SortBy>(nameof(_sortBy), SortByDefault,
            new AtomicVersion<SortBy>(1, AppSettingsXml.Constants.V0001.SortBy, AtomicReader.ReadAsEnum<SortBy>, AtomicBuilder.BuildAsIs));

        private SortBy _sortBy = AppSettings.SortByDefault;
        public event EventHandler SortByChanged;
        /// <summary>
        /// The setter raises SortByChanged after Set without checking whether the value changed.
        /// Listeners hear every assignment, including one that repeats the current value. SortOrder
        /// and Filters follow the same pattern.
        /// </summary>
        public SortBy SortBy
        {
            get { return _sortBy; }
            set { Set(() => SortBy, ref _sortBy, value); SortByChanged?.Invoke(this, EventArgs.Empty); }
        }

        // Remember the current sort order 
        public static readonly SortOrder SortOrderDefault = SortOrder.Ascending;
        public static readonly AtomicElement<SortOrder> SortOrderElement = new AtomicElement<SortOrder>(nameof(_sortOrder), SortOrderDefault,
            new AtomicVersion<SortOrder>(1, AppSettingsXml.Constants.V0001.SortOrder, AtomicReader.ReadAsEnum<SortOrder>, AtomicBuilder.BuildAsIs));

        private SortOrder _sortOrder = AppSettings.SortOrderDefault;
        public event EventHandler SortOrderChanged;
        public SortOrder SortOrder
        {
            get { return _sortOrder; }
            set { Set(() => SortOrder, ref _sortOrder, value); SortOrderChanged?.Invoke(this, EventArgs.Empty); }
        }

        // Remember the current filters
        public static readonly FilterBy FiltersDefault = FilterBy.None;
        public static readonly AtomicElement<FilterBy> FiltersElement = new AtomicElement<FilterBy>(nameof(_filters), FiltersDefault,
            new AtomicVersion<FilterBy>(1, AppSettingsXml.Constants.V0001.Filters, AtomicReader.ReadAsEnum<FilterBy>, AtomicBuilder.BuildAsIs));

        private FilterBy _filters = AppSettings.FiltersDefault;
        public event EventHandler FiltersChanged;
        public FilterBy Filters
        {
            get { return _filters; }
            set { Set(() => Filters, ref _filters, value); FiltersChanged?.Invoke(this, EventArgs.Empty); }
        }

        // Remember that searches should also look in subgroups
        public static readonly bool SearchSubgroupsDefault = true;
        /// <summary>
        /// This element and the two after it receive their default through a delegate, unlike most
        /// neighbours, which pass the value directly.
        /// </summary>
        public static readonly AtomicElement<bool> SearchSubgroupsElement = new AtomicElement<bool>(nameof(_searchSubgroups), () => SearchSubgroupsDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.SearchSubgroups, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        private bool _searchSubgroups = AppSettings.SearchSubgroupsDefault;
        public bool SearchSubgroups
        {
            get => _searchSubgroups;
            set => Set(() => SearchSubgroups, ref _searchSubgroups, value);
        }

        // Remember the selected search group
        public static readonly SearchGroup SelectedSearchGroupDefault = SearchGroup.Current;
        public static readonly AtomicElement<SearchGroup> SelectedSearchGroupElement = new AtomicElement<SearchGroup>(nameof(_selectedSearchGroup), () => SelectedSearchGroupDefault,
            new AtomicVersion<SearchGroup>(1, AppSettingsXml.Constants.V0001.SelectedSearchGroup, AtomicReader.ReadAsEnum<SearchGroup>, AtomicBuilder.BuildAsIs));

        private SearchGroup _selectedSearchGroup = AppSettings.SelectedSearchGroupDefault;
        public SearchGroup SelectedSearchGroup
        {
            get => _selectedSearchGroup;
            set => Set(() => SelectedSearchGroup, ref _selectedSearchGroup, value);
        }

        // The fields to search by
        public static readonly SearchFields SearchFieldsDefault = SearchFields.Name;
        public static readonly AtomicElement<SearchFields> SearchFieldsElement = new AtomicElement<SearchFields>(nameof(_searchFields), () => SearchFieldsDefault,
            new AtomicVersion<SearchFields>(1, AppSettingsXml.Constants.V0001.SearchFields, AtomicReader.ReadAsEnum<SearchFields>, AtomicBuilder.BuildAsIs));

        private SearchFields _searchFields = AppSettings.SearchFieldsDefault;
        public SearchFields SearchFields
        {
            get => _searchFields;
            set => Set(() => SearchFields, ref _searchFields, value);
        }

        // Remember the current comparison option
        public static readonly bool IsReplacingInSourceGroupForComparisonDefault = true;
        public static readonly AtomicElement<bool> IsReplacingInSourceGroupForComparisonElement = new AtomicElement<bool>(nameof(_isReplacingInSourceGroupForComparison), IsReplacingInSourceGroupForComparisonDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.IsReplacingInSourceGroupForComparison, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        private bool _isReplacingInSourceGroupForComparison = AppSettings.IsReplacingInSourceGroupForComparisonDefault;
        public bool IsReplacingInSourceGroupForComparison
        {
            get => _isReplacingInSourceGroupForComparison;
            set => Set(() => IsReplacingInSourceGroupForComparison, ref _isReplacingInSourceGroupForComparison, value);
        }

        // Remember what option should be used for import
        public static readonly MaterialLibraryImportOptions SelectedImportOptionDefault = MaterialLibraryImportOptions.CloneToDestinationGroupWithNewId;
        public static readonly AtomicElement<MaterialLibraryImportOptions> SelectedImportOptionElement = new AtomicElement<MaterialLibraryImportOptions>(nameof(_selectedImportOption), SelectedImportOptionDefault,
            new AtomicVersion<MaterialLibraryImportOptions>(1, AppSettingsXml.Constants.V0001.SelectedImportOption, AtomicReader.ReadAsEnum<MaterialLibraryImportOptions>, AtomicBuilder.BuildAsIs));

        private MaterialLibraryImportOptions _selectedImportOption = AppSettings.SelectedImportOptionDefault;
        public MaterialLibraryImportOptions SelectedImportOption
        {
            get => _selectedImportOption;
            set => Set(() => SelectedImportOption, ref _selectedImportOption, value);
        }

        // Remember whether to assign a texture color to a material color when applying a texture
        public static readonly bool IsAssigningTextureColorToMaterialDefault = true;
        public static readonly AtomicElement<bool> IsAssigningTextureColorToMaterialElement = new AtomicElement<bool>(nameof(_isAssigningTextureColorToMaterial), IsAssigningTextureColorToMaterialDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.IsAssigningTextureColorToMaterial, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        private bool _isAssigningTextureColorToMaterial = AppSettings.IsAssigningTextureColorToMaterialDefault;
        public bool IsAssigningTextureColorToMaterial
        {
            get => _isAssigningTextureColorToMaterial;
            set => Set(() => IsAssigningTextureColorToMaterial, ref _isAssigningTextureColorToMaterial, value);
        }

        public static readonly double GroupPanelGridWidthDefault = 0.8;
        /// <summary>
        /// Stores only the numeric part of the group panel's grid length. The unit is a separate
        /// setting, and GroupPanelGridLength combines the two.
        /// </summary>
        public static readonly AtomicElement<double> GroupPanelLengthElement = new AtomicElement<double>(nameof(_groupPanelGridWidth), GroupPanelGridWidthDefault,
            new AtomicVersion<double>(1, AppSettingsXml.Constants.V0001.GroupPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

        private double _groupPanelGridWidth = AppSettings.GroupPanelGridWidthDefault;

        public double GroupPanelGridWidth
        {
            get => _groupPanelGridWidth;
            set => Set(() => GroupPanelGridWidth, ref _groupPanelGridWidth, value);
        }

        public static readonly GridUnitType GroupPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> GroupPanelGRidUnitTypeElement = new AtomicElement<GridUnitType>(nameof(_groupPanelGridUnitType), GroupPanelGridUnitTypeDefault,
            new AtomicVersion<GridUnitType>(1, AppSettingsXml.Constants.V0001.GroupPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs));

        private GridUnitType _groupPanelGridUnitType = AppSettings.GroupPanelGridUnitTypeDefault;

        public GridUnitType GroupPanelGridUnitType
        {
            get => _groupPanelGridUnitType;
            set => Set(() => GroupPanelGridUnitType, ref _groupPanelGridUnitType, value);
        }

        /// <summary>
        /// Built on each read from width and unit; for example, 0.8 with Star gives a GridLength of
        /// 0.8*. Set is given only each part's own name, so no notification carries this composite
        /// name unless raised explicitly, as ResetAllGridLengths does.
        /// </summary>
        public GridLength GroupPanelGridLength
        {
            get => new GridLength(GroupPanelGridWidth, GroupPanelGridUnitType);

            // Assigns width then unit as two separate notifications. Between them the pair briefly
            // holds the new width with the old unit.
            set
            {
                GroupPanelGridWidth = value.Value;
                GroupPanelGridUnitType = value.GridUnitType;
            }
        }

        public static readonly double MaterialPanelGridWidthDefault = 1.0;
        public static readonly AtomicElement<double> MaterialPanelGridWidthElement = new AtomicElement<double>(nameof(_materialPanelGridWidth), MaterialPanelGridWidthDefault,
            new AtomicVersion<double>(1, AppSettingsXml.Constants.V0001.MaterialPanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

        private double _materialPanelGridWidth = AppSettings.MaterialPanelGridWidthDefault;
        public double MaterialPanelGridWidth
        {
            get => _materialPanelGridWidth;
            set => Set(() => MaterialPanelGridWidth, ref _materialPanelGridWidth, value);
        }

        public static readonly GridUnitType MaterialPanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> MaterialPanelGridUnitTypeElement = new AtomicElement<GridUnitType>(nameof(_materialPanelGridUnitType), MaterialPanelGridUnitTypeDefault,
            new AtomicVersion<GridUnitType>(1, AppSettingsXml.Constants.V0001.MaterialPanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs));

        private GridUnitType _materialPanelGridUnitType = AppSettings.MaterialPanelGridUnitTypeDefault;

        public GridUnitType MaterialPanelGridUnitType
        {
            get => _materialPanelGridUnitType;
            set => Set(() => MaterialPanelGridUnitType, ref _materialPanelGridUnitType, value);
        }

        /// <summary>
        /// Same split as the group panel; the defaults of 1.0 and Star give 1*.
        /// </summary>
        public GridLength MaterialPanelGridLength
        {
            get => new GridLength(MaterialPanelGridWidth, MaterialPanelGridUnitType);

            set
            {
                MaterialPanelGridWidth = value.Value;
                MaterialPanelGridUnitType = value.GridUnitType;
            }
        }

        public static readonly double WorkspacePanelGridWidthDefault = 1.0;
        public static readonly AtomicElement<double> WorkspacePanelGridWidthElement = new AtomicElement<double>(nameof(_workspacePanelGridWidth), WorkspacePanelGridWidthDefault,
            new AtomicVersion<double>(1, AppSettingsXml.Constants.V0001.WorkspacePanelGridWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

        private double _workspacePanelGridWidth = AppSettings.WorkspacePanelGridWidthDefault;
        public double WorkspacePanelGridWidth
        {
            get => _workspacePanelGridWidth;
            set => Set(() => WorkspacePanelGridWidth, ref _workspacePanelGridWidth, value);
        }

        public static readonly GridUnitType WorkspacePanelGridUnitTypeDefault = GridUnitType.Star;
        public static readonly AtomicElement<GridUnitType> WorkspacePanelGridUnitTypeElement = new AtomicElement<GridUnitType>(nameof(_workspacePanelGridUnitType), WorkspacePanelGridUnitTypeDefault,
            new AtomicVersion<GridUnitType>(1, AppSettingsXml.Constants.V0001.WorkspacePanelGridUnitType, AtomicReader.ReadAsEnum<GridUnitType>, AtomicBuilder.BuildAsIs));
        private GridUnitType _workspacePanelGridUnitType = AppSettings.WorkspacePanelGridUnitTypeDefault;
        public GridUnitType WorkspacePanelGridUnitType
        {
            get => _workspacePanelGridUnitType;
            set => Set(() => WorkspacePanelGridUnitType, ref _workspacePanelGridUnitType, value);
        }

        /// <summary>
        /// Same split again for the workspace panel; its defaults of 1.0 and Star also give 1*.
        /// </summary>
        public GridLength WorkspacePanelGridLength
        {
            get => new GridLength(WorkspacePanelGridWidth, WorkspacePanelGridUnitType);

            set
            {
                WorkspacePanelGridWidth = value.Value;
                WorkspacePanelGridUnitType = value.GridUnitType;
            }
        }

        #endregion

        /// <summary>
        /// Restores the six width and unit parts of the three panels to their defaults. Their
        /// setters announce only the part names, so the three composite GridLength properties are
        /// raised afterwards. Nothing is saved here.
        /// </summary>
        public void ResetAllGridLengths()
        {
            GroupPanelGridWidth = GroupPanelGridWidthDefault;
            GroupPanelGridUnitType = GroupPanelGridUnitTypeDefault;
            MaterialPanelGridWidth = MaterialPanelGridWidthDefault;
            MaterialPanelGridUnitType = MaterialPanelGridUnitTypeDefault;
            WorkspacePanelGridWidth = WorkspacePanelGridWidthDefault;
            WorkspacePanelGridUnitType = WorkspacePanelGridUnitTypeDefault;
            RaisePropertyChanged(() => GroupPanelGridLength);
            RaisePropertyChanged(() => MaterialPanelGridLength);
            RaisePropertyChanged(() => WorkspacePanelGridLength);
        }

        #region Interfaces

        // Implemented explicitly, we don't want to expose this yet
        // but we do need it in the shareable settings
        int IThemeSettings.SelectedThemeIndex { get => SelectedThemeIndex; set => SelectedThemeIndex = value; }

        #endregion

    }
}
