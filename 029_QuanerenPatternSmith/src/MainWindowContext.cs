/*
 * Loads project files and turns them into open documents in the main window. A load starts in
 * BeginFileLoading, which reads the file, adjusts nest lengths and posts exactly one of
 * FinishedFileLoading, CancelledFileLoading or FailedFileLoading to the dispatcher. Each of those
 * calls RemoveLoadingSource, so the shared _loadingSources list, guarded by _loadingSourcesLock,
 * keeps DocumentManager.IsLoading accurate. CreateDocument builds the ProjectDocument, subscribes
 * its events, records it in the recent list and registers its materials as a workspace. Other
 * helpers add missing tools from a project to the shared tool collection, and decide through
 * CanOpenFile whether a file may be opened at all.
 */
using Quaneren.Common.UI.Actipro;
using Quaneren.Conversion.Project;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Properties;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.FileSystem;
using Quaneren.PatternSmith.PatternEditing;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.PatternSmith.Plotting;
using Quaneren.PatternSmith.Toolbox;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.AutoSave;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.FileSystem;
using Quaneren.Presentation.Core.RibbonInterface;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Project;
using Quaneren.PrintedGraphics;
using Quaneren.Vision;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Unity;
using PresentationResources = Quaneren.Presentation.Core.Properties.Resources;

namespace Quaneren.PatternSmith
{
    public partial class MainWindowContext : ObservableObject, IServiceProvider, IViewObtainer, IRecentItemHost, IDocumentHost
    {
        #region Methods

        /// <summary>
        /// Maps a process type to the display name used when a matching tool has to be created.
        /// Inkjet maps to the dot-mark name rather than an inkjet name. Any value not listed here
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private static string GetLocalizedToolNameFromProcessType(ProcessType processType)
        {
            switch (processType)
            {
                case ProcessType.Crease:
                    return Resources.ToolNameCrease;

                case ProcessType.Cut:
                    return Resources.ToolNameCut;

                case ProcessType.Drill:
                    return Resources.ToolNameDrill;

                case ProcessType.Inkjet:
                    return Resources.ToolNameDotMark;

                case ProcessType.Print:
                    return Resources.ToolNamePrint;

                case ProcessType.Mark:
                    return Resources.ToolNameMark;

                case ProcessType.Notch:
                    return Resources.ToolNameNotch;

                case ProcessType.Punch:
                    return Resources.ToolNamePunch;

                case ProcessType.Reference:
                    return Resources.ToolNameReference;

                default:
                    throw new ArgumentOutOfRangeException("processType", processType, null);
            }
        }

        /// <summary>
        /// Creates a tool of the concrete class that matches the process type, with the given name.
        /// Reference throws NotSupportedException here, so callers must deal with reference tools
        /// some other way. AddSystemToolsFromProject does that by reusing an existing tool.
        /// </summary>
        private static Tool GetNewToolFromProcessType(ProcessType processType, string name)
        {
            switch (processType)
            {
                case ProcessType.Crease:
                    return new CreasingTool(name);

                case ProcessType.Cut:
                    return new CuttingTool(name);

                case ProcessType.Drill:
                    return new DrillTool(name);

                case ProcessType.Inkjet:
                    return new InkjetTool(name);

                case ProcessType.Print:
                    return new PrintTool(name);

                case ProcessType.Mark:
                    return new MarkingTool(name);

                case ProcessType.Notch:
                    return new NotchTool(name);

                case ProcessType.Punch:
                    return new PunchTool(name);

                case ProcessType.Reference:
                    throw new NotSupportedException("Reference process type not supported for creating new tool.");

                default:
                    throw new ArgumentOutOfRangeException("processType", processType, null);
            }
        }

