using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server
{
    #region AppSettingsXml Auto Generated

    /// <summary>
    /// This is an auto generated file (see goo in elements definitions).
    /// NOTE: For derived classes, place attributes that are read or written before other elements so
    /// that attributes will be known when elements are read.
    /// </summary>
    internal static class AppSettingsXml
    {
        #region Constants

        /// <summary>
        /// Element names used in the settings XML; each version's names live in their own nested
        /// class.
        /// </summary>
        internal static class Constants
        {
            public static readonly XName Root = XName.Get("Settings");
            public static readonly XName Version = XName.Get("Version");

            /// <summary>
            /// Renaming any of these changes the XML written and read for version 1 files, so older
            /// files would no longer match.
            /// </summary>
            public static class V0001
            {
                public static readonly XName LibraryLocation = XName.Get("LibraryLocation");
                public static readonly XName SaveIdleDuration = XName.Get("SaveIdleDuration");
                public static readonly XName LastAutoSaveTime = XName.Get("LastAutoSaveTime");
                public static readonly XName BackupSchedule = XName.Get("BackupSchedule");
                public static readonly XName BackupDays = XName.Get("BackupDays");
                public static readonly XName BackupStartTime = XName.Get("BackupStartTime");
                public static readonly XName BackupStopTime = XName.Get("BackupStopTime");
                public static readonly XName BackupLocation = XName.Get("BackupLocation");
                public static readonly XName BackupSortingName = XName.Get("BackupSortingName");
                public static readonly XName BackupSortingDirection = XName.Get("BackupSortingDirection");
                public static readonly XName BackupMaintenance = XName.Get("BackupMaintenance");
                public static readonly XName BackupKeepValue = XName.Get("BackupKeepValue");
                public static readonly XName BackupAgeOption = XName.Get("BackupAgeOption");
                public static readonly XName SecurityRoles = XName.Get("SecurityRoles");
                public static readonly XName SecurityUsers = XName.Get("SecurityUsers");
                public static readonly XName SecurityPermissions = XName.Get("SecurityPermissions");
                public static readonly XName SecurityRulesForEveryone = XName.Get("SecurityRulesForEveryone");
                public static readonly XName SecurityRulesForUser = XName.Get("SecurityRulesForUser");
                public static readonly XName DiscoveryDescription = XName.Get("DiscoveryDescription");
                public static readonly XName DefaultMaterialGroups = XName.Get("DefaultMaterialGroups");
                public static readonly XName SelectedImportOption = XName.Get("SelectedImportOption");
                public static readonly XName TerminateServerOnLastClient = XName.Get("TerminateServerOnLastClient");
                public static readonly XName IsSendingTextureStripsToClients = XName.Get("IsSendingTextureStripsToClients");
                public static readonly XName TextureStripQualityLevel = XName.Get("TextureStripQualityLevel");
            }
        }

        #endregion

        #region ElementBuilder

        internal static class ElementBuilder
        {
            /// <summary>
            /// Built once, on the first use of this class, from the version table below.
            /// </summary>
            private static AtomicElementBuilderDictionary<AppSettings> Builders { get; } = new AtomicElementBuilderDictionary<AppSettings>(GetBuilders());

            #region Builders Per Version

            /// <summary>
            /// Get the cumulative builders for all versions.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<AppSettings>> GetBuilders()
            {
                // Each entry maps a file version to the builder that writes it. A new version
                // needs a new key and builder here, or it cannot be written.
                return new Dictionary<int, AtomicElementBuilderMethod<AppSettings>>
                {
                    {1, Build0001}
                };
            }

            #endregion

            #region Build (and finalization)

            /// <summary>
            /// Build necessary elements based on the origional object and its version.
            /// </summary>
            /// <param name="name">The name of the returned element.</param>
            /// <param name="data">The original object.</param>
            /// <param name="version">The version of the returned element (if this doesn't match the data version, keys will be dropped or defaulted and new keys added set to their default values).</param>
            /// <returns>The built element.</returns>
            public static XElement BuildElement(XName name, AppSettings data, int version)
            {
                // An unknown version falls back to the last builder in the table. For example,
                // asking for 5 while only 1 exists writes version 1. This relies on the table
                // listing its newest version last.
                var builderVersion = (Builders.ContainsKey(version)) ? version : Builders.Last().Key;
                // The version written is the one actually used, not the one asked for, so a reader
                // sees the true layout.
                var versionAttribute = new XAttribute(Constants.Version, builderVersion);
                var builder = Builders[builderVersion];
                return new XElement(name, versionAttribute, builder(data));
            }

            private static IEnumerable<XElement> Build0001(AppSettings data)
            {
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }

            #endregion
        }

        #endregion

        #region ObjectBuilder

        internal static class ObjectBuilder
        {
            /// <summary>
            /// Built once, on the first use of this class, from the version table below.
            /// </summary>
            private static AtomicObjectBuilderDictionary<AppSettings> Builders { get; } = new AtomicObjectBuilderDictionary<AppSettings>(GetBuilders());

            #region Builders Per Version

            /// <summary>
            /// Get the cumulative builders for all versions.
            /// </summary>
            private static Dictionary<int, AtomicObjectBuilderMethod<AppSettings>> GetBuilders()
            {
                // Each entry maps a file version to the reader for that layout; a version missing
                // here cannot be read.
                return new Dictionary<int, AtomicObjectBuilderMethod<AppSettings>>
                {
                    {1, Build0001}
                };
            }

            #endregion

            #region BuildObject (and finalization)

            /// <summary>
            /// Build an object based on element and version.
            /// </summary>
            /// <param name="element">The element to build from.</param>
            /// <param name="version">The version of element.</param>
            /// <param name="errorRecord">Records any errors</param>
            /// <returns>The built object.</returns>
            public static AppSettings BuildObject(XElement element, int version, AtomicErrorRecord errorRecord)
            {
                // Chooses the reader for the given version and logs problems to errorRecord.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static AppSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<AppSettings>(element, 1, errorRecord);
            }

            #endregion
        }

        #endregion
    }

    #endregion
}
