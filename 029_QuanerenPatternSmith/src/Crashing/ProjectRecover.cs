/*
 * Saves every open project document to a recovery folder with a serialized table describing how to
 * reopen each one, and on the next start reads the table back, reloads the projects on a worker
 * task and opens them as documents. CreateRecovery writes the recovery files, an optional
 * pattern-entity file, a background photo and the table. Recover resets the shared static state
 * and shows a modal progress dialog while RecoverProjects loads, either through a material library
 * server callback or synchronously. CreateDocument is then queued on the UI dispatcher per
 * project, and the last document to report ChangesCompleted triggers RecoveryFinished.
 */
using Quaneren.Common.UI.Progress;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Imaging;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Serialization;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.FileSystem;
using Quaneren.PatternSmith.PatternEditing;
using Quaneren.PatternSmith.Plugins;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.Editors;
using CoreResources = Quaneren.Presentation.Core.Properties.Resources;
using Templates.Engine.IO;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Unity;

namespace Quaneren.PatternSmith.Crashing
{
    public static class ProjectRecover
    {
        // static instance variables
        #region Static Variables

        private const string                           RecoveryBackgroundName = "RecoveryImage";
        /// <summary>
        /// Set by Recover; the worker uses it to load files and the UI-thread steps use it to
        /// create documents.
        /// </summary>
        private static MainWindowContext               _context;
        /// <summary>
        /// Table being recovered; the worker walks it in order and its Count is the denominator of
        /// the progress percentage.
        /// </summary>
        private static ProjectRecoveryTable            _table;
        /// <summary>
        /// Created in Recover and disposed and cleared once the modal dialog returns;
        /// RecoverProjectsCore reads its token when it starts.
        /// </summary>
        private static CancellationTokenSource         _cts;
        private static ProgressWindow                  _progressDialog;
        /// <summary>
        /// Number of table entries processed so far, passed to UpdateProgressAndStatus after each
        /// entry.
        /// </summary>
        private static volatile int                    _completionCounter;
        /// <summary>
        /// Outcome rows collected by the worker and bound as the DataContext of the results window
        /// in RecoveryFinished.
        /// </summary>
        private static readonly List<ProjectRecoveryResult> _results = new List<ProjectRecoveryResult>();
        /// <summary>
        /// Maps each recovered entity to the document created for it on the UI thread, so
        /// RecoveryFinished can find the document of the table's active entity.
        /// </summary>
        private static readonly Dictionary<ProjectRecoveryEntity, ProjectDocument> _entityDocuments = new Dictionary<ProjectRecoveryEntity, ProjectDocument>();
        /// <summary>
        /// Taken from the active entity in the table when it had a non-negative pattern index.
        /// </summary>
        private static int                             _patternBeingEditedIndex = -1;
        /// <summary>
        /// Assigned in CreateRecovery only after the pattern entities file was written; the
        /// per-document methods use it to compute the index of the pattern being edited.
        /// </summary>
        private static EditorWindowContext             _contextForRecoveryPattern;
        /// <summary>
        /// Entities whose documents have not yet raised ChangesCompleted; the worker fills it
        /// before queuing any CreateDocument, so it cannot empty early, and when it becomes empty
        /// RecoveryFinished runs.
        /// </summary>
        private static readonly ConcurrentList<ProjectRecoveryEntity> _projectLoadingSources = new ConcurrentList<ProjectRecoveryEntity>();

        #endregion

        #region Cleanup Operations

        /// <summary>
		/// Deletes all files within the recovery folder.
		/// </summary>
        private static void CleanupRecoveryFolder()
        {
            // Directory.GetFiles returns only the top-level files, so subfolders of the recovery
            // folder are left in place.
            string[] files = Directory.GetFiles(ApplicationContainer.RecoveryPath);
            foreach(string file in files)
            {
                FileUtilities.DeleteFile(file);
            }
        }