        /// <summary>
        /// Makes every tool reference in the project point at a tool in the global collection.
        /// References already found globally are left alone. A Reference-type entry is mapped to
        /// the first global tool of that type, and is skipped if there is none. Any other type gets
        /// a newly created tool, which is added to the global collection, and the project's
        /// reference is then swapped for the global one.
        /// </summary>
        private void AddSystemToolsFromProject(PresentationProject project)
        {
            var globalToolCollectionSource = _sourcesService.ToolCollectionSource;

            var globalTools = globalToolCollectionSource.GetToolCollection();

            // The references are copied with ToList because ReplaceToolReference changes the
            // project's references while this loop runs.
            foreach (var item in project.ToolReferences.ToList())
            {
                if (globalTools.HasTool(item.Value))
                {
                    continue;
                }

                // Name clashes are checked only among tools of the same process type. This list is
                // taken before any new tool is added in this iteration.
                var typedTools = globalTools.Where(t => t.ProcessType == item.Value.ProcessType).ToList();

                Tool newTool;
                if (item.Value.ProcessType == ProcessType.Reference)
                {
                    newTool = typedTools.FirstOrDefault();
                    if (newTool == null)
                    {
                        continue;
                    }
                }
                else
                {
                    var localizedToolName = GetLocalizedToolNameFromProcessType(item.Value.ProcessType);
                    // If the plain localized name is taken, the generator is seeded with 2 on the
                    // format name+"{0}". It is asked for names until one is unused among tools of
                    // this type.
                    if (typedTools.Any(t => t.Name == localizedToolName))
                    {
                        var generator = new IndexedNameGenerator(localizedToolName + "{0}", 2);
                        var generatedName = generator.GetNextName();
                        while (typedTools.Any(t => t.Name == generatedName))
                        {
                            generatedName = generator.GetNextName();
                        }
                        newTool = GetNewToolFromProcessType(item.Value.ProcessType, generatedName);
                    }
                    else
                    {
                        newTool = GetNewToolFromProcessType(item.Value.ProcessType, localizedToolName);
                    }

                    if (newTool == null)
                    {
                        continue;
                    }

                    globalToolCollectionSource.Add(newTool);
                }

                project.ReplaceToolReference(item.Key, globalTools.GetToolReference(newTool));
            }

            // The toolbox refresh is queued on the application dispatcher rather than run inline.
            // It is silently skipped when there is no current Application or dispatcher.
            System.Windows.Application.Current?.Dispatcher?.BeginInvoke(new System.Action(() => _toolboxGroups.Invalidate()));
        }

        /// <summary>
        /// Sets every nest's roll length to the selected plotter's default material length. Nests
        /// within 0.01 of that length are left alone. With a default of 1000, a roll of 1000.005 is
        /// kept and a roll of 1200 is replaced by a 1000 copy.
        /// </summary>
        private void AdaptProjectNestLengthsToSelectedPlotter(Core.Project project)
        {
            var defaultMaterialLength = _plotterManager.GetDefaultMaterialLength();

            // The list is snapshotted because ReplaceNest changes project.Nests during the loop.
            foreach (var nest in project.Nests.ToList())
            {
                // Assumes every nest's material is a RollInstance; the cast throws for any other
                // material type.
                var roll = (RollInstance)nest.Material;

                if (Math.Abs(roll.Length - defaultMaterialLength) < 0.01)
                {
                    continue;
                }

                var newRoll = roll.WithLength(new PositiveDouble(defaultMaterialLength));
                var newNest = nest.With(newRoll);
                project.ReplaceNest(nest, newNest);
            }
        }

        /// <summary>
        /// Receives its LoadingSource as an untyped state object. Every outcome is posted through
        /// _dispatcher rather than handled here, and exceptions are caught and turned into a
        /// FailedFileLoading call. That way the loading source is always removed afterwards.
        /// </summary>
        private void BeginFileLoading(object state)
        {
            var source = (LoadingSource)state;

            // DocumentName is cleared first, so only the UnknownFile branch below can give the
            // document a name other than its file name.
            source.DocumentName = null;

            try
            {
                var fileType = GetSupportedFileType(source.FileName);

                var project = LoadFile(source.FileName, source.MaterialData, out var preserveFileName, out var projectEditorCompletedHandlers, false, fileType);

                // A null project and a cancellation request both end in CancelledFileLoading. The
                // cancellation token is checked only after LoadFile has returned.
                if (project is null || source.CancellationTokenSource.IsCancellationRequested)
                {
                    _dispatcher.BeginInvoke(new Action<LoadingSource>(CancelledFileLoading), source);
                    return;
                }

                source.PreserveFileName = preserveFileName;

                source.ProjectEditorCompletedHandlers = projectEditorCompletedHandlers;

                switch (fileType)
                {
                    case SupportedFileType.PsAutoSave:
                        AutoSave.ReadAutoSavePatternEditorData(source);
                        break;

                    case SupportedFileType.UnknownFile:
                        source.DocumentName = _loadedDocumentName;
                        break;
                }

                // Any mode other than Disabled resizes the nests. Once then switches itself to
                // Disabled, so the adaptation is not requested again for this project.
                if (project.RequestNestLengthAdaptation != NestLengthAdaptation.Disabled)
                {
                    AdaptProjectNestLengthsToSelectedPlotter(project);
                }

                if (project.RequestNestLengthAdaptation == NestLengthAdaptation.Once)
                {
                    project.RequestNestLengthAdaptation = NestLengthAdaptation.Disabled;
                }

                source.Project = project;

                // Background priority lets pending higher-priority dispatcher work run before the
                // document is created.
                _dispatcher.BeginInvoke(new Action<LoadingSource>(FinishedFileLoading), DispatcherPriority.Background, source);
            }
            catch (Exception e)
            {
                _dispatcher.BeginInvoke(new Action<LoadingSource, Exception>(FailedFileLoading), source, e);
            }
        }

