/*
 * Maps the editor's AppSettings to and from XML by file version. ElementBuilder writes an element
 * carrying a Version attribute and the property elements from the builder of the chosen version.
 * ObjectBuilder hands an element and its version to AtomicReader together with its own version
 * table, and problems go to the error record. Version 1 is the only one registered on either side,
 * and both sides go through the shared atomic property helpers with that version number.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.MaterialLibrary.Editor
{
    /// <summary>
    /// Reads and writes the editor's user settings file, one builder per file version.
    /// </summary>
    internal static class AppSettingsXml
    {
        #region Constants

        internal static class Constants
        {
            public static readonly XName Root = XName.Get("Settings");
            /// <summary>
            /// Name of the attribute BuildElement puts on the written element to record which
            /// builder version produced it.
            /// </summary>
            public static readonly XName Version = XName.Get("Version");

            /// <summary>
            /// Renaming any of these changes the XML written and read for version 1 files.
            /// </summary>
            public static class V0001
            {
                public static readonly XName Filters = XName.Get("Filters");
                public static readonly XName GroupPanelGridUnitType = XName.Get("GroupPanelGridUnitType");
                public static readonly XName GroupPanelGridWidth = XName.Get("GroupPanelGridWidth");
                public static readonly XName IsAssigningTextureColorToMaterial = XName.Get("IsAssigningTextureColorToMaterial");
                public static readonly XName IsAutoSelectingFirstMaterial = XName.Get("IsAutoSelectingFirstMaterial");
                public static readonly XName IsReplacingInSourceGroupForComparison = XName.Get("IsReplacingInSourceGroupForComparison");
                public static readonly XName IsVirtualizingMaterialCollection = XName.Get("IsVirtualizingMaterialCollection");
                public static readonly XName MaterialPanelGridUnitType = XName.Get("MaterialPanelGridUnitType");
                public static readonly XName MaterialPanelGridWidth = XName.Get("MaterialPanelGridWidth");
                public static readonly XName SearchFields = XName.Get("SearchFields");
                public static readonly XName SearchSubgroups = XName.Get("SearchSubgroups");
                public static readonly XName SelectedImportOption = XName.Get("SelectedImportOption");
                public static readonly XName SelectedSearchGroup = XName.Get("SelectedSearchGroup");
                public static readonly XName ServerName = XName.Get("ServerName");
                public static readonly XName ServerNames = XName.Get("ServerNames");
                public static readonly XName SortBy = XName.Get("SortBy");
                public static readonly XName SortOrder = XName.Get("SortOrder");
                public static readonly XName WorkspacePanelGridUnitType = XName.Get("WorkspacePanelGridUnitType");
                public static readonly XName WorkspacePanelGridWidth = XName.Get("WorkspacePanelGridWidth");
            }
        }

        #endregion

        #region ElementBuilder

        internal static class ElementBuilder
        {
            /// <summary>
            /// Built once, on first use of the class, from the version table below; each key is a
            /// file version and each value writes the settings' child elements for that version.
            /// </summary>
            private static AtomicElementBuilderDictionary<AppSettings> Builders { get; } = new AtomicElementBuilderDictionary<AppSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<AppSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<AppSettings>>
                {
                    {1, Build0001}
                };
            }

            /// <summary>
            /// Builds the element of the settings in the given version; an unknown version is
            /// written in the newest one, and the version written is the one used.
            /// </summary>
            public static XElement BuildElement(XName name, AppSettings data, int version)
            {
                // Falls back to the last entry the dictionary enumerates; with only version 1
                // registered, a request for version 5 writes version 1, and the attribute says
                // Version 1.
                var builderVersion = (Builders.ContainsKey(version)) ? version : Builders.Last().Key;
                var versionAttribute = new XAttribute(Constants.Version, builderVersion);
                var builder = Builders[builderVersion];
                // The version attribute comes first, and the builder's elements become the
                // element's children.
                return new XElement(name, versionAttribute, builder(data));
            }

            private static IEnumerable<XElement> Build0001(AppSettings data)
            {
                // Passes version 1 to the shared property-element builder, which returns the
                // settings' properties as child elements.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        #endregion

        #region ObjectBuilder

        internal static class ObjectBuilder
        {
            /// <summary>
            /// The reading counterpart of the writer's table, keyed by the same version numbers, so
            /// adding a version means adding an entry to both tables.
            /// </summary>
            private static AtomicObjectBuilderDictionary<AppSettings> Builders { get; } = new AtomicObjectBuilderDictionary<AppSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<AppSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<AppSettings>>
                {
                    {1, Build0001}
                };
            }

            /// <summary>
            /// Builds the settings from an element of the given version; problems go to
            /// errorRecord.
            /// </summary>
            public static AppSettings BuildObject(XElement element, int version, AtomicErrorRecord errorRecord)
            {
                // Leaves the choice of builder for the given version to AtomicReader; what happens
                // with an unregistered version depends on that reader.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static AppSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Reads the settings' properties back from the element as version 1, reporting
                // problems to the shared error record.
                return AtomicReader.BuildObject<AppSettings>(element, 1, errorRecord);
            }
        }

        #endregion
    }
}
