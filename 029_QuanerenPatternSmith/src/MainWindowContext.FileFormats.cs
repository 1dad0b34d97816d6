using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Unity;
using Quaneren.Conversion;
using Quaneren.Conversion.Cmd;
using Quaneren.Conversion.Cmd.Dialog;
using Quaneren.Conversion.Dxf.Dxf;
using Quaneren.Conversion.ExportNest;
using Quaneren.Conversion.Gbr;
using Quaneren.Conversion.Pan;
using Quaneren.Conversion.Project;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.PatternSmith.CadShotMobile;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.FileSystem;
using Quaneren.PatternSmith.PatternEditing;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.AutoSave;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.RibbonInterface;
using Copy = Quaneren.Core.Nesting.Pattern.Copy;
using Pattern = Quaneren.Core.Pattern;
using Resources = Quaneren.PatternSmith.Properties.Resources;
using CoreResources = Quaneren.Core.Properties.Resources;

namespace Quaneren.PatternSmith
{
    /// <summary>
    /// Reading the supported file types into projects (through 013's importers, the project file
    /// utility and the CAD-Shot loader), their dialog filters and loading options, and writing
    /// nests and patterns to the export formats.
    /// </summary>
    public partial class MainWindowContext
    {
        #region File types

        private static readonly Dictionary<string, SupportedFileType> FileTypesByExtension = new Dictionary<string, SupportedFileType>(StringComparer.OrdinalIgnoreCase)
        {
            { ".project", SupportedFileType.Project },
            { ".psxml", SupportedFileType.Psxml },
            { ".dxf", SupportedFileType.Dxf },
            { ".gbr", SupportedFileType.Gerber },
            { ".iso", SupportedFileType.Gerber },
            { ".pat", SupportedFileType.Pat },
            { ".ntv", SupportedFileType.Ntv },
            { ".abl", SupportedFileType.Abl },
            { ".cmd", SupportedFileType.Cmd },
            { ".pan", SupportedFileType.Pan },
            { ".pdf", SupportedFileType.Pdf },
            { ".ps", SupportedFileType.PostScript },
            { ".eps", SupportedFileType.PostScript },
            { ".cadshot", SupportedFileType.CadShot },
            { ".cadshotimage", SupportedFileType.Image },
            { ".jpg", SupportedFileType.Image },
            { ".jpeg", SupportedFileType.Image },
        };

        /// <summary>
        /// The type by extension; a project in the autosave folder is an autosave, a DXF written
        /// in the AAMA dialect, or any DXF when the load options say to import DXF as AAMA, is AAMA.
        /// </summary>
        public static SupportedFileType GetSupportedFileType(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !FileTypesByExtension.TryGetValue(Path.GetExtension(fileName), out var fileType))
                return SupportedFileType.UnknownFile;

            if (fileType == SupportedFileType.Project && AutoSave.FileNameIsInAutoSaveFolder(fileName))
                return SupportedFileType.PsAutoSave;

            if (fileType == SupportedFileType.Dxf && (AppSettings.Default.DxfLoadOptions.ImportDxfAsAama || File.Exists(fileName) && Importer.IsAamaFile(fileName)))
                return SupportedFileType.Aama;

            return fileType;
        }

        public static bool IsSupportedFileType(string fileName) => GetSupportedFileType(fileName) != SupportedFileType.UnknownFile;

        #endregion

        #region Filters

        private static Dictionary<string, string[]> ImportFilterExtensions => new Dictionary<string, string[]>
        {
            { Resources.QuanerenFiles, new[] { ".project" } },
            { Resources.LegacyQuanerenFiles, new[] { ".psxml" } },
            { Resources.DxfFiles, new[] { ".dxf" } },
            { Resources.GerberFiles, new[] { ".gbr", ".iso" } },
            { Resources.CmdFiles, new[] { ".cmd" } },
            { Resources.PatFiles, new[] { ".pat" } },
            { Resources.NtvFiles, new[] { ".ntv" } },
            { Resources.AblFiles, new[] { ".abl" } },
            { Resources.PanFiles, new[] { ".pan" } },
            { Resources.PdfFiles, new[] { ".pdf" } },
            { Resources.PostScriptFiles, new[] { ".ps", ".eps" } },
            { Resources.CadShotFiles, new[] { ".cadshot" } },
            { Resources.CadShotImageFiles, new[] { ".cadshotimage", ".jpg", ".jpeg" } },
        };