        /// <summary>
        /// Returns a unique file name with path in the recovery folder.
        /// </summary>
        /// <param name="commonName"></param>
        /// <returns></returns>
        private static string GetUniqueFileName(string commonName)
        {
            // Tries suffixes 0, 1, 2, ... until the path is free; e.g. if "name-0.project" already
            // exists in the recovery folder, the result is "name-1.project".
            int index = 0;
            string path;
            do
            {
                string file = $"{commonName}-{index++}.project";
                path = Path.Combine(ApplicationContainer.RecoveryPath, file);
            } while(File.Exists(path));
            return path;
        }

        #endregion

        #region Performing the recovery

        // Create

        private static ProjectRecoveryEntity CreateRecoveryForNew(ProjectDocument document)
        {
            // Untitled documents have no file on disk, so the recovery copy is their only source;
            // if saving fails, the partial file is deleted and null keeps the document out of the
            // table.
            string recoveryFile = GetUniqueFileName(CoreResources.UntitledProjectName);
            try
            {
                ProjectFileSupport.SaveProject(recoveryFile, document, null, true);
            }
            catch
            {
                FileUtilities.DeleteFile(recoveryFile);
                return null;
            }
            // IndexOf yields -1 when no editor was captured or when the edited pattern belongs to
            // another project, and -1 means no pattern editor is restored for this entity.
            int index = _contextForRecoveryPattern is null? -1 : document.Project.Patterns.IndexOf(_contextForRecoveryPattern.OriginalPattern);
            // Both flags are false, so the recovery copy is the file loaded on restart.
            return new ProjectRecoveryEntity(CoreResources.UntitledProjectName, recoveryFile, false, false, index, GetPatternCutCounts(document));
        }

        private static ReadOnlyDictionary<Guid, int> GetPatternCutCounts(IProjectFileSource source)
        {
            // ToDictionary builds a new dictionary, so the entity stores a snapshot that later
            // changes to the project's counts don't alter.
            return new ReadOnlyDictionary<Guid, int>(source.Project.PatternCutCounts.ToDictionary(p => p.Key, p=> p.Value));
        }

        private static ProjectRecoveryEntity CreateRecoveryForExisting(ProjectDocument document)
        {
            FileInfo info = new FileInfo(document.FileName);
            // The extension is stripped and ".project" appended, and GetFileNameWithoutExtension
            // then removes ".project" again; e.g. "Shirt.xyz" gives the stem "Shirt" and a path
            // such as "Shirt-0.project".
            string recoveryFile = string.Format("{0}{1}", info.Name.Replace(info.Extension, ""), ".project");
            string path = GetUniqueFileName(Path.GetFileNameWithoutExtension(recoveryFile));
            bool failedRecovery = false;
            // A project whose state is Persisted reopens from its original file, so no recovery
            // copy is written, though the reserved path is still recorded in the entity.
            bool loadOriginal = document.Project.PersistenceState == Project.SavedState.Persisted;
            int index = _contextForRecoveryPattern is null ? -1 : document.Project.Patterns.IndexOf(_contextForRecoveryPattern.OriginalPattern);
            if(!loadOriginal)
            {
                try
                {
                    ProjectFileSupport.SaveProject(path, document, null, true);
                }
                catch
                {
                    // A failed save sets FailedRecovery, which makes the restart load the original
                    // file instead of the unwritten copy.
                    failedRecovery = true;
                }
            }
            return new ProjectRecoveryEntity(document.FileName, path, loadOriginal, failedRecovery, index, GetPatternCutCounts(document));
        }

