using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;
using Quaneren.Common.UI;
using Quaneren.Common.UI.About;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.PartLibrary.Composition;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Unity;

namespace Quaneren.PartLibrary
{
    /// <summary>
    /// Define the settings for this application.
    /// </summary>
    [AtomicInstance]
    public class AppSettings : UiSettingsBase
    {
        /// <summary>
        /// Filled lazily by Default on first read and never replaced afterwards; Reload and Reset
        /// copy values into this same instance so existing bindings keep working.
        /// </summary>
        private static AppSettings _default;

        /// <summary>
        /// The current version of the application settings.
        /// </summary>
        public static readonly int CurrentVersion = 1;


        /// <summary>
        /// Hidden option that is always enabled and is not offered in the user interface.
        /// </summary>
        public bool AnnoyGary => true;

        /// <summary>
        /// The default location for the settings file.
        /// </summary>
        public static string DefaultFileLocation => Path.Combine(ApplicationContainer.ApplicationDataPath, "user.settings");


        /// <summary>
        /// The default location for log files (if any).
        /// </summary>
        public static string DefaultLogFileLocation => Path.Combine(ApplicationContainer.ApplicationDataPath, "user.settings.log");


        /// <summary>
        /// Get the default instance of the application settings.
        /// </summary>
        public static AppSettings Default => _default ?? (_default = Load(DefaultFileLocation));


        /// <summary>
        /// Load the settings from a file reference.
        /// </summary>
        public static AppSettings Load(string fileName)
        {
            // Return default settings if the file does not exist
            if (!File.Exists(fileName))
            {
                // A missing file is the normal first-run case, so defaults are returned and no log
                // file is written.
                return new AppSettings();
            }

            // Load an error list
            var errorList = new AtomicErrorRecord();

            // Try to load the XML document
            XDocument document;
            try
            {
                document = XDocument.Load(fileName);
            }
            catch (System.Xml.XmlException)
            {
                // A corrupt or partly written file gives default settings
                return new AppSettings();
            }
            // An early return here skips the log write further down, so the message added to
            // errorList is never written out.
            if (document.Root == null)
            {
                errorList.Add("Missing root element.");

                // Return default settings
                return new AppSettings();
            }

            // Get the version attribute
            var versionAttribute = document.Root.Attribute(AppSettingsXmlConstants.Version);
            // As with the missing root, this early return drops the error record and gives default
            // settings.
            if (versionAttribute == null)
            {
                errorList.Add("Missing version attribute on application settings.");

                // Return default settings
                return new AppSettings();
            }

            // Try to read the version number as an integer
            var version = AtomicReader.ReadAsInteger(versionAttribute.Value, () => CurrentVersion, errorList);
            // When the version text is not an integer, CurrentVersion is used in its place, so a
            // file with a corrupt version is still read with the version 1 layout.
            var settings = AppSettingsXmlReader.BuildObject(document.Root, version, errorList);

            // Write out the error record if any
            errorList.WriteToFile(DefaultLogFileLocation, new AboutProduct(true).Version);

            // Return the result
            return settings;
        }


        /// <summary>
        /// Copy over the local settings with a copy of a given settings object.
        /// </summary>
        private void CopyFrom(AppSettings settings)
        {
            // Values are copied into this instance rather than replacing it, because Default and
            // every binding hold a reference to this object.
            AtomicReflectionUtilities.CopyFrom(settings, this);

            // Signal that all values have changed.
            RaisePropertyChanged();
        }


        /// <summary>
        /// Revert back to the last state that was saved to the default settings file, discarding any unsaved changes.
        /// </summary>
        public void Reload()
        {
            // Reads the file again, so any change made since the last Save is lost.
            CopyFrom(Load(DefaultFileLocation));
        }


        /// <summary>
        /// Reset the current settings to default settings.
        /// </summary>
        public void Reset()
        {
            // Only values in memory change; the file keeps the old values until Save is called.
            CopyFrom(new AppSettings());
        }