        /// <summary>
        /// Returns the first open project document whose editor references the given editor, or
        /// null if none does.
        /// </summary>
        private ProjectDocument GetProjectDocumentFromEditor(ProjectEditor editor)
        {
            return DocumentManager.Documents.OfType<ProjectDocument>().FirstOrDefault(d => d.ProjectEditor.References(editor));
        }

        /// <summary>
        /// One-shot handler that writes the document preview into the project archive. It
        /// unsubscribes itself even when no document matches, so it never runs twice for the same
        /// editor.
        /// </summary>
        private void RenderToArchiveOnProjectEditor_ChangesCompleted(object sender, EventArgs e)
        {
            var editor = (ProjectEditor)sender;
            var document = GetProjectDocumentFromEditor(editor);
            if (document != null)
            {
                ProjectFileSupport.RenderDocumentPreviewToProjectArchive(document, null, null, false);
            }

            editor.ChangesCompleted -= RenderToArchiveOnProjectEditor_ChangesCompleted;
        }

        /// <summary>
        /// Registers the project's material templates again under a workspace keyed by the
        /// project's InstanceId. CreateDocument registers the same workspace at open time. Nothing
        /// happens when MaterialLibraryServerApi is null.
        /// </summary>
        private void Document_MaterialsUpdated(object sender, EventArgs e)
        {
            var document = (ProjectDocument)sender;
            var project = document.Project;
            var workspaceName = project.InstanceId.ToString();
            var workspaceDescription = document.FileNameOnly;
            var titleAllText = PresentationResources.DropHereToAddToAllProjects;
            var titleNestText = PresentationResources.DropHereToAddToSelectedProject;
            MaterialLibraryServerApi?.AddWorkspace(workspaceName, workspaceDescription, titleAllText, titleNestText, project.Materials.Templates);
        }