        /// <summary>
        /// Creates a project recovery table that will be used to recover project's on the next application start up.
        /// </summary>
        /// <param name="documentHost"></param>
        /// <param name="editorWindowContext"></param>
        public static void CreateRecovery(IDocumentHost documentHost, EditorWindowContext editorWindowContext)
        {
            // Clean up recovery folder
            CleanupRecoveryFolder();

            // Prepare table to hold recoveries
            ProjectRecoveryTable table = new ProjectRecoveryTable();

            // Query for project documents
            List<ProjectDocument> documents = documentHost.DocumentManager.Documents.OfType<ProjectDocument>().ToList();

            // The editor's entities must be written and the context captured before the document
            // loop, because CreateRecoveryForNew and CreateRecoveryForExisting read
            // _contextForRecoveryPattern to compute the pattern index.
            if(editorWindowContext is not null)
            {
                try
                {
                    Operations.Write(editorWindowContext.EditablePattern.Entities, ApplicationContainer.RecoveryPatternEntitiesFileName);
                    _contextForRecoveryPattern = editorWindowContext;
                    // handle background photo
                    BackgroundPhoto backgroundPhoto = editorWindowContext.PatternEditor.BackgroundPhotoEditor.BackgroundPhoto;
                    if(backgroundPhoto is not null)
                    {
                        // Stored under a fixed name in the recovery folder; RecoveryFinished reads
                        // it back from the same path.
                        BackgroundPhotoFileUtility.WriteBackgroundPhoto(Path.Combine(ApplicationContainer.RecoveryPath, RecoveryBackgroundName), backgroundPhoto);
                    }
                }
                catch
                {
                    // Delete Recovery Pattern File.
                    FileUtilities.DeleteFile(ApplicationContainer.RecoveryPatternEntitiesFileName);
                }
            }

            foreach(ProjectDocument document in documents)
            {
                // Save project
                try
                {
                    // A document counts as untitled when its file name equals the untitled-name
                    // resource; an exception from either method is swallowed so the remaining
                    // documents are still recorded.
                    ProjectRecoveryEntity entity = (document.FileName == CoreResources.UntitledProjectName) ? CreateRecoveryForNew(document) 
                                                                                                        : CreateRecoveryForExisting(document);
                    // Populate table with recovery information
                    if(entity is not null)
                    {
                        table.Add(entity);
                    }
                }
                catch
                { }
            }

            // Current document
            ProjectDocument activeDocument = documentHost.DocumentManager.ActiveDocument as ProjectDocument;
            if(activeDocument is not null)
            {
                // The index is the active document's position in the documents list;
                // ProjectRecoveryTable.ActiveEntity later resolves it against the table's entries.
                table.ActiveEntityIndex = documents.IndexOf(activeDocument);
            }

            // Table save
            table.Save(ApplicationContainer.ProjectRecoveryTable);
        }

        // Recover

        /// <summary>
        /// Recovers projects if any.
        /// </summary>
        /// <param name="context"></param>
        /// <returns>True if recovery was attempted, false if no crash detected</returns>
        public static bool Recover(MainWindowContext context)
        {
            

            // Open the recovery table
            ProjectRecoveryTable table = File.Exists(ApplicationContainer.ProjectRecoveryTable) ? ProjectRecoveryTable.Load(ApplicationContainer.ProjectRecoveryTable) : null;

            // A missing table file, or one that cannot be opened, returns false with no dialog and
            // no cleanup.
            if(table is null)
            {
                return false;
            }

            // Do we need to attempt a recovery
            bool bRecoverable = false;
            // An empty table also returns false, but the debug cleanup below still runs.
            if(table.Any())
            {
                bRecoverable = true;

                // Configure recovery
                _context = context ?? throw new NullReferenceException("context");
                _table = table;
                // Static state from any earlier run is reset so counts, results and document
                // mappings start empty.
                _completionCounter = 0;
                _patternBeingEditedIndex = -1;
                _entityDocuments.Clear();
                _projectLoadingSources.Clear();
                _results.Clear();

                // Show progress dialog
                _cts = new CancellationTokenSource();
                _progressDialog = ProgressDialog.Create(ApplicationContainer.MainWindow, Resources.RecoveringProjects, 0, 100);
                _progressDialog.ProgressDialog.CancellationToken = _cts;
                CancellationToken token = _cts.Token;
                // Cancelling from the dialog runs its cleanup at once; RecoveryFinished then sees
                // the cancelled token and skips results and activation.
                token.Register(() =>
                               {
                                   _progressDialog.ProgressDialog.InvokeCleanup();
                               });
                // ShowDialog blocks here until the dialog closes; because a modal WPF window pumps
                // dispatcher messages, the CreateDocument and RecoveryFinished calls queued by the
                // worker run while it is open.
                Task.Factory.StartNew(RecoverProjects, _cts.Token);
                _progressDialog.ShowDialog();
                _cts.Dispose();
                _cts = null;
            }

            // Debug configuration
            if(AppSettings.Default.DebugSettings.ClearRecoveryFolder)
            {
                // When the debug setting is on, recovery files are wiped after every call,
                // including calls that recovered nothing.
                CleanupRecoveryFolder();
            }

            return bRecoverable;
        }