        /// <summary>
        /// Save the settings to a file reference.
        /// </summary>
        public static void Save(string fileName)
        {
            // Always writes Default, whichever instance Save was called on, and always at
            // CurrentVersion.
            try
            {
                // Build a standard element of the data
                var element = AppSettingsXmlBuilder.BuildElement(AppSettingsXmlConstants.Root, Default, CurrentVersion);

                // Build a document containing the root element
                var document = new XDocument(element);

                // Save the document
                document.Save(fileName);
            }
            catch (Exception failure)
            {
                // Failures are reported to the user and not rethrown, so a window that is closing
                // still closes when the file cannot be written.
                UniformMessageBox.ShowError(failure.Message);
            }
        }


        /// <summary>
        /// Save the settings to the default application settings location.
        /// </summary>
        public void Save()
        {
            Save(DefaultFileLocation);
        }


        /// <summary>
        /// Get the tool collection for the application.
        /// </summary>
        public ToolCollection ToolCollection => ApplicationContainer.Default.Resolve<IToolCollectionSource>().GetToolCollection();


        /// <summary>
        /// DisableDataCollection
        /// </summary>
        public static readonly bool DisableDataCollectionDefault = false;
        /// <summary>
        /// The name given is the backing field, not the property, and the version number 1 links
        /// this element to Build0001 in both the builder and the reader. Every AtomicElement in
        /// this class follows the same pattern.
        /// </summary>
        public static readonly AtomicElement<bool> DisableDataCollectionElement = new AtomicElement<bool>(nameof(_disableDataCollection), DisableDataCollectionDefault,
            new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.DisableDataCollection, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
        private bool _disableDataCollection = DisableDataCollectionDefault;
        public bool DisableDataCollection
        {
            get { return _disableDataCollection; }
            set { Set(() => DisableDataCollection, ref _disableDataCollection, value); }
        }


        /// <summary>
        /// HideUnlockDialog
        /// </summary>
        public static readonly bool HideUnlockDialogDefault = false;
        public static readonly AtomicElement<bool> HideUnlockDialogElement = new AtomicElement<bool>(nameof(_hideUnlockDialog), HideUnlockDialogDefault,
            new AtomicVersion<bool>(1, AppSettingsXmlConstants.V0001.HideUnlockDialog, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
        private bool _hideUnlockDialog = HideUnlockDialogDefault;
        public bool HideUnlockDialog
        {
            get { return _hideUnlockDialog; }
            set { Set(() => HideUnlockDialog, ref _hideUnlockDialog, value); }
        }


        /// <summary>
        /// PartsTableSortMemberPath
        /// </summary>
        public static readonly string PartsTableSortMemberPathDefault = String.Empty;
        public static readonly AtomicElement<string> PartsTableSortMemberPathElement = new AtomicElement<string>(nameof(_partsTableSortMemberPath), PartsTableSortMemberPathDefault,
            new AtomicVersion<string>(1, AppSettingsXmlConstants.V0001.PartsTableSortMemberPath, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
        private string _partsTableSortMemberPath = PartsTableSortMemberPathDefault;
        public string PartsTableSortMemberPath
        {
            get { return _partsTableSortMemberPath; }
            set { Set(() => PartsTableSortMemberPath, ref _partsTableSortMemberPath, value); }
        }


        /// <summary>
        /// PartsTableSortDirection
        /// </summary>
        public static readonly ListSortDirection PartsTableSortDirectionDefault = ListSortDirection.Ascending;
        /// <summary>
        /// The enum is read by its name, so renaming a ListSortDirection member would stop saved
        /// files from matching.
        /// </summary>
        public static readonly AtomicElement<ListSortDirection> PartsTableSortDirectionElement = new AtomicElement<ListSortDirection>(nameof(_partsTableSortDirection), PartsTableSortDirectionDefault,
            new AtomicVersion<ListSortDirection>(1, AppSettingsXmlConstants.V0001.PartsTableSortDirection, AtomicReader.ReadAsEnum<ListSortDirection>, AtomicBuilder.BuildAsIs));
        private ListSortDirection _partsTableSortDirection = PartsTableSortDirectionDefault;
        public ListSortDirection PartsTableSortDirection
        {
            get { return _partsTableSortDirection; }
            set { Set(() => PartsTableSortDirection, ref _partsTableSortDirection, value); }
        }
    }
}
