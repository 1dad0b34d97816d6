/*
 * Static defaults and the XML mapping table for every persisted setting. Each AtomicElement ties a
 * backing field, named by a string, to its default and to a version-1 XML name with a pair of
 * converters. Simple values are read by AtomicReader and written unchanged by
 * AtomicBuilder.BuildAsIs, while collections use the ObjectBuilder and ElementBuilder of their own
 * Xml classes. Load passes the file's version to AppSettingsXml.ObjectBuilder, and Save builds at
 * CurrentVersion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Serialization;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server
{
    public partial class AppSettings
    {
        /// <summary>
        /// Written into the version attribute on save, and used by Load when that attribute can't
        /// be read as an integer. Every element below registers a mapping for version 1 only.
        /// </summary>
        public static readonly int CurrentVersion = 1;

        // Library information.
        public static readonly string LibraryLocationDefault = Path.Combine(DefaultLibraryFolder, DefaultLibraryFileName);
        // Automatic save information


        public static readonly int SaveIdleDurationDefault = 10;

        /// <summary>
        /// Starts at DateTime.MinValue, which is earlier than any real save time.
        /// </summary>
        public static readonly DateTime LastSaveTimeDefault = DateTime.MinValue;

        // Backup
        public static readonly BackupSchedule BackupScheduleDefault = BackupSchedule.Daily;
        /// <summary>
        /// Every day flag starts set, so unchecking days in the UI can go down to one before
        /// AddOrRemoveDay refuses.
        /// </summary>
        public static readonly BackupDays BackupDaysDefault = BackupDays.All;
        /// <summary>
        /// Only the time of day of these two values shows in BackupTimeString, which gives 9:00 PM
        /// to 6:00 AM by default. The AM/PM toggles never move the date part.
        /// </summary>
        public static readonly DateTime BackupStartTimeDefault = DateTime.Parse("2021-11-02 21:00:00");
        public static readonly DateTime BackupStopTimeDefault = DateTime.Parse("2021-11-03 06:00:00");
        /// <summary>
        /// A fixed absolute path, unlike LibraryLocationDefault, which is built from
        /// DefaultLibraryFolder.
        /// </summary>
        public static readonly string BackupLocationDefault = @"C:\Users\Public\Documents\Quaneren\Material Library Backups";
        /// <summary>
        /// Kept as plain text and read back with ReadAsString.
        /// </summary>
        public static readonly string BackupSortingNameDefault = "CreatedOn";
        public static readonly ListSortDirection BackupSortingDirectionDefault = ListSortDirection.Ascending;
        /// <summary>
        /// These bounds are applied by the BackupKeepValue setter. The default of 14 lies between
        /// them.
        /// </summary>
        public static readonly int MinimumBackupKeepCount = 1;
        public static readonly int MaximumBackupKeepCount = 365;
        public static readonly int BackupKeepValueDefault = 14;
        public static readonly BackupAgeOption BackupAgeOptionDefault = BackupAgeOption.Days;
        public static readonly BackupMaintenance BackupMaintenanceDefault = BackupMaintenance.RemoveBasedOnAge;

        // Security
        public static List<SecurityRole> SecurityRolesDefault => new List<SecurityRole>();
        /// <summary>
        /// Expression-bodied, so every read returns a new empty list. Each AppSettings instance and
        /// each element default therefore gets its own collection instead of sharing one mutable
        /// list.
        /// </summary>
        public static List<SecurityUser> SecurityUsersDefault => new List<SecurityUser>();
        public static List<SecurityPermission> SecurityPermissionsDefault => new List<SecurityPermission>();
        public static readonly SecurityRights SecurityRightsForEveryoneDefault = SecurityRights.None;
        public static readonly SecurityRights SecurityRightsForUserDefault = SecurityRights.AllowEditing;

        // Discovery
        public static readonly string DiscoveryDescriptionDefault = "";

        // Default Material Groups
        public static ObservableCollection<DefaultMaterialGroup> DefaultMaterialGroupsDefault => new ObservableCollection<DefaultMaterialGroup>();

        // Import
        public static readonly MaterialLibraryImportOptions SelectedImportOptionDefault = MaterialLibraryImportOptions.OverrideInCurrentGroup;

        // Server Logic
        public static readonly bool TerminateServerOnLastClientDefault = true;
        public static readonly bool IsSendingTextureStripsToClientsDefault = true;
        /// <summary>
        /// These bounds are applied by the TextureStripQualityLevel setter. The default of 75 lies
        /// between them.
        /// </summary>
        public static readonly int MinimumTextureStripQualityLevel = 25;
        public static readonly int MaximumTextureStripQualityLevel = 100;
        public static readonly int TextureStripQualityLevelDefault = 75;
    }

    public partial class AppSettings
    {
        /// <summary>
        /// The first argument is the backing field's name as a string, so renaming _libraryLocation
        /// requires changing this text as well. AtomicVersion gives the version number, the XML
        /// name, the reader and the writer.
        /// </summary>
        public static readonly AtomicElement<string> LibraryLocationElement = new("_libraryLocation", LibraryLocationDefault,
            new AtomicVersion<string>(1, AppSettingsXml.Constants.V0001.LibraryLocation,
                valueConverter: AtomicReader.ReadAsString,
                objectConverter: AtomicBuilder.BuildAsIs<string>));

        /// <summary>
        /// Integers are read with ReadAsInteger and written unchanged.
        /// </summary>
        public static readonly AtomicElement<int> SaveIdleDurationElement = new("_saveIdleDuration", SaveIdleDurationDefault,
            new AtomicVersion<int>(1, AppSettingsXml.Constants.V0001.SaveIdleDuration,
                valueConverter: AtomicReader.ReadAsInteger,
                objectConverter: AtomicBuilder.BuildAsIs<int>));

        /// <summary>
        /// The XML name comes from the LastAutoSaveTime constant, which differs from the property
        /// name LastSaveTime.
        /// </summary>
        public static readonly AtomicElement<DateTime> LastSaveTimeElement = new("_lastSaveTime", LastSaveTimeDefault,
            new AtomicVersion<DateTime>(1, AppSettingsXml.Constants.V0001.LastAutoSaveTime,
                valueConverter: AtomicReader.ReadAsDateTime,
                objectConverter: AtomicBuilder.BuildAsIs<DateTime>));

        /// <summary>
        /// Enums are read through ReadAsEnum&lt;T&gt; for their own type and written unchanged by
        /// BuildAsIs.
        /// </summary>
        public static readonly AtomicElement<BackupSchedule> BackupScheduleElement = new("_backupSchedule", BackupScheduleDefault,
            new AtomicVersion<BackupSchedule>(1, AppSettingsXml.Constants.V0001.BackupSchedule,
                valueConverter: AtomicReader.ReadAsEnum<BackupSchedule>,
                objectConverter: AtomicBuilder.BuildAsIs<BackupSchedule>));

        /// <summary>
        /// The stored value carries the combined day bits that the per-day accessors test with
        /// HasFlag.
        /// </summary>
        public static readonly AtomicElement<BackupDays> BackupDaysElement = new("_backupDays", BackupDaysDefault,
            new AtomicVersion<BackupDays>(1, AppSettingsXml.Constants.V0001.BackupDays,
                valueConverter: AtomicReader.ReadAsEnum<BackupDays>,
                objectConverter: AtomicBuilder.BuildAsIs<BackupDays>));

        /// <summary>
        /// Both backup times are read with ReadAsDateTime, so the full date and time is kept even
        /// though only the time of day is displayed.
        /// </summary>
        public static readonly AtomicElement<DateTime> BackupStartTimeElement = new("_backupStartTime", BackupStartTimeDefault,
            new AtomicVersion<DateTime>(1, AppSettingsXml.Constants.V0001.BackupStartTime,
                valueConverter: AtomicReader.ReadAsDateTime,
                objectConverter: AtomicBuilder.BuildAsIs<DateTime>));

        public static readonly AtomicElement<DateTime> BackupStopTimeElement = new("_backupStopTime", BackupStopTimeDefault,
            new AtomicVersion<DateTime>(1, AppSettingsXml.Constants.V0001.BackupStopTime,
                valueConverter: AtomicReader.ReadAsDateTime,
                objectConverter: AtomicBuilder.BuildAsIs<DateTime>));

        public static readonly AtomicElement<string> BackupLocationElement = new("_backupLocation", BackupLocationDefault,
            new AtomicVersion<string>(1, AppSettingsXml.Constants.V0001.BackupLocation,
                valueConverter: AtomicReader.ReadAsString,
                objectConverter: AtomicBuilder.BuildAsIs<string>));

        public static readonly AtomicElement<string> BackupSortingNameElement = new("_backupSortingName", BackupSortingNameDefault,
            new AtomicVersion<string>(1, AppSettingsXml.Constants.V0001.BackupSortingName,
                valueConverter: AtomicReader.ReadAsString,
                objectConverter: AtomicBuilder.BuildAsIs<string>));

        public static readonly AtomicElement<ListSortDirection> BackupSortingDirectionElement = new("_backupSortingDirection", BackupSortingDirectionDefault,
            new AtomicVersion<ListSortDirection>(1, AppSettingsXml.Constants.V0001.BackupSortingDirection,
                valueConverter: AtomicReader.ReadAsEnum<ListSortDirection>,
                objectConverter: AtomicBuilder.BuildAsIs<ListSortDirection>));

        /// <summary>
        /// Read with ReadAsInteger and stored without going through MinMax in this table.
        /// </summary>
        public static readonly AtomicElement<int> BackupKeepValueElement = new("_backupKeepValue", BackupKeepValueDefault,
            new AtomicVersion<int>(1, AppSettingsXml.Constants.V0001.BackupKeepValue,
                valueConverter: AtomicReader.ReadAsInteger,
                objectConverter: AtomicBuilder.BuildAsIs<int>));

        public static readonly AtomicElement<BackupAgeOption> BackupAgeOptionElement = new("_backupAgeOption", BackupAgeOptionDefault,
            new AtomicVersion<BackupAgeOption>(1, AppSettingsXml.Constants.V0001.BackupAgeOption,
                valueConverter: AtomicReader.ReadAsEnum<BackupAgeOption>,
                objectConverter: AtomicBuilder.BuildAsIs<BackupAgeOption>));

        public static readonly AtomicElement<BackupMaintenance> BackupMaintenanceElement = new("_backupMaintenance", BackupMaintenanceDefault,
            new AtomicVersion<BackupMaintenance>(1, AppSettingsXml.Constants.V0001.BackupMaintenance,
                valueConverter: AtomicReader.ReadAsEnum<BackupMaintenance>,
                objectConverter: AtomicBuilder.BuildAsIs<BackupMaintenance>));

        /// <summary>
        /// Collections take a factory lambda for the default, which gives each use a fresh list
        /// from SecurityRolesDefault. They convert whole XML elements through the SecurityRoleXml
        /// builders instead of reading a single value.
        /// </summary>
        public static readonly AtomicElement<List<SecurityRole>> SecurityRolesElement = new("_securityRoles", () => SecurityRolesDefault,
            new AtomicVersion<List<SecurityRole>>(1, AppSettingsXml.Constants.V0001.SecurityRoles,
                elementConverter: SecurityRoleXml.ObjectBuilder.BuildList,
                objectConverter: SecurityRoleXml.ElementBuilder.BuildFromList));

        /// <summary>
        /// Same pattern as the roles, using the SecurityUserXml builders.
        /// </summary>
        public static readonly AtomicElement<List<SecurityUser>> SecurityUsersElement = new("_securityUsers", () => SecurityUsersDefault,
            new AtomicVersion<List<SecurityUser>>(1, AppSettingsXml.Constants.V0001.SecurityUsers,
                elementConverter: SecurityUserXml.ObjectBuilder.BuildList,
                objectConverter: SecurityUserXml.ElementBuilder.BuildFromList));

        /// <summary>
        /// Same pattern as the roles, using the SecurityPermissionXml builders.
        /// </summary>
        public static readonly AtomicElement<List<SecurityPermission>> SecurityPermissionsElement = new("_securityPermissions", () => SecurityPermissionsDefault,
            new AtomicVersion<List<SecurityPermission>>(1, AppSettingsXml.Constants.V0001.SecurityPermissions,
                elementConverter: SecurityPermissionXml.ObjectBuilder.BuildList,
                objectConverter: SecurityPermissionXml.ElementBuilder.BuildFromList));

        /// <summary>
        /// The XML name constant says Rules while the field and property say Rights. The string
        /// "_securityRightsForEveryone" is the name that matches the backing field.
        /// </summary>
        public static readonly AtomicElement<SecurityRights> SecurityRulesForEveryoneElement = new("_securityRightsForEveryone", SecurityRightsForEveryoneDefault,
            new AtomicVersion<SecurityRights>(1, AppSettingsXml.Constants.V0001.SecurityRulesForEveryone,
                valueConverter: AtomicReader.ReadAsEnum<SecurityRights>,
                objectConverter: AtomicBuilder.BuildAsIs<SecurityRights>));

        public static readonly AtomicElement<SecurityRights> SecurityRulesForUserElement = new("_securityRightsForUser", SecurityRightsForUserDefault,
            new AtomicVersion<SecurityRights>(1, AppSettingsXml.Constants.V0001.SecurityRulesForUser,
                valueConverter: AtomicReader.ReadAsEnum<SecurityRights>,
                objectConverter: AtomicBuilder.BuildAsIs<SecurityRights>));

        /// <summary>
        /// Read with ReadAsString like the other string settings.
        /// </summary>
        public static readonly AtomicElement<string> DiscoveryDescriptionElement = new("_discoveryDescription", DiscoveryDescriptionDefault,
            new AtomicVersion<string>(1, AppSettingsXml.Constants.V0001.DiscoveryDescription,
                valueConverter: AtomicReader.ReadAsString,
                objectConverter: AtomicBuilder.BuildAsIs<string>));

        /// <summary>
        /// Read with BuildObservableCollection so the result matches the ObservableCollection field
        /// type, and written through BuildFromList. The default comes from a lambda so each use
        /// gets a new collection.
        /// </summary>
        public static readonly AtomicElement<ObservableCollection<DefaultMaterialGroup>> DefaultMaterialGroupsElement = new("_defaultMaterialGroups", () => DefaultMaterialGroupsDefault,
            new AtomicVersion<ObservableCollection<DefaultMaterialGroup>>(1, AppSettingsXml.Constants.V0001.DefaultMaterialGroups,
                elementConverter: DefaultMaterialGroupXml.ObjectBuilder.BuildObservableCollection,
                objectConverter: DefaultMaterialGroupXml.ElementBuilder.BuildFromList));

        /// <summary>
        /// The import option enum is read with ReadAsEnum and written unchanged.
        /// </summary>
        public static readonly AtomicElement<MaterialLibraryImportOptions> SelectedImportOptionElement = new("_selectedImportOption", SelectedImportOptionDefault,
            new AtomicVersion<MaterialLibraryImportOptions>(1, AppSettingsXml.Constants.V0001.SelectedImportOption,
                valueConverter: AtomicReader.ReadAsEnum<MaterialLibraryImportOptions>,
                objectConverter: AtomicBuilder.BuildAsIs<MaterialLibraryImportOptions>));

        /// <summary>
        /// Booleans are read with ReadAsBoolean and written unchanged.
        /// </summary>
        public static readonly AtomicElement<bool> TerminateServerOnLastClientElement = new("_terminateServerOnLastClient", TerminateServerOnLastClientDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.TerminateServerOnLastClient,
                valueConverter: AtomicReader.ReadAsBoolean,
                objectConverter: AtomicBuilder.BuildAsIs<bool>));

        public static readonly AtomicElement<bool> IsSendingTextureStripsToClientsElement = new("_isSendingTextureStripsToClients", IsSendingTextureStripsToClientsDefault,
            new AtomicVersion<bool>(1, AppSettingsXml.Constants.V0001.IsSendingTextureStripsToClients,
                valueConverter: AtomicReader.ReadAsBoolean,
                objectConverter: AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// Read with ReadAsInteger, in the same way as SaveIdleDuration and BackupKeepValue.
        /// </summary>
        public static readonly AtomicElement<int> TextureStripQualityLevelElement = new("_textureStripQualityLevel", TextureStripQualityLevelDefault,
            new AtomicVersion<int>(1, AppSettingsXml.Constants.V0001.TextureStripQualityLevel,
                valueConverter: AtomicReader.ReadAsInteger,
                objectConverter: AtomicBuilder.BuildAsIs<int>));
    }
}
