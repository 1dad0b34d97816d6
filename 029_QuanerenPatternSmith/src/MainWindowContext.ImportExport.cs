/*
 * Exports the active project's current nest or its patterns to a file picked in a save dialog,
 * choosing the writer from the file extension, and imports one or more files into the active
 * project document on background tasks. Export and import may first ask the material library
 * server API for default templates or root group data; when that call returns true, the work
 * resumes later through a Continue callback, otherwise it runs at once with null material data.
 * Running imports are kept in a lock-guarded list that blocks re-importing a file in progress and
 * drives DocumentManager.IsLoading. Loading runs off the UI thread, and finishing or failing is
 * sent back through the dispatcher, which re-enables project editor input.
 */
using Templates.Engine.IO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Quaneren.Conversion;
using Quaneren.Conversion.Project;
using Quaneren.Conversion.TextFont;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.FileSystem;
using Quaneren.PatternSmith.Plugins;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.PatternSmith.Security;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.AutoSave;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.FileSystem;
using Quaneren.Presentation.Core.MarkupExtensions;
using SavedState = Quaneren.Core.Project.SavedState;

namespace Quaneren.PatternSmith
{
    public partial class MainWindowContext : ObservableObject, IServiceProvider, IViewObtainer, IRecentItemHost, IDocumentHost
    {
        /// <summary>
        /// Writes the current nest of the active project document to one file whose type is picked
        /// by extension. It returns without writing when rights forbid saving, when there is no
        /// active project document, when the nest has no copies, or when the dialog is cancelled.
        /// Any writer exception and any unsupported extension end in the same save-error report.
        /// </summary>
        public void ExportCurrentNest()
        {
            if (!Rights.Management.CanSaveProject)
            {
                Rights.Management.NotAvailableDialog(Properties.Resources.ExportNest);
                return;
            }

            if (DocumentManager.ActiveDocument is not ProjectDocument document || document.Project.CurrentNest.Copies.Count == 0)
            {
                return;
            }

            int fileIndex = AppSettings.Default.ExportNestSettings.ExportNestFileIndex;
            (string? fileName, fileIndex) = ShowSaveDialog(document.FileName, ExportNestFileFilters, fileIndex, true, false);
            if (fileName == null)
            {
                return;
            }
            // Stored only after a file was chosen, so cancelling keeps the previously saved filter
            // index and the dialog reopens on the same format.
            AppSettings.Default.ExportNestSettings.ExportNestFileIndex = fileIndex;

            try
            {
                if (FileUtilities.HasExtension(fileName, ".dxf"))
                {
                    // DXF and CMD both go through WriteExportNests with
                    // GetCopyAsEntityTransformedPattern; the lambda hands the path and pattern
                    // list to the matching Exporter writer with the stored options.
                    WriteExportNests(document.Project, fileName, AppSettings.Default.DxfExportOptions, GetCopyAsEntityTransformedPattern,
                        (path, patterns) => Exporter.WriteDxf(path, document.Project, patterns, AppSettings.Default.DxfExportOptions));
                }
                else if (FileUtilities.HasExtension(fileName, ".cmd"))
                {
                    WriteExportNests(document.Project, fileName, AppSettings.Default.CmdExportOptions, GetCopyAsEntityTransformedPattern,
                        (path, patterns) => Exporter.WriteCmd(path, document.Project, patterns, AppSettings.Default.CmdExportOptions));
                }
                else if (FileUtilities.HasExtension(fileName, ".gbr") || FileUtilities.HasExtension(fileName, ".iso"))
                {
                    // These flags are set on the shared settings object before writing and stay
                    // set afterwards; an .iso file sets IsAudacesFormat true and a .gbr file sets
                    // it false.
                    AppSettings.Default.GerberOptions.IsExporting = true;
                    AppSettings.Default.GerberOptions.IsAudacesFormat = FileUtilities.HasExtension(fileName, ".iso");
                    WriteGerberNests(document.Project, fileName, AppSettings.Default.GerberOptions,
                        (path, nest, toolCollection, priorityList) => Exporter.WriteGerberFile(path, document.Project, nest, AppSettings.Default.GerberOptions, toolCollection, priorityList));
                }
                else if (FileUtilities.HasExtension(fileName, ".project"))
                {
                    // Copies are turned into patterns with GetCopyAsNewPattern and saved as a new,
                    // not-persisted project that has the document's materials and tool references
                    // and one empty nest on the first material instance. If there are no material
                    // instances, First throws, and the catch below reports it.
                    WriteExportNests(document.Project, fileName, new ProjectExportSettings(), GetCopyAsNewPattern, (path, patterns) =>
                    {
                        var presentationProject = new PresentationProject(patterns, document.Project.Materials, new[] { new Nest(document.Project.Materials.Instances.First(), Array.Empty<Copy>(), Properties.Resources.Default) },
                            document.Project.ToolReferences, SavedState.NotPersisted);
                        // The preview image is rendered from the new project at
                        // ProjectFileSupport.PreviewImageSize using the tool collection source and
                        // the project nest settings.
                        ProjectFileUtility.SaveAsProject(path, presentationProject, LogHelper, true,
                            ProjectUtilities.GetBitmapSource(presentationProject, ProjectFileSupport.PreviewImageSize, _sourcesService.ToolCollectionSource, AppSettings.Default.ProjectSettings.GetChildSettings<INestSettings>()));
                    });
                }
                else
                {
                    throw new Exception(string.Format(CultureInfo.CurrentCulture, Presentation.Core.Properties.Resources.NotSupportedFileTypeError, fileName));
                }
            }
            catch (Exception e)
            {
                ArchiveUtility.ReportSaveException(fileName, LogHelper.LogFileName, e, true);
            }
        }