        #endregion

        #region Worker methods

        private static void UpdateProgressAndStatus(int counter)
        {
            // Invoke is synchronous, so the worker waits until the UI shows the update; e.g.
            // counter 3 with 4 table entries gives 75 and the heading "3 of 4 ...".
            Application.Current.Dispatcher.Invoke(() =>
                                                  {
                                                      _progressDialog.ProgressDialog.ProgressValue = (double)counter / (double)_table.Count * 100.0;
                                                      _progressDialog.ProgressDialog.Heading = $"{counter} {Resources.Of} {_table.Count} {Resources.ProjectsRecovered}";

                                                  });
        }

        /// <summary>
        /// Runs on the UI thread. It applies the stored cut counts, creates the document and, for
        /// recovery copies, marks the project as not persisted and moves template data and
        /// hide-shot images out of the recovery file. Failures in that move are logged and the
        /// document is kept.
        /// </summary>
        private static void CreateDocument(ProjectRecoverHelper helper)
        {
            ProjectRecoveryEntity entity = helper.Entity;
            string originalFile = entity.OriginalFile;
            helper.Project.SetPatternCutCounts(entity.PatternCutCounts);

            ProjectDocument document = _context.CreateDocument(originalFile, helper.Project);
            if(helper.IsRecoveryFile)
            {
                ((Project)document.Project).PersistenceState = Project.SavedState.NotPersisted;
                try
                {
                    // migrate any attached template data to new project
                    if(TemplatesEngineFileUtility.HasTemplateData(entity.RecoveryFile))
                    {
                        // Template data goes to the temporary templates path computed for the new
                        // document and its file name.
                        TemplatesEngineFileUtility.MoveTemplateData(entity.RecoveryFile, TemplatesUtilities.GetTemporaryTemplatesFilePath(document.Project, document.FileName));
                    }

                    // migrate any attached hideshot data to new project
                    using(FileUtilities.OpenStreamResult result = FileUtilities.CallabexOpenStream(entity.RecoveryFile, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
                    using(ZipArchive archive = new ZipArchive(result.Stream))
                    {
                        HideShotUtilities.MoveArchiveImagesToCache(archive, document);
                    }
                }
                catch(Exception ex)
                {
                    Logger.LogException(ex);
                }
            }

            // Dictionary.Add throws on a duplicate key, and each helper carries its own entity, so
            // each entity is added once.
            _entityDocuments.Add(entity, document);
            EventHandler<ChangesCompletedEventArgs> changesCompleted = null;
            // The handler detaches itself on its first call, so each document removes its entity
            // exactly once; the removal that empties the list calls RecoveryFinished.
            changesCompleted = delegate
                               {
                                   document.ProjectEditor.ChangesCompleted -= changesCompleted;
                                   _projectLoadingSources.Remove(entity);
                                   if(_projectLoadingSources.Count == 0)
                                   {
                                       RecoveryFinished(helper.Token);
                                   }
                               };
            document.ProjectEditor.ChangesCompleted += changesCompleted;
        }

        /// <summary>
        /// Runs on the worker. It chooses a source file per entity, loads it, records a result row,
        /// and then hands loaded projects to the UI thread. Cancellation is checked before each
        /// entity.
        /// </summary>
        private static void RecoverProjectsCore(RootGroupAndDefaultTemplatesData materialData)
        {
            // cancellation token
            CancellationToken token = _cts.Token;
            Dispatcher dispatcher = Application.Current.Dispatcher;
            try
            {
                List<ProjectRecoverHelper> helpers = new List<ProjectRecoverHelper>();
                for(int i = 0; i < _table.Count; ++i)
                {
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    ProjectRecoveryEntity entity = _table[i];

                    // load project
                    PresentationProject project = null;
                    bool compositionChanged;
                    ICollection<FileLoadedHandler> loadHandlers;
                    // Saved projects, and those whose copy failed to save, load from the original;
                    // a null project adds neither a helper nor a result row.
                    if(entity.LoadOriginal || entity.FailedRecovery)
                    {
                        try
                        {
                            project = _context.LoadFile(entity.OriginalFile, materialData, out compositionChanged, out loadHandlers);
                            if(project is not null)
                            {
                                _projectLoadingSources.Add(entity);
                                helpers.Add(new ProjectRecoverHelper(entity, project, false, token));
                                _results.Add(new ProjectRecoveryResult(entity.OriginalFile, Resources.RecoveredOriginalFile));
                            }
                        }
                        catch(Exception)
                        {
                            _results.Add(new ProjectRecoveryResult(entity.OriginalFile, Resources.RecoveringOriginalFileFailed));
                        }
                    }
                    else
                    {
                        try
                        {
                            project = _context.LoadFile(entity.RecoveryFile, materialData, out compositionChanged, out loadHandlers);
                            if(project is null)
                            {
                                // The continue also skips the pattern-index check and the progress
                                // update for this entity.
                                continue;
                            }

                            // When the original file has no zip header, the loaded project is
                            // flagged as not a zip-file project, matching the original instead of
                            // the recovery copy.
                            if(!FileUtilities.HasZipHeader(entity.OriginalFile))
                            {
                                ((Project)project).IsZipFileProject = false;
                            }

                            _projectLoadingSources.Add(entity);
                            helpers.Add(new ProjectRecoverHelper(entity, project, true, token));
                            _results.Add(new ProjectRecoveryResult(entity.OriginalFile, Resources.RecoveredRecoveryFile));

                        }
                        catch
                        {
                            // If the recovery copy throws while loading, the original is tried
                            // next, and success is reported as a failed recovery-file load.
                            try
                            {
                                // try to load original
                                project = _context.LoadFile(entity.OriginalFile, materialData, out compositionChanged, out loadHandlers);
                                if(project is not null)
                                {
                                    _projectLoadingSources.Add(entity);
                                    helpers.Add(new ProjectRecoverHelper(entity, project, false, token));
                                    _results.Add(new ProjectRecoveryResult(entity.OriginalFile, Resources.RecoveringRecoveryFileFailed));
                                }
                            }
                            catch (Exception)
                            {
                                _results.Add(new ProjectRecoveryResult(entity.OriginalFile, Resources.RecoveringOriginalFileFailed));
                            }
                        }
                    }
                    // check for bad pattern being edited index
                    if (entity.PatternBeingEditedIndex >= 0 && entity == _table.ActiveEntity)
                    {
                        _patternBeingEditedIndex = entity.PatternBeingEditedIndex;
                    }
                    // Update progress
                    Interlocked.Exchange(ref _completionCounter, _completionCounter + 1);
                    UpdateProgressAndStatus(_completionCounter);
                    
                }
                // completed
                if(helpers.Count == 0)
                {
                    // With no helpers, no ChangesCompleted will ever fire, so RecoveryFinished is
                    // queued directly to close the dialog.
                    dispatcher?.BeginInvoke((RecoveryFinishedDelegate)RecoveryFinished, token);
                }
                else
                {
                    foreach(ProjectRecoverHelper helper in helpers)
                    {
                        // BeginInvoke queues each CreateDocument without waiting, so the worker
                        // ends while documents are still being created on the UI thread.
                        dispatcher?.BeginInvoke((CreateDocumentDelegate)CreateDocument, helper);
                    }
                }
            }
            catch(OperationCanceledException) { }
            catch(Exception ex)
            {
                // Any other exception queues an error message on the UI thread and is logged.
                dispatcher?.BeginInvoke((Action)RecoveryGeneralFailure);
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Callback passed to the material library server; remote data of any other type returns
        /// false and loads nothing.
        /// </summary>
        private static bool ContinueRecoveringProjects(object localData, object remoteData)
        {
            if(!(remoteData is RootGroupAndDefaultTemplatesData materialData))
            {
                return false;
            }

            RecoverProjectsCore(materialData);
            return true;
        }

        private static void RecoverProjects()
        {
            UpdateProgressAndStatus(0);
            // The server request yields true when it started an asynchronous fetch that will call
            // ContinueRecoveringProjects; a null API or false falls through to a synchronous load
            // with null material data.
            bool asyncContinuationStarted= _context.MaterialLibraryServerApi?.GetRootMaterialGroupAndDefaultMaterialTemplates(_context, ContinueRecoveringProjects) ?? false;
            if (asyncContinuationStarted)
            {
                // the rest of the loading process runs asynchronously - return directly; the next load step will be triggered a
                // completion handler for an async server function
                return;
            }
            // use do-nothing material library (not over the wire)

            // this verison is essentially zero overhead so just run synchronously as usual
            RecoverProjectsCore(null /* material data */);
        }

        private static void RecoveryGeneralFailure()
        {
            UniformMessageBox.ShowError(Resources.RecoveryUnknownError);
        }

        /// <summary>
        /// Runs on the UI thread. The dialog cleanup comes first so it also happens on
        /// cancellation, which then returns without further steps.
        /// </summary>
        private static void RecoveryFinished(CancellationToken token)
        {
            // Cleanup
            _progressDialog.ProgressDialog.Cleanup();
            if(token.IsCancellationRequested)
            {
                return;
            }

            // Show outcome window only if required
            if(AppSettings.Default.ShowProjectRecoveryResultsDialog &&
               _results.Any())
            {
                new ProjectRecoveryResultsWindow
                {
                    Owner = ApplicationContainer.MainWindow,
                    DataContext = _results
                }.ShowDialog();
            }
            
            // try to set active document based on entities
            ProjectDocument document = null;
            // False when there is no active entity or when its project was not loaded, leaving
            // document null.
            bool triedSettingActive = _table.ActiveEntity is not null && _entityDocuments.TryGetValue(_table.ActiveEntity, out document);
            // we want to activate project editing if multiple documents open (this preserves mdi child state)
            if(triedSettingActive && _entityDocuments.Count > 1)
            {
                DockingManager dockingManager = ApplicationContainer.Default.Resolve<DockingManager>(ApplicationContainer.ProjectEditingName);
                dockingManager.ActivateDocument(document);
            }

            // check to see if pattern edit was in progress and restore
            if(triedSettingActive && _patternBeingEditedIndex >= 0)
            {
                try
                {
                    EditorWindowManager editorManager = ApplicationContainer.Default.Resolve<EditorWindowManager>();
                    BackgroundPhoto recoveryBackgroundImage = BackgroundPhotoFileUtility.ReadBackgroundPhoto(Path.Combine(ApplicationContainer.RecoveryPath, RecoveryBackgroundName));
                    Guid patternPersistentId = document.Project.Patterns[_patternBeingEditedIndex].PersistentId;
                    editorManager.ShowWithRecovery(document, patternPersistentId, GetRecoveryEntities(), recoveryBackgroundImage);
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                    UniformMessageBox.ShowError(Resources.RecoveryOfPatternEditFailedError);
                }
            }
            return;
        }

        /// <summary>
        /// Reads the saved editor entities and drops continuous entities for which
        /// Start.IsWithinCircle(End, 0.011) holds and whose arc length is at most 0.011; an entity
        /// with arc length 0.02 is kept whatever its endpoints.
        /// </summary>
        private static EntityCollection GetRecoveryEntities()
        {
            EntityCollection recovered = Operations.Read<EntityCollection>(ApplicationContainer.RecoveryPatternEntitiesFileName);
            List<ContinuousEntity> deletes = recovered.ContinuousEntities.Where(entity=>entity.Start.IsWithinCircle(entity.End, 0.011) && entity.GetArcLength() <= 0.011).ToList();
            if(deletes.Count > 0)
            {
                recovered.RemoveRange(deletes);
            }
            return recovered;
        }

        #endregion
    }
}