        /// <summary>
        /// Builds a ProjectDocument for a loaded project and registers it with the document
        /// manager. It first prepares background photos, then wires the document events, records
        /// the file in the recent list and registers the material workspace. The document is added
        /// to DocumentManager.Documents last, after its handlers and workspace are in place.
        /// </summary>
        public ProjectDocument CreateDocument(string fileName, PresentationProject project, string documentName = null)
        {
            var isCadshotFile = FileUtilities.HasExtension(fileName, ".cadshot");
            var archive = FileUtilities.IsProjectArchive(fileName);
            // For archives that are not capture files, each pattern that has both a background
            // photo and a non-empty BackgroundId gets that photo attached to the archive file.
            if (archive && !isCadshotFile)
            {
                project.Patterns.Where(pattern => pattern.BackgroundPhoto != null && pattern.BackgroundId != Guid.Empty).ForEach(pattern =>
                {
                    pattern.BackgroundPhoto.AttachPhotoToProject(fileName);
                });
            }

            if (isCadshotFile)
            {
                foreach (var pattern in project.Patterns.ToList())
                {
                    if (pattern.BackgroundPhoto == null)
                    {
                        continue;
                    }

                    // For capture files, each pattern's background photo, if any, is rebuilt with its
                    // position set to Point2d.Zero. The null arguments keep the existing values,
                    // so every other pattern property is unchanged.
                    var bkgPhotoCache = pattern.BackgroundPhoto.With(null, null, null, null, Point2d.Zero, null, null);

                    var newPattern = pattern.With(backgroundPhoto: bkgPhotoCache);

                    project.ReplacePattern(pattern, newPattern);
                }
            }

            // Critical changes made while loading mark the project as not persisted, so it no
            // longer counts as saved.
            if (project.CriticalChangesMadeOnLoad())
            {
                project.PersistenceState = Core.Project.SavedState.NotPersisted;
            }

            var document = new ProjectDocument(documentName ?? fileName, project, _sourcesService);
            // The template cache is filled right after construction, before any handler or
            // workspace uses the document.
            document.ProjectDefinition.TemplatesDataSource.UpdateCache(document);

            document.MaterialsUpdated += Document_MaterialsUpdated;
            document.EditingModeChanged += Document_EditingModeChanged;
            document.FileRenamed += Document_FileRenamed;
            document.ReloadDocumentRequested += ProjectDocument_ReloadDocumentRequested;

            // The untitled placeholder and capture files are kept out of the recent projects list.
            if (fileName != PresentationResources.UntitledProjectName && !isCadshotFile)
            {
                var recent = RecentItemManager.AddToRecentProjects(fileName, persist: false);
                if (recent != null)
                {
                    // A recent entry without a preview path gets one, and both the recent and
                    // pinned lists are then written out. This happens even though the entry was
                    // added with persist set to false.
                    if (string.IsNullOrWhiteSpace(recent.PreviewFilePath))
                    {
                        recent.PreviewFilePath = RecentItemManager.MakePreviewFileName(recent.Name);
                        RecentItemManager.RecentProjects.Serialize(ApplicationContainer.Default.RecentProjectsFilePath);
                        RecentItemManager.PinnedRecentProjects.Serialize(ApplicationContainer.Default.PinnedRecentProjectsFilePath);
                    }

                    // Plain files get a PNG preview rendered to the recent item's preview path.
                    // Archives instead render into the archive itself once the editor first
                    // completes its changes.
                    if (!archive)
                    {
                        document.QueueRenderToFile(recent.PreviewFilePath, ImageRendererFormat.Png);
                    }
                    else
                    {
                        document.ProjectEditor.ChangesCompleted += RenderToArchiveOnProjectEditor_ChangesCompleted;
                    }
                }
            }

            var workspaceName = document.Project.InstanceId.ToString();
            var workspaceDescription = document.FileNameOnly;
            var titleAllText = PresentationResources.DropHereToAddToAllProjects;
            var titleNestText = PresentationResources.DropHereToAddToSelectedProject;
            MaterialLibraryServerApi?.AddWorkspace(workspaceName, workspaceDescription, titleAllText, titleNestText, document.Project.Materials.Templates);

            DocumentManager.Documents.Add(document);

            return document;
        }

        /// <summary>
        /// Renamed files are tracked in the recent list only when neither the old nor the new name
        /// is a capture file. This matches CreateDocument, which never lists capture files.
        /// </summary>
        private void Document_FileRenamed(object sender, DocumentFileNameChangedEventArgs e)
        {
            if (!FileUtilities.HasExtension(e.OldFileName, ".cadshot") && !FileUtilities.HasExtension(e.NewFileName, ".cadshot"))
            {
                RecentItemManager.UpdateRecentItemFileName(e.OldFileName, e.NewFileName);
            }
        }

        /// <summary>
        /// Reloads a project document by optionally saving it, closing it and opening its file
        /// again. The file name is read before CloseDocument so it is still available for OpenFile.
        /// Saving happens only when the document asks for it and project saving is allowed.
        /// </summary>
        private void ProjectDocument_ReloadDocumentRequested(object sender, EventArgs e)
        {
            if (!(sender is ProjectDocument document))
            {
                return;
            }

            var fileName = document.FileName;

            if (document.SaveDocumentOnReload && AppSettings.Default.PermissionSettings.AllowProjectSaving)
            {
                SaveAs(document, 1);
            }

            CloseDocument(document);

            OpenFile(fileName);
        }