        /// <summary>
        /// Unlike ExportCurrentNest itself, this also requires the document to be in ProjectEditing
        /// mode.
        /// </summary>
        private bool CanExportCurrentNest() => DocumentManager.ActiveDocument is ProjectDocument document && document.Project.CurrentNest.Copies.Count > 0
            && document.EditingMode == EditingMode.ProjectEditing;

        /// <summary>
        /// Exports the selected patterns, or every pattern in the project when the selection is
        /// null or empty. The templates come from the material library server and are null when it
        /// was not asked.
        /// </summary>
        private void Export(ProjectDocument document, ReadOnlyCollection<MaterialTemplate>? defaultMaterialTemplates)
        {
            List<Pattern> patterns = document.SelectedPatterns == null || document.SelectedPatterns.Count == 0
                ? new List<Pattern>(document.Project.Patterns)
                : new List<Pattern>(document.SelectedPatterns);
            string startDirectory = document.FileName;
            // With exactly one pattern whose name is non-blank and has no invalid file name
            // characters, the suggested name becomes the pattern name. For example, an existing
            // C:\Jobs\a.project with pattern Shirt suggests C:\Jobs\Shirt.project, and an unsaved
            // document suggests just Shirt. ShowSaveDialog then keeps only the name without its
            // extension.
            if (patterns.Count == 1 && !string.IsNullOrWhiteSpace(patterns[0].Name) && patterns[0].Name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
            {
                startDirectory = File.Exists(document.FileName) ? Path.Combine(Path.GetDirectoryName(document.FileName) ?? "", patterns[0].Name + Path.GetExtension(document.FileName)) : patterns[0].Name;
            }

            // The filter index always starts at 1 and is not remembered. The overwrite prompt
            // stays on by default.
            string? fileName = ShowSaveDialog(startDirectory, ExportFileFilters, 1, true).fileName;
            if (fileName == null)
            {
                return;
            }

            try
            {
                if (FileUtilities.HasExtension(fileName, ".dxf"))
                {
                    // Nothing is written if the options dialog is declined.
                    if (ShowDxfExportOptionsDialog(AppSettings.Default.DxfExportOptions))
                    {
                        Exporter.WriteDxf(fileName, document.Project, patterns, AppSettings.Default.DxfExportOptions);
                    }
                }
                else if (FileUtilities.HasExtension(fileName, ".xml"))
                {
                    // The font writer is given the whole project, so the selected pattern list is
                    // not used for .xml.
                    var fontExport = new FontExport(fileName, document.Project);
                    fontExport.WriteFont();
                }
                else if (FileUtilities.HasExtension(fileName, ".psxml"))
                {
                    // The material collection and default instance are built from the server
                    // templates, which may be null. The new project holds the chosen patterns and
                    // one empty nest on that default instance.
                    MaterialCollection materialCollection = GetDefaultMaterialCollection(defaultMaterialTemplates, out MaterialInstance defaultMaterialInstance);
                    var nests = new List<Nest>
                    {
                        new(defaultMaterialInstance, new List<Copy>(), Presentation.Core.Properties.Resources.Default)
                    };
                    var project = new PresentationProject(patterns, materialCollection, nests, document.Project.ToolReferences, SavedState.NotPersisted);
                    SaveAsPsxml(fileName, project);
                }
                else if (FileUtilities.HasExtension(fileName, ".cmd"))
                {
                    if (ShowCmdExportOptionsDialog(AppSettings.Default.CmdExportOptions))
                    {
                        Exporter.WriteCmd(fileName, document.Project, patterns, AppSettings.Default.CmdExportOptions);
                    }
                }
                else
                {
                    throw new Exception(string.Format(CultureInfo.CurrentCulture, Presentation.Core.Properties.Resources.NotSupportedFileTypeError, fileName));
                }

                // Reached after every supported branch, including a DXF or CMD export whose
                // options dialog was declined.
                RecentItemManager.AddToRecentProjects(fileName, false);
            }
            catch (Exception e)
            {
                ArchiveUtility.ReportSaveException(fileName, LogHelper.LogFileName, e, true);
            }
        }

        /// <summary>
        /// Callback from the material library server API. It returns false and exports nothing
        /// unless the local data is a ProjectDocument and the remote data is MaterialTemplatesData.
        /// </summary>
        private bool ContinueExporting(object? localData, object? remoteData)
        {
            if (remoteData is not MaterialTemplatesData templatesData || localData is not ProjectDocument document)
            {
                return false;
            }

            Export(document, templatesData.Templates);
            return true;
        }

        private void Export()
        {
            if (!Rights.Management.CanSaveProject)
            {
                Rights.Management.NotAvailableDialog(Presentation.Core.Properties.Resources.Export);
                return;
            }

            if (DocumentManager.ActiveDocument is not ProjectDocument document)
            {
                return;
            }

            // A true result means the export resumes later in ContinueExporting with the document
            // as local data. A null API or a false result exports at once without templates.
            if (MaterialLibraryServerApi?.GetDefaultMaterialTemplates(this, ContinueExporting, document) == true)
            {
                return;
            }

            Export(document, null);
        }

        public bool CanImportOrExport()
        {
            return DocumentManager.ActiveDocument is ProjectDocument document && document.EditingMode != EditingMode.UsingExternalEditor;
        }

        #region SaveProjectAs
        /// <summary>
        /// Returns the chosen path, or null on cancel or failure, together with the dialog's filter
        /// index. For an export with a saved default folder, that folder is used. Otherwise the
        /// file's own folder is used, replaced by the user's Documents folder when the file lies in
        /// the autosave folder, and replaced by the saved default when still empty. A non-empty
        /// folder is then passed through ValidateInitialDirectory.
        /// </summary>
        public static (string? fileName, int filterIndex) ShowSaveDialog(string fileName, string filterString, int filterIndex = 1, bool export = false,
          bool overWritePrompt = true)
        {
            string? initialDirectory;
            if (export && !string.IsNullOrEmpty(AppSettings.Default.DefaultSaveInitialDirectory))
            {
                initialDirectory = AppSettings.Default.DefaultSaveInitialDirectory;
            }
            else
            {
                initialDirectory = Path.GetDirectoryName(fileName);
                if (AutoSave.FileNameIsInAutoSaveFolder(fileName))
                {
                    initialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }
                if (string.IsNullOrEmpty(initialDirectory) && !string.IsNullOrEmpty(AppSettings.Default.DefaultSaveInitialDirectory))
                {
                    initialDirectory = AppSettings.Default.DefaultSaveInitialDirectory;
                }
            }
            if (!string.IsNullOrEmpty(initialDirectory))
            {
                initialDirectory = FileUtilities.ValidateInitialDirectory(initialDirectory, "");
            }
            var saveFileDialog = new SaveFileDialog
            {
                Title = export ? Properties.Resources.ExportAs : Presentation.Core.Properties.Resources.SaveAs,
                Filter = filterString,
                FilterIndex = filterIndex,
                OverwritePrompt = overWritePrompt,
                InitialDirectory = initialDirectory,
                FileName = string.IsNullOrWhiteSpace(fileName) ? "" : FileUtilities.ValidateOpenSaveFileName(Path.GetFileNameWithoutExtension(AutoSave.FileNameWithoutAutoSaveSuffix(fileName)))
            };
            try
            {
                return ShowDialog(saveFileDialog);
            }
            // Retry once with revised initial directory
            catch (Win32Exception)
            {
                // An exception thrown by this second attempt is not caught by the sibling handlers
                // and reaches the caller.
                saveFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
                return ShowDialog(saveFileDialog);
            }
            catch (Exception e)
            {
                ArchiveUtility.ReportSaveException(fileName, LogHelper.LogFileName, e, false);
                // Returning (null, 0) lets callers treat the failure like a cancelled dialog.
                return (null, 0);
            }

            // Any exception from showing the dialog becomes an error message and a null file name.
            // The folder of a chosen file becomes the new DefaultSaveInitialDirectory, so the next
            // export starts there; on cancel the setting is left unchanged. The filter index is
            // returned even on cancel, and callers ignore it then.
            static (string? fileName, int filterIndex) ShowDialog(FileDialog dialog)
            {
                string? fileName;
                try
                {
                    fileName = dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
                }
                catch (Exception)
                {
                    UniformMessageBox.ShowError(Presentation.Core.Properties.Resources.FileDialogCrashError);
                    fileName = null;
                }

                string? newInitialDirectory = Path.GetDirectoryName(fileName);
                if (!string.IsNullOrEmpty(newInitialDirectory))
                {
                    AppSettings.Default.DefaultSaveInitialDirectory = newInitialDirectory;
                }

                return (fileName, dialog.FilterIndex);
            }
        }
        #endregion

        #region Importing Files
        /// <summary>
        /// Turns the active project editor's input event handling on or off. It has no effect when
        /// the active document is not a project document.
        /// </summary>
        private void RegisterActiveProjectEditorInputEvents(bool register)
        {
            if (DocumentManager.ActiveDocument is ProjectDocument document)
            {
                document.ProjectEditor.InputEventManager.Register(register);
            }
        }

        /// <summary>
        /// Compares the name case-insensitively under the current culture with every import in
        /// progress. A match shows an information message and returns false.
        /// </summary>
        public bool CanImportFile(string fileName)
        {
            lock (_importingSourcesLock)
            {
                if (_importingSources.Any(s => s.FileName.Equals(fileName, StringComparison.CurrentCultureIgnoreCase)))
                {
                    UniformMessageBox.ShowInformation(string.Format(CultureInfo.CurrentCulture, Presentation.Core.Properties.Resources.FileCurrentlyBeingImported, fileName));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Removal and the IsLoading update happen under one lock, so IsLoading turns false only
        /// when the last running import is removed. A null source is ignored.
        /// </summary>
        private void RemoveImportingSource(ImportingSource? source)
        {
            if (source != null)
            {
                lock (_importingSourcesLock)
                {
                    _importingSources.Remove(source);
                    DocumentManager.IsLoading = _importingSources.Count > 0;
                }
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread after a background load threw. It stops tracking the
        /// import and re-enables editor input before reporting the error.
        /// </summary>
        private void FailedFileImporting(ImportingSource source, Exception e)
        {
            RemoveImportingSource(source);

            RegisterActiveProjectEditorInputEvents(true);

            // Remove the file from the recently used items, if it's unable to be loaded
            if (e is not IOException)
            {
                RecentItem? item = RecentItemManager.GetRecentItem(source.FileName);
                if (item != null)
                {
                    RecentItemManager.RecentProjects.Remove(item);
                }
            }

            ArchiveUtility.ReportLoadException(source.FileName, LogHelper.LogFileName, e, true);
        }

        /// <summary>
        /// Runs on the dispatcher at Background priority after a successful load. It caches
        /// background images, merges the loaded project through source.Import(), and moves any
        /// template data to the target document's temporary templates file. Tracking is removed
        /// only after the merge, so IsLoading stays true until then.
        /// </summary>
        private void FinishProjectImport(ImportingSource source)
        {
            BackgroundPhotoCache.ExtractBackgroundImagesToCache(new[] { source.FileName }, new[] { source.Project });
            source.Import();

            if (TemplatesEngineFileUtility.HasTemplateData(source.FileName))
            {
                TemplatesEngineFileUtility.MoveTemplateData(source.FileName, TemplatesUtilities.GetTemporaryTemplatesFilePath(source.Document.Project, source.Document.FileName), false);
            }

            RemoveImportingSource(source);
            RegisterActiveProjectEditorInputEvents(true);
        }

        /// <summary>
        /// Runs on a task, away from the UI thread. It detects the file type and loads the file;
        /// success or failure is then posted back to the dispatcher, so neither handler runs on
        /// this thread.
        /// </summary>
        private void BeginProjectImport(object? state)
        {
            var source = (ImportingSource)state!;
            try
            {
                SupportedFileType fileType = GetSupportedFileType(source.FileName);
                source.Project = LoadFile(source.FileName, source.MaterialData, out _, out _, true, fileType);

                _dispatcher.BeginInvoke(new Action<ImportingSource>(FinishProjectImport), DispatcherPriority.Background, source);
            }
            catch (Exception e)
            {
                _dispatcher.BeginInvoke(new Action<ImportingSource, Exception>(FailedFileImporting), source, e);
            }
        }

        /// <summary>
        /// The source is added to the tracked list under the lock before the task starts, so
        /// CanImportFile already sees it and the finish or failure handler can remove it. The
        /// target is the active document, or null if it is not a project document. The token only
        /// keeps a cancelled task from starting; BeginProjectImport never checks it.
        /// </summary>
        private void ImportFile(string fileName, RootGroupAndDefaultTemplatesData? materialData)
        {
            var cancellationSource = new CancellationTokenSource();
            var importingSource = new ImportingSource(DocumentManager.ActiveDocument as ProjectDocument, fileName, materialData, cancellationSource);
            lock (_importingSourcesLock)
            {
                _importingSources.Add(importingSource);
            }
            importingSource.Task = Task.Factory.StartNew(BeginProjectImport, importingSource, cancellationSource.Token);
        }

        private bool ContinueImportingFile(object? localData, object? remoteData)
        {
            if (remoteData is not RootGroupAndDefaultTemplatesData materialData || localData is not string fileName)
            {
                return false;
            }

            ImportFile(fileName, materialData);
            return true;
        }

        /// <summary>
        /// Public entry point that always asks the loading options.
        /// </summary>
        public void ImportFile(string fileName) => ImportFile(fileName, true);

        /// <summary>
        /// The loading options are asked here unless the caller already asked them for this file.
        /// </summary>
        private void ImportFile(string fileName, bool showLoadingOptions)
        {
            if (!CanImportOrExport())
            {
                return;
            }
            IsApplicationMenuOpen = false;
            if (showLoadingOptions && !ShowLoadingOptions(new[] { fileName }, true))
            {
                return;
            }
            // Set before the server request, so the loading state shows while the server answers.
            // Declining the options returns before this, leaving the state untouched.
            DocumentManager.IsLoading = true;

            // A true result means the import continues in ContinueImportingFile with the file name
            // as local data; otherwise it starts at once without material data.
            if (MaterialLibraryServerApi?.GetRootMaterialGroupAndDefaultMaterialTemplates(this, ContinueImportingFile, fileName) == true)
            {
                return;
            }

            ImportFile(fileName, null);
        }

        /// <summary>
        /// Shows one error message that lists each failed file on its own line.
        /// </summary>
        private static void FailedImportingFiles(List<string> fileNames)
        {
            var sb = new StringBuilder();
            foreach (string fileName in fileNames)
            {
                sb.AppendLine(fileName);
            }
            UniformMessageBox.ShowError(string.Format(CultureInfo.CurrentCulture, Presentation.Core.Properties.Resources.FailedImportingFilesError, sb), MessageBoxButton.OK, null);
        }

        /// <summary>
        /// Dispatcher-side completion of a multi-file import. The image cache and the merge get
        /// every successfully loaded project keyed by file name, and template data is moved for
        /// each name in FileNames whether or not it loaded.
        /// </summary>
        private void FinishImportingFiles(ImportingSource source)
        {
            BackgroundPhotoCache.ExtractBackgroundImagesToCache(source.Projects.Keys.ToList(), source.Projects.Values.ToList());

            source.Import();

            foreach (string fileName in source.FileNames)
            {
                if (TemplatesEngineFileUtility.HasTemplateData(fileName))
                {
                    TemplatesEngineFileUtility.MoveTemplateData(fileName, TemplatesUtilities.GetTemporaryTemplatesFilePath(source.Document.Project, source.Document.FileName), false);
                }
            }

            RemoveImportingSource(source);
            RegisterActiveProjectEditorInputEvents(true);
        }

        /// <summary>
        /// Loads the files one after another on a task. A cancellation request stops before the
        /// next file, and a file that throws is logged and counted as a failure without stopping
        /// the rest.
        /// </summary>
        private void BeginImportingFiles(object? state)
        {
            var source = (ImportingSource)state!;
            CancellationTokenSource cancellationSource = source.CancellationTokenSource;
            var fileInformation = source.FileNames.Select(fileName => new NameProject { FileName = fileName }).ToList();
            foreach (NameProject namePair in fileInformation)
            {
                if (cancellationSource.IsCancellationRequested)
                {
                    break;
                }
                try
                {
                    namePair.FileType = GetSupportedFileType(namePair.FileName);
                    namePair.Project = LoadFile(namePair.FileName, source.MaterialData, out _, out _, true, namePair.FileType);
                }
                catch (Exception e)
                {
                    // A null project marks this file as failed. Invoke runs the log write on the
                    // UI thread and waits for it.
                    namePair.Project = null;
                    var failedProject = namePair;
                    _dispatcher.Invoke(() => Logger.LogException(ApplicationContainer.ExceptionsFile, e, ArchiveUtility.CollectFileLoadFailureInfo, failedProject.FileName));
                }
            }

            List<NameProject> failures = fileInformation.Where(a => a.Project == null).ToList();
            if (failures.Count > 0)
            {
                // Invoke waits for the UI thread to run the error report before the loaded files
                // are handed on.
                _dispatcher.Invoke(new Action<List<string>>(FailedImportingFiles), failures.Select(a => a.FileName).ToList());
            }

            foreach (NameProject loadedFile in fileInformation.Where(a => a.Project != null))
            {
                source.Projects.Add(loadedFile.FileName, loadedFile.Project!);
            }

            // Posted even when every file failed, so tracking is removed and editor input is
            // re-enabled.
            _dispatcher.BeginInvoke(new Action<ImportingSource>(FinishImportingFiles), DispatcherPriority.Background, source);
        }

        /// <summary>
        /// Multi-file counterpart of ImportFile: tracks one source for all names and starts
        /// BeginImportingFiles on a task.
        /// </summary>
        private void ImportFiles(IEnumerable<string> fileNames, RootGroupAndDefaultTemplatesData? materialData)
        {
            var cancellationSource = new CancellationTokenSource();
            var importingSource = new ImportingSource(DocumentManager.ActiveDocument as ProjectDocument, fileNames, materialData, cancellationSource);
            lock (_importingSourcesLock)
            {
                _importingSources.Add(importingSource);
            }
            importingSource.Task = Task.Factory.StartNew(BeginImportingFiles, importingSource, cancellationSource.Token);
        }

        private bool ContinueImportingFiles(object? localData, object? remoteData)
        {
            if (remoteData is not RootGroupAndDefaultTemplatesData materialData || localData is not IEnumerable<string> fileNames)
            {
                return false;
            }

            ImportFiles(fileNames, materialData);
            return true;
        }

        /// <summary>
        /// Unlike the single-file path, this does not ask the loading options itself; the caller
        /// must have asked them already.
        /// </summary>
        private void ImportFiles(IEnumerable<string> fileNames)
        {
            if (!CanImportOrExport())
            {
                return;
            }

            IsApplicationMenuOpen = false;
            DocumentManager.IsLoading = true;

            if (MaterialLibraryServerApi?.GetRootMaterialGroupAndDefaultMaterialTemplates(this, ContinueImportingFiles, fileNames) == true)
            {
                return;
            }

            ImportFiles(fileNames, null);
        }

        private void Import()
        {
            ImportFromDialog();
        }

        /// <summary>
        /// Editor input is turned off while the dialogs are open and back on when the user cancels;
        /// an import that starts turns it back on when it finishes or fails.
        /// </summary>
        public void ImportFromDialog(string? initialDirectory = null)
        {
            if (!CanImportOrExport())
            {
                return;
            }

            RegisterActiveProjectEditorInputEvents(false);
            string[] fileNames = ShowOpenDialog(true, initialDirectory);
            // An empty array means the open dialog was cancelled.
            if (!fileNames.Any())
            {
                RegisterActiveProjectEditorInputEvents(true);
                return;
            }

            if (!ShowLoadingOptions(fileNames, true))
            {
                RegisterActiveProjectEditorInputEvents(true);
                return;
            }

            int numFiles = fileNames.Length;
            if (numFiles == 1)
            {
                if (CanImportFile(fileNames[0]))
                {
                    // The loading options were already asked above, so they are not asked again.
                    ImportFile(fileNames[0], false);
                }
                return;
            }
            // Where is a deferred LINQ filter, so CanImportFile runs for each name when the
            // sequence is enumerated, not here.
            ImportFiles(fileNames.Where(CanImportFile));
        }
        #endregion

        #region Image loading for Last Project menu
        /// <summary>
        /// Gives the 16 by 16 icon of the first recent project, or the New image when the list is
        /// empty or the item has no image name; the result is null when the image is not a
        /// BitmapImage.
        /// </summary>
        public BitmapImage? LoadLastProjectIcon
        {
            get
            {
                RecentItem? lastRecentItem = RecentItemManager.RecentProjects.FirstOrDefault();
                return BindImageExtension.Get(lastRecentItem?.ImageName ?? "New", 16, 16, this) as BitmapImage;
            }
        }
        #endregion

        #region Last Project
        private void LoadLastProject()
        {
            // Check to ensure a project is not currently being loaded.
            if (!CanLoadLastProject())
            {
                return;
            }

            // Load the last project from the recent items list.
            RecentItem? lastRecentItem = RecentItemManager.RecentProjects.FirstOrDefault();
            // Does nothing when there are no recent projects; otherwise the item passes itself to
            // its own open command.
            lastRecentItem?.OpenCommand.Execute(lastRecentItem);
        }
        #endregion
    }
}
