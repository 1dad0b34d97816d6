/*
 * Turns AppSettings into an XML element and back, using a table of writer methods and a table of
 * reader methods, each keyed by file version number, plus the element names each version uses.
 * Writing goes through Builder.BuildElement, which picks a writer, stamps the chosen number in a
 * Version attribute and adds the property elements that AtomicBuilder produces. Reading goes
 * through Reader.BuildObject, which hands the element, the version and an error record to
 * AtomicReader along with the reader table. Child settings objects use the generic BuildChild
 * pair, which carries no version attribute, so the caller supplies the version on both sides. Both
 * tables hold only version 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.PatternSmith
{
    /// <summary>
    /// Reads and writes <see cref="AppSettings"/> as versioned XML: one builder and one reader per
    /// file version, and the element names of each version.
    /// </summary>
    internal static class AppSettingsXml
    {
        /// <summary>
        /// Holds the XML names: the root and version names apply to every file version, while each
        /// nested V class fixes the element names of one version.
        /// </summary>
        internal static class Constants
        {
            /// <summary>
            /// XName.Get with one argument gives a local name with no namespace, and every name in
            /// this class is built the same way.
            /// </summary>
            public static readonly XName Root = XName.Get("Settings");
            /// <summary>
            /// Name of the attribute that BuildElement puts on the settings element to record which
            /// builder version produced its children.
            /// </summary>
            public static readonly XName Version = XName.Get("Version");

            /// <summary>
            /// The element names of version 1 files; renaming one stops older files from loading
            /// that value.
            /// </summary>
            public static class V0001
            {
                public static readonly XName AutoSaveFilesToKeep = XName.Get("AutoSaveFilesToKeep");
                public static readonly XName AutoSaveFolder = XName.Get("AutoSaveFolder");
                public static readonly XName AutoSaveInterval = XName.Get("AutoSaveInterval");
                public static readonly XName AutoSaveLastPurgeDate = XName.Get("AutoSaveLastPurgeDate");
                public static readonly XName AutoSaveOldestToKeep = XName.Get("AutoSaveOldestToKeep");
                public static readonly XName CmdExportOptions = XName.Get("CmdExportOptions");
                public static readonly XName CmdImportOptions = XName.Get("CmdImportOptions");
                public static readonly XName DataCollectionSettings = XName.Get("DataCollectionSettings");
                public static readonly XName DebugSettings = XName.Get("DebugSettings");
                public static readonly XName DefaultOpenInitialDirectory = XName.Get("DefaultOpenInitialDirectory");
                public static readonly XName DefaultSaveInitialDirectory = XName.Get("DefaultSaveInitialDirectory");
                public static readonly XName DxfExportOptions = XName.Get("DxfExportOptions");
                public static readonly XName EnableAutoSave = XName.Get("EnableAutoSave");
                public static readonly XName EnableFillOutlining = XName.Get("EnableFillOutlining");
                public static readonly XName EnableGeometrySmoothing = XName.Get("EnableGeometrySmoothing");
                public static readonly XName EnableJobDataFiles = XName.Get("EnableJobDataFiles");
                public static readonly XName ExportNestSettings = XName.Get("ExportNestSettings");
                public static readonly XName FileExtensionOptimizationConfigurations = XName.Get("FileExtensionOptimizationConfigurations");
                public static readonly XName GerberOptions = XName.Get("GerberOptions");
                public static readonly XName HideShotSettings = XName.Get("HideShotSettings");
                public static readonly XName HideUnlockDialog = XName.Get("HideUnlockDialog");
                public static readonly XName ImportFileFilter = XName.Get("ImportFileFilter");
                public static readonly XName InvertZoomDirection = XName.Get("InvertZoomDirection");
                public static readonly XName IsNestle = XName.Get("IsNestle");
                public static readonly XName JobDataFilesFolder = XName.Get("JobDataFilesFolder");
                public static readonly XName MaterialLibraryServerName = XName.Get("MaterialLibraryServerName");
                public static readonly XName MaterialLibraryServerNames = XName.Get("MaterialLibraryServerNames");
                public static readonly XName MdiKind = XName.Get("MdiKind");
                public static readonly XName NestEditorViewMode = XName.Get("NestEditorViewMode");
                public static readonly XName OpenCadShotFileFilter = XName.Get("OpenCadShotFileFilter");
                public static readonly XName OpenFileFilter = XName.Get("OpenFileFilter");
                public static readonly XName PatternEditorSettings = XName.Get("PatternEditorSettings");
                public static readonly XName DxfLayerToolReferences = XName.Get("DxfLayerToolReferences");
                public static readonly XName DxfLoadOptions = XName.Get("DxfLoadOptions");
                public static readonly XName PdfImportOptions = XName.Get("PdfImportOptions");
                public static readonly XName PermissionSettings = XName.Get("PermissionSettings");
                public static readonly XName PlottingSettings = XName.Get("PlottingSettings");
                public static readonly XName PrintSettings = XName.Get("PrintSettings");
                public static readonly XName PrintedGraphicsSettings = XName.Get("PrintedGraphicsSettings");
                public static readonly XName ProjectSettings = XName.Get("ProjectSettings");
                public static readonly XName ProjectorSettings = XName.Get("ProjectorSettings");
                public static readonly XName RevolverSettings = XName.Get("RevolverSettings");
                public static readonly XName SelectedPlotter = XName.Get("SelectedPlotter");
                public static readonly XName SelectedRendererOption = XName.Get("SelectedRendererOption");
                public static readonly XName ShowEditTemplatePatternWarning = XName.Get("ShowEditTemplatePatternWarning");
                public static readonly XName ShowMemoryWarningDialog = XName.Get("ShowMemoryWarningDialog");
                public static readonly XName ShowNestEditorRulers = XName.Get("ShowNestEditorRulers");
                public static readonly XName ShowPatternEditorCancelConfirmation = XName.Get("ShowPatternEditorCancelConfirmation");
                public static readonly XName ShowPatternEditorSaveChangesConfirmation = XName.Get("ShowPatternEditorSaveChangesConfirmation");
                public static readonly XName ShowPatternLabels = XName.Get("ShowPatternLabels");
                public static readonly XName ShowPatternTooltips = XName.Get("ShowPatternTooltips");
                public static readonly XName ShowPlacementGroups = XName.Get("ShowPlacementGroups");
                public static readonly XName ShowProjectRecoveryResultsDialog = XName.Get("ShowProjectRecoveryResultsDialog");
                public static readonly XName ShowRemovePatternsDialog = XName.Get("ShowRemovePatternsDialog");
                public static readonly XName ShowScaposUpgradeWarning = XName.Get("ShowScaposUpgradeWarning");
                public static readonly XName SlicerSettings = XName.Get("SlicerSettings");
                public static readonly XName SnapCopiesToMaterialPatternHorizontal = XName.Get("SnapCopiesToMaterialPatternHorizontal");
                public static readonly XName SnapCopiesToMaterialPatternVertical = XName.Get("SnapCopiesToMaterialPatternVertical");
                public static readonly XName TemplatesSettings = XName.Get("TemplatesSettings");
                public static readonly XName UpdateQueryFrequencySetting = XName.Get("UpdateQueryFrequencySetting");
                public static readonly XName VisionSystemSettings = XName.Get("VisionSystemSettings");
                public static readonly XName WatchOpenFiles = XName.Get("WatchOpenFiles");
                public static readonly XName ZoomFactor = XName.Get("ZoomFactor");
            }
        }

        /// <summary>
        /// Writes AppSettings to XML: each per-version method returns the child elements, and
        /// BuildElement wraps them in the named element.
        /// </summary>
        internal static class Builder
        {
            /// <summary>
            /// Built once, when the class is first used, from the table in GetBuilders; keep the
            /// Reader table's keys in step so that each version written has a matching reader
            /// method.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<AppSettings> Builders = new AtomicElementBuilderDictionary<AppSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<AppSettings>> GetBuilders()
            {
                // The key is the file version and the value is the method that writes that
                // version's elements; a newer version needs a new key and a new BuildNNNN method
                // here and in Reader.
                return new Dictionary<int, AtomicElementBuilderMethod<AppSettings>>
                {
                    { 1, Build0001 }
                };
            }

            /// <summary>
            /// An unknown version is written with the newest builder, and the version attribute
            /// records the one used.
            /// </summary>
            public static XElement BuildElement(XName name, AppSettings data, int version)
            {
                // Example: with only key 1 present, a request for version 1 uses builder 1, and
                // requests for 3, 0 or -1 also fall back to builder 1, the largest key. The table
                // must keep at least one entry, because Max over no keys throws
                // InvalidOperationException.
                var builderVersion = Builders.ContainsKey(version) ? version : Builders.Keys.Max();
                // The attribute takes builderVersion rather than the requested version, so the
                // stored number names the builder that actually wrote the children, even after a
                // fallback.
                return new XElement(name, new XAttribute(Constants.Version, builderVersion), Builders[builderVersion](data));
            }

            private static IEnumerable<XElement> Build0001(AppSettings data)
            {
                // Passes a fixed 1 whatever version BuildElement was asked for, since this method
                // is the version 1 writer.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }

            /// <summary>
            /// Writes a child settings object that has no XML builder of its own as one element
            /// holding its persisted values.
            /// </summary>
            public static XElement BuildChild<T>(XName name, T data, int version)
            {
                // Unlike BuildElement, this adds no Version attribute and uses no version table:
                // the given version goes straight to AtomicBuilder, so the caller must pass the
                // same number to Reader.BuildChild.
                return new XElement(name, AtomicBuilder.BuildPropertyElements(data, version));
            }
        }

        /// <summary>
        /// Rebuilds AppSettings from XML, keyed by the same version numbers as Builder.
        /// </summary>
        internal static class Reader
        {
            private static readonly AtomicObjectBuilderDictionary<AppSettings> Builders = new AtomicObjectBuilderDictionary<AppSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<AppSettings>> GetBuilders()
            {
                // Mirrors Builder.GetBuilders: version 1 maps to Build0001.
                return new Dictionary<int, AtomicObjectBuilderMethod<AppSettings>>
                {
                    { 1, Build0001 }
                };
            }

            /// <summary>
            /// The version comes from the caller, not from the element's Version attribute;
            /// errorRecord is passed through to AtomicReader along with the version table.
            /// </summary>
            public static AppSettings BuildObject(XElement element, int version, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static AppSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Reads with a fixed version 1, matching Build0001 in Builder.
                return AtomicReader.BuildObject<AppSettings>(element, 1, errorRecord);
            }

            /// <summary>
            /// Reads a child settings object written by <see cref="Builder.BuildChild{T}"/>.
            /// </summary>
            public static T BuildChild<T>(XElement element, int version, Func<T> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // Passes the version and errorRecord straight to AtomicReader with no version
                // table, just as Builder.BuildChild writes with none.
                return AtomicReader.BuildObject<T>(element, version, errorRecord);
            }
        }
    }
}