        private void Document_EditingModeChanged(object sender, ProjectEditingModeChangedEventArgs e)
        {
            if (e.PreviousMode == EditingMode.PrintedGraphics)
            {
                if (e.CurrentMode == EditingMode.ProjectEditing)
                {
                    // Snap back to Plotting after leaving Printed Graphics mode so the Print Tool tab doesn't stay open
                    var manager = (ActiproRibbonManager)ApplicationContainer.Default.Resolve<RibbonManager>(ApplicationContainer.ProjectEditingName);
                    if (manager != null)
                    {
                        // First throws if the ribbon has no tab named PlottingTab.
                        manager.Ribbon.SelectedTab = manager.Ribbon.Tabs.First(t => t.Name == "PlottingTab");
                    }
                }
            }
            else if (e.PreviousMode == EditingMode.UsingExternalEditor)
            {
                if (e.CurrentMode == EditingMode.ProjectEditing)
                {
                    ApplicationContainer.MainWindow.Activate();

                    // Wait for pattern editor to fully switch back in, wait for focus to auto-focus in correct place
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        (DocumentManager.ActiveDocument as ProjectDocument)?.ProjectEditor.View.Focus();
                    }), DispatcherPriority.Background);
                }
            }
        }

        /// <summary>
        /// A cancelled load leaves no document behind; only the bookkeeping and the recent item's
        /// progress flag are reset.
        /// </summary>
        private void CancelledFileLoading(LoadingSource source)
        {
            RemoveLoadingSource(source);
        }

        /// <summary>
        /// Runs on the dispatcher after a successful load and creates the document. The project
        /// gets the untitled name unless the loader chose to keep the file name. Several handlers
        /// attached below each remove themselves after the editor's first ChangesCompleted, so they
        /// run only once. Finally the loading source is removed and the last-project icon binding
        /// is refreshed.
        /// </summary>
        private void FinishedFileLoading(LoadingSource source)
        {
            var fileName = source.PreserveFileName ? source.FileName : PresentationResources.UntitledProjectName;
            var document = CreateDocument(fileName, source.Project, source.DocumentName);

            var extension = FileUtilities.GetLcExtension(source.FileName);

            // Optimization settings are looked up by lower-case extension, and a blank entry
            // counts as no setting.
            if (AppSettings.Default.FileExtensionOptimizationConfigurations.TryGetValue(extension, out string optimizationConfig)
                && !string.IsNullOrWhiteSpace(optimizationConfig))
            {
                OptimizeDocumentAfterLoaded(document, optimizationConfig);
            }

            // Captured images get their cartouche only after the editor has completed its first
            // changes. The cartouche is then built on a worker task, not on the dispatcher thread.
            if (FileUtilities.HasExtension(source.FileName, ".cadshotimage")
                || FileUtilities.HasJpgExtension(source.FileName))
            {
                void OnProjectEditorChangesCompleted(object s, ChangesCompletedEventArgs ea)
                {
                    Task.Run(() => ProjectFileSupport.AddCapturedImageCartouche(document, source.FileName));

                    document.ProjectEditor.ChangesCompleted -= OnProjectEditorChangesCompleted;
                }

                document.ProjectEditor.ChangesCompleted += OnProjectEditorChangesCompleted;
            }
            else if (FileUtilities.PrintShotExtensions.Contains(FileUtilities.GetLcExtension(source.FileName)))
            {
                if (document.Project.Patterns.Any(p => FiducialLayer.GetFiducialEntities(p.Entities).Any()))
                {
                    var manager = (ActiproRibbonManager)ApplicationContainer.Default.Resolve<RibbonManager>(ApplicationContainer.ProjectEditingName);
                    manager.Ribbon.SelectedTab = manager.Ribbon.Tabs.First(t => t.Name == "PlottingTab");
                }
            }

            if (source.AutoSaveProjectData != null)
            {
                document.AutoSaveProjectData = source.AutoSaveProjectData;
            }

            // Files opened from the autosave folder are marked as not persisted, so they are not
            // treated as a saved copy.
            if (AutoSave.FileNameIsInAutoSaveFolder(source.FileName))
            {
                document.Project.PersistenceState = Core.Project.SavedState.NotPersisted;
            }

            // Deferred handlers from LoadFile run after the editor's first completed changes. Each
            // handler has its own try block, so one failure is logged and the rest still run.
            if (source.ProjectEditorCompletedHandlers?.Any() == true)
            {
                void OnProjectEditorChangesCompleted(object s, ChangesCompletedEventArgs ea)
                {
                    foreach (var handler in source.ProjectEditorCompletedHandlers)
                    {
                        try
                        {
                            handler.Execute();
                        }
                        catch (Exception e)
                        {
                            Logger.LogNonVolatileErrors(LogHelper.LogFileName, "Error on completed project editor loading: ", e.ToString());
                        }
                    }

                    document.ProjectEditor.ChangesCompleted -= OnProjectEditorChangesCompleted;
                }

                document.ProjectEditor.ChangesCompleted += OnProjectEditorChangesCompleted;
            }

            var editorWindowManager = ApplicationContainer.Default.Resolve<EditorWindowManager>();
            if (editorWindowManager.EditorWindow.IsVisible)
            {
                // Edit Project -> New Project scenario
                void OnProjectEditorChangesCompleted(object s, ChangesCompletedEventArgs ea)
                {
                    document.ProjectEditor.ChangesCompleted -= OnProjectEditorChangesCompleted;
                }

                document.ProjectEditor.ChangesCompleted += OnProjectEditorChangesCompleted;
            }

            RemoveLoadingSource(source);

            RaisePropertyChanged(() => LoadLastProjectIcon);
        }

        /// <summary>
        /// Called on every ending of a load. It hides the recent item's progress indicator and
        /// removes the source under the lock. DocumentManager.IsLoading stays true while any other
        /// load is still pending.
        /// </summary>
        private void RemoveLoadingSource(LoadingSource source)
        {
            var recent = RecentItemManager.GetRecentItem(source.FileName);
            if (recent != null)
            {
                recent.IsProgressVisible = false;
            }

            lock (_loadingSourcesLock)
            {
                _loadingSources.Remove(source);
                DocumentManager.IsLoading = _loadingSources.Count > 0;
            }
        }

        /// <summary>
        /// Only errors other than IOException drop the file from the recent projects list; an
        /// IOException leaves the entry in place. Every failure is then reported through
        /// ArchiveUtility.
        /// </summary>
        private void FailedFileLoading(LoadingSource source, Exception e)
        {
            RemoveLoadingSource(source);

            if (!(e is IOException))
            {
                var recent = RecentItemManager.GetRecentItem(source.FileName);
                if (recent != null)
                {
                    RecentItemManager.RecentProjects.Remove(recent);
                }
            }

            ArchiveUtility.ReportLoadException(source.FileName, LogHelper.LogFileName, e, false);
        }

        /// <summary>
        /// Sets the active document in the document manager and also activates it in the docking
        /// manager, so both agree on which document is active.
        /// </summary>
        private void ActivateProjectDocument(ProjectDocument document)
        {
            DocumentManager.ActiveDocument = document;
            var manager = ApplicationContainer.Default.Resolve<DockingManager>(ApplicationContainer.ProjectEditingName);
            manager.ActivateDocument(document);
        }

        /// <summary>
        /// Matches file names by exact, case-sensitive string equality. A different spelling of the
        /// same path is not seen as loading.
        /// </summary>
        private bool CheckForLoadingSource(string fileName)
        {
            lock (_loadingSourcesLock)
            {
                return _loadingSources.Any(s => s.FileName == fileName);
            }
        }

        /// <summary>
        /// Tells the user that the file is still loading only when it is the single file requested.
        /// In a batch, the file is skipped without a message.
        /// </summary>
        private bool IsFileLoading(string fileName, bool hasOtherFiles)
        {
            var fileLoading = CheckForLoadingSource(fileName);
            if (fileLoading)
            {
                if (!hasOtherFiles)
                {
                    UniformMessageBox.ShowInformation(fileName + " " + PresentationResources.CurrentlyLoadingFile);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// When a single file is requested and it is already open, the application menu is closed
        /// and its document is brought to the front. The method then returns true so the caller
        /// does not open it again.
        /// </summary>
        private bool IsFileLoaded(string fileName, bool hasOtherFiles)
        {
            var fileLoaded = IsProjectFileOpen(fileName);
            if (fileLoaded)
            {
                if (!hasOtherFiles)
                {
                    var document = GetProjectDocument(fileName);
                    if (document != null)
                    {
                        IsApplicationMenuOpen = false;
                        ActivateProjectDocument(document);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the file is neither loading nor open and no active document
        /// blocks the open. Having no active document allows it. An active project document allows
        /// it unless it is using the external editor, and any other kind of active document blocks
        /// it. The two checks may show a message or activate a document as a side effect.
        /// </summary>
        public bool CanOpenFile(string fileName, bool hasOtherFiles)
        {
            if (!IsFileLoading(fileName, hasOtherFiles) && !IsFileLoaded(fileName, hasOtherFiles))
            {
                if (DocumentManager.ActiveDocument != null)
                {
                    if (DocumentManager.ActiveDocument is ProjectDocument doc)
                    {
                        var editorBusy = doc.EditingMode == EditingMode.UsingExternalEditor;
                        return !editorBusy;
                    }
                    return false;
                }
                return true;
            }

            return false;
        }
        #endregion Methods
    }
}