        public static string OpenFileFilters => FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.Last, true, ImportFilterExtensions);

        public static string ImportFileFilters => FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.Last, true, ImportFilterExtensions);

        public static string SaveFileFilters => FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.None, false,
            new Dictionary<string, string[]> { { Resources.QuanerenFiles, new[] { ".project" } } });

        public static string ExportFileFilters => FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.None, false,
            new Dictionary<string, string[]>
            {
                { Resources.DxfFiles, new[] { ".dxf" } },
                { Resources.CmdFiles, new[] { ".cmd" } },
                { Resources.LegacyQuanerenFiles, new[] { ".psxml" } },
                { Presentation.Core.Properties.Resources.XmlFiles, new[] { ".xml" } },
            });

        public static string ExportNestFileFilters => FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.None, false,
            new Dictionary<string, string[]>
            {
                { Resources.DxfFiles, new[] { ".dxf" } },
                { Resources.CmdFiles, new[] { ".cmd" } },
                { Resources.GerberFiles, new[] { ".gbr", ".iso" } },
                { Resources.QuanerenFiles, new[] { ".project" } },
            });

        #endregion

        #region Loading

        /// <summary>
        /// The PAN description file chosen for each PAN file in the loading options.
        /// </summary>
        private readonly PanXmlFileMap _panXmlFileMap = new PanXmlFileMap();

        private ImportLayers GetImportLayers() => new ImportLayers(_sourcesService.ToolCollectionSource.GetToolCollection());

        /// <summary>
        /// Asks for the options of the formats that have some (DXF and AAMA, CMD) and for the
        /// description file of each PAN file. False when the user cancels.
        /// </summary>
        private bool ShowLoadingOptions(IEnumerable<string> fileNames, bool isImport)
        {
            var files = fileNames.ToList();

            var dxfFiles = files.Where(f => GetSupportedFileType(f) is SupportedFileType.Dxf or SupportedFileType.Aama).ToList();
            if (dxfFiles.Any() && AppSettings.Default.DxfLoadOptions.ShowImportOptionsDialog)
            {
                var (result, options) = Importer.ShowDxfLoadOptions(dxfFiles, AppSettings.Default.DxfLoadOptions,
                    AppSettings.Default.DxfLayerToolReferences.AsReadOnly(), GetImportLayers(), isImport);
                if (!result)
                    return false;

                AppSettings.Default.DxfLoadOptions = options;
                // The layer choices are kept for the next import, where the dialog starts from them.
                AppSettings.Default.DxfLayerToolReferences = AppSettings.Default.DxfLayerToolReferences
                    .Where(r => options.CustomLayerToolReferences.All(c => c.LayerName != r.LayerName))
                    .Concat(options.CustomLayerToolReferences).ToList();
            }

            if (files.Any(f => GetSupportedFileType(f) == SupportedFileType.Cmd) && AppSettings.Default.CmdImportOptions.ShowImportOptionsDialog
                && !Importer.ShowCmdImportOptionsDialog(AppSettings.Default.CmdImportOptions))
            {
                return false;
            }

            foreach (var panFile in files.Where(f => GetSupportedFileType(f) == SupportedFileType.Pan))
            {
                var xmlFileName = PanXmlFileSelectionDialog.Show(panFile, AppSettings.Default.DefaultOpenInitialDirectory);
                if (xmlFileName == null)
                    return false;

                lock (_panXmlFileMap)
                    _panXmlFileMap[panFile] = xmlFileName;
            }

            return true;
        }

        /// <summary>
        /// Reads a file of a supported type into a project. Project files keep their name; every
        /// other type opens as a new project. Runs off the UI thread.
        /// </summary>
        public PresentationProject LoadFile(string fileName, RootGroupAndDefaultTemplatesData materialData, out bool preserveFileName,
            out ICollection<FileLoadedHandler> projectEditorCompletedHandlers, bool isImporting = false, SupportedFileType? fileType = null)
        {
            preserveFileName = false;
            projectEditorCompletedHandlers = null;

            var type = fileType ?? GetSupportedFileType(fileName);
            var toolCollection = _sourcesService.ToolCollectionSource.GetToolCollection();
            var materialLength = _plotterManager.GetDefaultMaterialLength();
            var rootGroup = materialData?.Root ?? Library.GetDefaultRootGroup();
            IReadOnlyCollection<MaterialTemplate> templates = materialData?.Templates?.Any() == true
                ? materialData.Templates
                : new[] { Library.GetDefaultMaterialTemplate() };

            switch (type)
            {
                case SupportedFileType.Project:
                case SupportedFileType.PsAutoSave:
                {
                    var results = ProjectFileUtility.LoadAsProject(fileName, isImporting, toolCollection, materialLength);
                    // Fonts installed from the archive are visible on a second read.
                    if (results.FontResult == InstallFontResult.Installed)
                        results = ProjectFileUtility.LoadAsProject(fileName, isImporting, toolCollection, materialLength);

                    preserveFileName = true;
                    return results.Project;
                }

                case SupportedFileType.Psxml:
                    using (var stream = OpenRead(fileName))
                        return Importer.ImportPsxml(stream.Stream, materialLength, GetImportLayers(), rootGroup);

                case SupportedFileType.Dxf:
                    return Importer.BuildFromDxf(fileName, AppSettings.Default.DxfLoadOptions, AppSettings.Default.DxfLayerToolReferences.AsReadOnly(),
                        GetImportLayers(), materialLength, templates);

                case SupportedFileType.Aama:
                    return Importer.BuildFromAama(fileName, AppSettings.Default.DxfLoadOptions, GetImportLayers(), materialLength, templates);

                case SupportedFileType.Gerber:
                    using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        return Importer.BuildFromGerber(fileName, stream, GetImportLayers(), AppSettings.Default.GerberOptions, materialLength, templates);

                case SupportedFileType.Pat:
                    using (var stream = OpenRead(fileName))
                        return Importer.BuildFromPat(fileName, stream.Stream, GetImportLayers(), materialLength, templates);

                case SupportedFileType.Ntv:
                    using (var stream = OpenRead(fileName))
                    using (var reader = new StreamReader(stream.Stream))
                        return Importer.BuildFromNtv(fileName, reader, GetImportLayers(), materialLength, templates);

                case SupportedFileType.Abl:
                    using (var stream = OpenRead(fileName))
                        return Importer.BuildFromAbl(fileName, stream.Stream, GetImportLayers(), materialLength, templates);

                case SupportedFileType.Cmd:
                    using (var stream = OpenRead(fileName))
                        return Importer.BuildFromCmd(fileName, stream.Stream, GetImportLayers(), AppSettings.Default.CmdImportOptions, materialLength, templates);

                case SupportedFileType.Pdf:
                    using (var stream = OpenRead(fileName))
                        return Importer.BuildFromPdf(fileName, AppSettings.Default.PdfImportOptions, stream.Stream, GetImportLayers(), materialLength,
                            ApplicationContainer.ApplicationDataPath, templates);

                case SupportedFileType.PostScript:
                    using (var stream = OpenRead(fileName))
                        return Importer.BuildFromPostScript(fileName, stream.Stream, GetImportLayers(), materialLength, templates);

                case SupportedFileType.Pan:
                case SupportedFileType.UnknownFile:
                {
                    string xmlFileName;
                    lock (_panXmlFileMap)
                        _panXmlFileMap.TryGetValue(fileName, out xmlFileName);

                    if (xmlFileName == null)
                        throw new NotSupportedException(string.Format(Presentation.Core.Properties.Resources.NotSupportedFileTypeError, fileName));

                    PresentationProject project;
                    using (var stream = OpenRead(fileName))
                        project = Importer.BuildFromPan(fileName, xmlFileName, stream.Stream, GetImportLayers(), materialLength, rootGroup, templates);

                    _loadedDocumentName = Importer.PanDocumentName;
                    return project;
                }

                case SupportedFileType.CadShot:
                    preserveFileName = true;
                    return CadShotFileLoader.LoadCadShotFile(fileName, materialLength, GetImportLayers(), rootGroup);

                case SupportedFileType.Image:
                {
                    // The image opens in the pattern editor as the background of a new pattern in
                    // a new project, once the project is shown.
                    BackgroundPhoto backgroundPhoto = null;
                    if (!_dispatcher.Invoke(() => CadShotFileLoader.LoadCadShotImage(fileName, out backgroundPhoto)))
                        return null;

                    var project = _dispatcher.Invoke(() => MakeNewPresentationProject(materialData?.Templates));
                    project.AddToolReferencePlaceHolders(toolCollection);
                    projectEditorCompletedHandlers = new List<FileLoadedHandler>
                    {
                        new FileLoadedHandler(photo => ApplicationContainer.Default.Resolve<EditorWindowManager>()
                            .ShowWindow(project.Patterns, null, null, (BackgroundPhoto)photo), backgroundPhoto)
                    };
                    return project;
                }

                default:
                    throw new NotSupportedException(string.Format(Presentation.Core.Properties.Resources.NotSupportedFileTypeError, fileName));
            }
        }

        private static FileUtilities.OpenStreamResult OpenRead(string fileName)
        {
            var result = FileUtilities.CallabexOpenStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 3, 100, true);
            if (!result.Success)
                throw result.Exception ?? new IOException(fileName);
            return result;
        }

        /// <summary>
        /// A file to be read with the project read from it.
        /// </summary>
        private class NameProject
        {
            public string FileName { get; set; }

            public SupportedFileType FileType { get; set; }

            public PresentationProject? Project { get; set; }
        }

        #endregion

        #region Export

        /// <summary>
        /// A copy as a pattern of its own whose entities lie where the copy lies in the nest,
        /// moved by the offset of the nest among the exported nests.
        /// </summary>
        private static Pattern GetCopyAsEntityTransformedPattern(Copy copy, Point2d nestOffset)
        {
            var transform = copy.GetCopyTransform();
            transform.Translate(nestOffset);
            return copy.Source.With(persistedId: Guid.NewGuid(),
                                    entities: new EntityCollection(copy.Source.Entities.GetTransformedEntities(transform)),
                                    location: Point2d.Zero,
                                    rotation: 0);
        }

        /// <summary>
        /// A copy as a new pattern placed and turned like the copy; a flip is applied to its
        /// entities.
        /// </summary>
        private static Pattern GetCopyAsNewPattern(Copy copy, Point2d nestOffset)
        {
            var entities = copy.Flip == Axis.None
                ? copy.Source.Entities
                : new EntityCollection(copy.Source.Entities.GetTransformedEntities(Copy.GetCopyTransform(Point2d.Zero, 0, copy.Flip)));
            return copy.Source.With(persistedId: Guid.NewGuid(),
                                    entities: entities,
                                    location: copy.Location + nestOffset,
                                    rotation: copy.Rotation);
        }

        /// <summary>
        /// The nests to export and how, from the export nest dialog (shown unless turned off): the
        /// dialog's selection picks every nest of the current material, the ones ticked in it, or
        /// the current nest.
        /// </summary>
        private static bool GetExportNests(PresentationProject project, IExportNestFileSettings settings, out ExportNestResult result)
        {
            if (!ExportNestDialog.ShowDialog(ApplicationContainer.MainWindow, project, AppSettings.Default.ExportNestSettings, settings, out result))
                return false;

            IReadOnlyList<Nest> nests = result.NestSelection switch
            {
                NestSelection.AllNests => project.CurrentMaterialNests.ToList(),
                NestSelection.CurrentNest => project.CurrentMaterialNests.Where(n => n.References(project.CurrentNest)).ToList(),
                _ => result.SelectedNests,
            };
            result = new ExportNestResult(result.NestSelection, result.NestGap, result.SaveToSeparateFiles, result.AddMaterialNameToFileName, nests);
            return nests.Any();
        }

        private static string GetNestFileName(string fileName, Nest nest, int index, bool addMaterialName)
        {
            var name = Path.GetFileNameWithoutExtension(fileName) + "_" + (index + 1);
            if (addMaterialName)
                name += "_" + nest.Material.Template.FriendlyName;
            name = new string(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
            return Path.Combine(Path.GetDirectoryName(fileName) ?? string.Empty, name + Path.GetExtension(fileName));
        }

        /// <summary>
        /// Writes the chosen nests' copies as patterns: each nest to a file of its own, or all to
        /// one file with the nests side by side, the gap between them.
        /// </summary>
        private static void WriteExportNests(PresentationProject project, string fileName, IExportNestFileSettings settings,
            Func<Copy, Point2d, Pattern> getPattern, Action<string, List<Pattern>> write)
        {
            if (!GetExportNests(project, settings, out var result))
                return;

            if (result.SaveToSeparateFiles && result.SelectedNests.Count > 1)
            {
                for (var i = 0; i < result.SelectedNests.Count; i++)
                {
                    var nest = result.SelectedNests[i];
                    write(GetNestFileName(fileName, nest, i, result.AddMaterialNameToFileName),
                        nest.Copies.Select(c => getPattern(c, Point2d.Zero)).ToList());
                }

                return;
            }

            var patterns = new List<Pattern>();
            var offset = 0.0;
            foreach (var nest in result.SelectedNests)
            {
                patterns.AddRange(nest.Copies.Select(c => getPattern(c, new Point2d(offset, 0))));
                offset += nest.GetNestedLength() + result.NestGap;
            }

            var singleFileName = result.AddMaterialNameToFileName && result.SelectedNests.Count == 1
                ? Path.Combine(Path.GetDirectoryName(fileName) ?? string.Empty, Path.GetFileNameWithoutExtension(fileName) + "_" + result.SelectedNests[0].Material.Template.FriendlyName + Path.GetExtension(fileName))
                : fileName;
            write(singleFileName, patterns);
        }

        /// <summary>
        /// Gerber files hold one nest each, written with the machine's tools and plotting order.
        /// </summary>
        private void WriteGerberNests(PresentationProject project, string fileName, GerberOptions options,
            Action<string, Nest, ToolCollection, PriorityListContainer> write)
        {
            if (!GetExportNests(project, options, out var result))
                return;

            var toolCollection = _sourcesService.ToolCollectionSource.GetToolCollection();
            var priorityList = _sourcesService.PriorityListSource.GetPriorityList();
            for (var i = 0; i < result.SelectedNests.Count; i++)
            {
                var nest = result.SelectedNests[i];
                var path = result.SelectedNests.Count == 1 ? fileName : GetNestFileName(fileName, nest, i, result.AddMaterialNameToFileName);
                write(path, nest, toolCollection, priorityList);
            }
        }

        private static bool ShowDxfExportOptionsDialog(DxfExportOptions options)
        {
            if (!options.ShowExportOptionsDialog)
                return true;

            var window = new DxfExportOptionsWindow { DataContext = options, Owner = ApplicationContainer.MainWindow };
            return window.ShowDialog() == true;
        }

        private static bool ShowCmdExportOptionsDialog(CmdExportOptions options)
        {
            if (!options.ShowExportOptionsDialog)
                return true;

            var window = new CmdExportOptionsWindow { DataContext = options, Owner = ApplicationContainer.MainWindow };
            return window.ShowDialog() == true;
        }

        private static void SaveAsPsxml(string fileName, PresentationProject project)
        {
            if (!Exporter.ExportPsxml(fileName, project))
                throw new IOException(string.Format(Resources.ExportFailed, fileName));
        }

        #endregion

        #region Help

        private Help.Help _help;

        /// <summary>
        /// Help, support and activation of the main window's ribbon.
        /// </summary>
        public Help.Help Help => _help ??= new Help.Help(ApplicationContainer.Default.Resolve<RibbonManager>(ApplicationContainer.ProjectEditingName));

        #endregion
    }
}
