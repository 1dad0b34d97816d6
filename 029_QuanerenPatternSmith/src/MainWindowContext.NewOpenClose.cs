/*
 * Creates, opens and closes project documents for the main window, and turns command-line
 * arguments into opening, plotting and pattern-optimization work. Opening runs through OpenList,
 * which filters paths, asks for loading options and then either hands the whole list to the
 * material library server with ContinueOpeningList as the continuation, or calls OpenFile for each
 * file. OpenFile may defer to the server again through ContinueOpeningFile, and it ends by queuing
 * a LoadingSource in _loadingSources, under _loadingSourcesLock, whose background task runs
 * BeginFileLoading. A new document first wakes the material library client from standby, then asks
 * the server for default templates, and otherwise falls back to the library's default template.
 * Command-line plotting and optimization subscribe to DocumentManager.IsLoadingChanged so that
 * they act only once the documents they name exist.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Plotting;
using Quaneren.PatternSmith.Plotting.Quotas;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.AutomaticCleanup.Configurations;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.FileSystem;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project;
using Quaneren.Presentation.Project.Features;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using CmdLine = Quaneren.PatternSmith.Crashing.ProcessLauncher;

namespace Quaneren.PatternSmith
{
    public partial class MainWindowContext : ObservableObject, IServiceProvider, IViewObtainer, IRecentItemHost
                                                                      , IDocumentHost
    {
        /// <summary>
        /// Continuation passed to GetRootMaterialGroupAndDefaultMaterialTemplates by OpenFile:
        /// localData is the file name that was handed over and remoteData is the server's answer.
        /// When either has an unexpected type it returns false and nothing is queued; otherwise it
        /// queues the load the same way as the end of OpenFile.
        /// </summary>
        bool ContinueOpeningFile(object localData, object remoteData)
        {
            // Each load gets its own token source, so a load can be cancelled on its own; because
            // the token also goes to StartNew, cancelling before the task starts keeps
            // BeginFileLoading from running at all.
            var cancel = new CancellationTokenSource();

            if (remoteData is not RootGroupAndDefaultTemplatesData materialData || localData is not string fileName)
            {
                return false;
            }

            var loadingSource = new LoadingSource(fileName, materialData, cancel);

            // The list of pending loads is only changed while holding _loadingSourcesLock.
            lock (_loadingSourcesLock)
            {
                _loadingSources.Add(loadingSource);
            }

            // BeginFileLoading gets the LoadingSource as its state object, and the resulting Task
            // is then stored on that same source.
            loadingSource.Task = Task.Factory.StartNew(BeginFileLoading, loadingSource, cancel.Token);
            return true;
        }

        /// <summary>
        /// Non-archive files opened without material data first ask the server for them; if the
        /// server takes the request (returns true), this call ends here and ContinueOpeningFile
        /// finishes the work later with the data. Project archives never wait for material data.
        /// </summary>
        public void OpenFile(string fileName, RootGroupAndDefaultTemplatesData materialData = null)
        {
            IsApplicationMenuOpen = false;

            // IsLoading is raised before any deferral, so it stays set while a server answer is
            // pending.
            DocumentManager.IsLoading = true;

            if (materialData == null && !FileUtilities.IsProjectArchive(fileName))
            {
                // With no server API the null-conditional yields null, and null == true is false,
                // so the file loads straight away without material data; the same test is used in
                // OpenList and New.
                if (MaterialLibraryServerApi?.GetRootMaterialGroupAndDefaultMaterialTemplates(
                        this, ContinueOpeningFile, fileName) == true)
                {
                    return;
                }
            }

            var cancel = new CancellationTokenSource();

            // Archives are queued with null material data even when some was passed in, e.g. by
            // ContinueOpeningList.
            var loadingSource = FileUtilities.IsProjectArchive(fileName)
                ? new LoadingSource(fileName, null, cancel)
                : new LoadingSource(fileName, materialData, cancel);

            lock (_loadingSourcesLock)
            {
                _loadingSources.Add(loadingSource);
            }

            loadingSource.Task = Task.Factory.StartNew(BeginFileLoading, loadingSource, cancel.Token);
        }

        /// <summary>
        /// Returns a list of selected file names or an empty list if the user doesn't select anything or we crash.
        /// </summary>
        static string[] ShowOpenDialog(bool isImport, string initialDirectory = null)
        {
            // The filter and filter index come from the settings, so the dialog reopens on the
            // filter used last time; several files can be picked at once.
            var dlg = new OpenFileDialog
            {
                Filter = isImport ? ImportFileFilters : OpenFileFilters,
                FilterIndex = isImport ? AppSettings.Default.ImportFileFilter : AppSettings.Default.OpenFileFilter,
                Multiselect = true,
            };

            // An explicit initial directory takes precedence over the stored one, and both go
            // through ValidateInitialDirectory before use.
            if (!string.IsNullOrEmpty(initialDirectory))
            {
                dlg.InitialDirectory = FileUtilities.ValidateInitialDirectory(initialDirectory);
            }
            else if (!string.IsNullOrEmpty(AppSettings.Default.DefaultOpenInitialDirectory))
            {
                dlg.InitialDirectory = FileUtilities.ValidateInitialDirectory(AppSettings.Default.DefaultOpenInitialDirectory);
            }

            if (isImport)
                dlg.Title = Resources.Import;

            try
            {
                // The chosen filter index is saved whether or not the user accepted, so a
                // cancelled dialog still remembers the filter.
                var accepted = dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK;

                if (isImport)
                    AppSettings.Default.ImportFileFilter = dlg.FilterIndex;
                else
                    AppSettings.Default.OpenFileFilter = dlg.FilterIndex;

                if (!accepted)
                    return Array.Empty<string>();

                // Only on acceptance, the folder of the first selected file becomes the next
                // default initial directory; a name without a directory part leaves the setting as
                // it was.
                if (dlg.FileNames.Length != 0)
                {
                    var directory = Path.GetDirectoryName(dlg.FileNames[0]);
                    if (!string.IsNullOrEmpty(directory))
                        AppSettings.Default.DefaultOpenInitialDirectory = directory;
                }

                return dlg.FileNames;
            }
            catch
            {
                // Any exception from showing the dialog ends in an error box and an empty array,
                // so callers treat it just like a cancel.
                UniformMessageBox.ShowError(Resources.FileDialogCrashError, MessageBoxButton.OK);
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// One-shot handler: it unsubscribes before calling New, so a later Connected event cannot
        /// create a second document, and New then checks standby again.
        /// </summary>
        void CreateNewDocument_OnMaterialLibraryConnected(object sender, EventArgs e)
        {
            _materialLibraryClientContext.Connected -= CreateNewDocument_OnMaterialLibraryConnected;
            New();
        }

        /// <summary>
        /// A null template list is allowed and leads to the library default material; the project
        /// gets tool placeholders from the current tool collection before the untitled document is
        /// created.
        /// </summary>
        void New(ReadOnlyCollection<MaterialTemplate> defaultMaterialTemplates)
        {
            var presentationProject = MakeNewPresentationProject(defaultMaterialTemplates);

            var toolCollection = _sourcesService.ToolCollectionSource.GetToolCollection();
            presentationProject.AddToolReferencePlaceHolders(toolCollection);

            CreateDocument(Resources.UntitledProjectName, presentationProject, null);
        }

        /// <summary>
        /// Continuation for GetDefaultMaterialTemplates; it returns false without creating anything
        /// when remoteData is not MaterialTemplatesData.
        /// </summary>
        bool ContinueMakingNewDocument(object localData, object remoteData)
        {
            if (remoteData is not MaterialTemplatesData defaultMaterialTemplates)
            {
                return false;
            }

            New(defaultMaterialTemplates.Templates);
            return true;
        }

        /// <summary>
        /// Tries three paths in order: leave standby and wait for Connected, ask the server for
        /// default templates with ContinueMakingNewDocument as continuation, or build the project
        /// locally with no templates.
        /// </summary>
        void New()
        {
            if (_materialLibraryClientContext.IsStandby)
            {
                _materialLibraryClientContext.Connected += CreateNewDocument_OnMaterialLibraryConnected;

                _materialLibraryClientContext.ExitStandby();
                return;
            }

            if (MaterialLibraryServerApi?.GetDefaultMaterialTemplates(this, ContinueMakingNewDocument) == true)
            {
                return;
            }

            New(null);
        }

        /// <summary>
        /// New is blocked only while the active project document is being edited in an external
        /// editor; with no active project document it is allowed.
        /// </summary>
        bool CanNew()
        {
            if (DocumentManager.ActiveDocument is ProjectDocument document)
            {
                return document.EditingMode != EditingMode.UsingExternalEditor;
            }

            return true;
        }

        /// <summary>
        /// Each material instance gets one empty nest named by Resources.Default, and the first
        /// nest and its template become the project's current ones.
        /// </summary>
        PresentationProject MakeNewPresentationProject(ReadOnlyCollection<MaterialTemplate> defaultMaterialTemplates)
        {
            var collection = GetDefaultMaterialCollection(defaultMaterialTemplates, out var defaultInstance);

            // GetDefaultMaterialCollection always returns at least one instance, so nests[0] below
            // exists; e.g. two server templates give two rolls, two nests, and the first roll's
            // nest is current.
            var nests = collection.Instances.Select((i) => new Nest(i, new List<Copy>(), Resources.Default)).ToList();

            // Default groups from the settings are keyed by Id; ToDictionary throws if two of them
            // share an Id.
            var groups = AppSettings.Default.ProjectSettings.DefaultGroups
                                             .Select(g => g.MakeNewGroup())
                                             .ToDictionary(g => g.Id, g => g);

            var presentationProject = new PresentationProject(new List<Pattern>(), collection, nests, groups,
                                                              Project.DefaultToolReferenceMap, Project.SavedState.Persisted,
                                                              nests[0], nests[0].Material.Template);
            return presentationProject;
        }

        MaterialCollection GetDefaultMaterialCollection(ReadOnlyCollection<MaterialTemplate> defaultMaterialTemplates, out MaterialInstance defaultInstance)
        {
            // Every roll, whether from server templates or the fallback, gets the plotter
            // manager's default material length and no flaws.
            var length = new PositiveDouble(_plotterManager.GetDefaultMaterialLength());

            // An empty template list is treated like null, so the collection is never left without
            // an instance.
            if (defaultMaterialTemplates != null && defaultMaterialTemplates.Any())
            {
                var rolls = defaultMaterialTemplates.Select(t => new RollInstance(t, length, new List<Flaw>()))
                                                    .ToList();

                // The out instance is the first roll made from the server templates.
                defaultInstance = rolls.First();
                return new MaterialCollection(new MaterialTemplateCollection(defaultMaterialTemplates),
                                              new MaterialInstanceCollection(rolls));
            }

            // Fallback: the library default template with one roll, in single-item template and
            // instance collections.
            var template = Library.GetDefaultMaterialTemplate();
            defaultInstance = new RollInstance(template, length, new List<Flaw>());

            var templates = new MaterialTemplateCollection();
            templates.Add(template);

            var instances = new MaterialInstanceCollection();
            instances.Add(defaultInstance);

            return new MaterialCollection(templates, instances);
        }

        private bool IsProjectFileOpen(string fileName)
        {
            // File names are compared ignoring case under the current culture, so two paths that
            // differ only in letter case count as the same project.
            return DocumentManager.Documents.OfType<ProjectDocument>().Any(d => d.FileName.Equals(fileName, StringComparison.CurrentCultureIgnoreCase));
        }

        private ProjectDocument GetProjectDocument(string fileName)
        {
            return DocumentManager.Documents.OfType<ProjectDocument>().FirstOrDefault(d => d.FileName.Equals(fileName, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Continuation for OpenList's server request; every file is opened with the same material
        /// data, and because that data is not null, OpenFile skips its own server request.
        /// </summary>
        bool ContinueOpeningList(object localData, object remoteData)
        {
            if (remoteData is not RootGroupAndDefaultTemplatesData materialData || localData is not List<string> fileNames)
            {
                return false;
            }

            foreach (var fileName in fileNames)
            {
                TrySetRecentProjectProgressVisible(fileName);
                OpenFile(fileName, materialData);
            }

            return true;
        }

        /// <summary>
        /// Opening pipeline for a batch: drop files that cannot be opened, ask for loading options
        /// once for the batch, then open everything through the server or file by file.
        /// </summary>
        void OpenList(List<string> fileNames)
        {
            int count = fileNames.Count;
            if (count == 0)
                return;

            // The second CanOpenFile argument is true for every file except the last, and only
            // when there is more than one; e.g. three files give true, true, false, and a single
            // file gives false.
            var existingPaths = fileNames.Where((f, idx) => CanOpenFile(f, count > 1 && idx < count - 1)).ToList();

            if (!existingPaths.Any())
                return;

            // Declining the loading options cancels the whole batch.
            if (!ShowLoadingOptions(existingPaths, isImport: false))
                return;
            
            if (MaterialLibraryServerApi?.GetRootMaterialGroupAndDefaultMaterialTemplates(
                this, ContinueOpeningList, existingPaths) == true)
            {
                return;
            }
                
            // If the server did not take the request, each file goes to OpenFile without material
            // data, where a non-archive file asks the server once more on its own.
            foreach (var fileName in existingPaths)
            {
                TrySetRecentProjectProgressVisible(fileName);
                OpenFile(fileName);
            }
        }

        public void Open(string initialDirectory)
        {
            // A cancelled or failed dialog gives an empty list, which OpenList ignores.
            OpenList(ShowOpenDialog(isImport: false, initialDirectory).ToList());
        }

        void Open()
        {
            Open(null);
        }

        bool CanOpen()
        {
            if (DocumentManager.ActiveDocument is ProjectDocument document)
            {
                return document.EditingMode != EditingMode.UsingExternalEditor;
            }

            return true;
        }

        /// <summary>
        /// Checks the file type before existence, so an unsupported name is reported even if the
        /// file exists. When more arguments follow, the error adds a prompt to continue loading.
        /// Valid names are added only once, but a duplicate still returns true.
        /// </summary>
        private static bool ValidateFilename(string fileName, bool noMoreFiles, ICollection<string> fileNames)
        {
            string errorMessage = null;

            if (!IsSupportedFileType(fileName))
            {
                errorMessage = string.Format(Resources.NotSupportedFileTypeError, fileName);
            }
            else if (!File.Exists(fileName))
            {
                errorMessage = string.Format(Resources.UnableToFind, fileName);
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                if (!noMoreFiles)
                {
                    errorMessage = errorMessage + "\n\n" + Properties.Resources.PressOkToContinueLoading;
                }

                UniformMessageBox.ShowError(errorMessage, MessageBoxButton.OK);
                return false;
            }

            if (!fileNames.Contains(fileName))
            {
                fileNames.Add(fileName);
            }

            return true;
        }

        /// <summary>
        /// With no arguments it reads the process command line and skips index 0, the executable
        /// path; arguments passed in explicitly are all read from index 0.
        /// </summary>
        private void OpenFromCmdLine(string[] args = null)
        {
            var fileNames = new List<string>();
            var plottableFileNames = new List<string>();
            int firstArgument = 0;
            bool optimize = false;

            if (args == null)
            {
                firstArgument = 1;
                args = Environment.GetCommandLineArgs();
            }

            var fileNameToPlot = string.Empty;
            PlotQuotaHelper helper = null;

            for (int i = firstArgument; i < args.Length; i++)
            {
                string val = args[i];
                // Process-control switches carry no file and are skipped.
                if (val.StartsWith("/pid:") || val.StartsWith("/waitForShutdown") || val.StartsWith(CmdLine.VerboseArgument, StringComparison.OrdinalIgnoreCase))
                    continue;

                // test for plot to file
                if (val.StartsWith(CmdLine.PlotToFileArgument, StringComparison.OrdinalIgnoreCase))
                {
                    // The file to plot to file is the next argument; when it validates, the name
                    // just stored in fileNames is recorded as plottable, and the loop moves past
                    // it.
                    i++;
                    if (i < args.Length)
                    {
                        val = args[i];
                        // noMoreFiles is true when this file is the final argument, so its error
                        // message offers no continuation.
                        if (!ValidateFilename(val, i + 1 >= args.Length, fileNames))
                            continue;
                        plottableFileNames.Add(fileNames.Last());
                        continue;
                    }
                }
                // test for plot
                if (val.StartsWith(CmdLine.PlotArgument, StringComparison.OrdinalIgnoreCase))
                {
                    if (helper == null)
                    {
                        // The helper is created on the first plot switch with a default count of
                        // one.
                        helper = new PlotQuotaHelper { PlotCount = 1 };
                    }

                    // A '#' at index 5 introduces a count: an argument ending in '#' asks the user
                    // for it, otherwise the text after index 5 is parsed; e.g. "#3" from index 5
                    // gives PlotCount 3, a lone "#" prompts, and text that does not parse keeps
                    // the current count.
                    if (val.Length > 5 && val[5] == '#')
                    {
                        if (val.Last() == '#')
                        {
                            helper.PromptForCount = true;
                        }
                        else if (Int32.TryParse(val.Substring(6, val.Length - 6), out var count))
                        {
                            helper.PlotCount = count;
                        }
                    }

                    // The next argument is the project to plot; a later plot switch replaces an
                    // earlier fileNameToPlot.
                    i++;
                    if (i < args.Length)
                    {
                        val = args[i];
                        if (ValidateFilename(val, i + 1 >= args.Length, fileNames))
                        {
                            fileNameToPlot = val;
                        }
                    }
                    continue; // continue executed even if new file was not added
                }

                // test for optimization
                if (val.StartsWith(CmdLine.OptimizeArgument, StringComparison.OrdinalIgnoreCase))
                {
                    // The optimize switch applies to every regular file given on the command line,
                    // whatever its position.
                    optimize = true;
                    continue;
                }
                
                // test for regular file
                ValidateFilename(val, i + 1 >= args.Length, fileNames);
            }

            // Stays true when no prompt is needed, and becomes false if the quota dialog is
            // cancelled, which blocks plot-on-load below.
            var askedForCount = true;

            if (helper != null && helper.PromptForCount)
            {
                askedForCount = PromptForQuota(fileNameToPlot, helper);
            }

            // Plotting was requested for a project that is already open
            if (IsProjectFileOpen(fileNameToPlot))
            {
                var projectDocument = GetProjectDocument(fileNameToPlot);
                if (projectDocument != null)
                {
                    // The open project is removed from the list so it is not loaded a second time.
                    fileNames.Remove(fileNameToPlot);
                    projectDocument.RunJobCount = helper.PlotCount;
                    ShowPlotCurrentTableOnDocumentLoaded(projectDocument, false);
                    // Plotted here, so no plot-on-load handler waits for a later load.
                    fileNameToPlot = null;
                }
            }

            // OpenList still applies the existence checks, loading options and server deferral to
            // these files.
            if (fileNames.Any())
            {
                OpenList(fileNames);
            }

            if (optimize)
            {
                // The anonymous object holds the settings and the failure list shared by the
                // summary handler and the per-file handlers below.
                var context = new
                    {
                        configurationsSettings = ApplicationContainer.Default.Resolve<AutomaticReplacementConfigurationsSettings>(),
                        failedToOptimize = new List<string>()
                    };
                   
                // Subscribed before the per-file handlers, so on each IsLoadingChanged it reads
                // the failure list before they add to it; it stays subscribed.
                DocumentManager.IsLoadingChanged += delegate 
                    {
                        if (context.failedToOptimize.Count == 0)
                            return;

                        const string message = "Cleanup configuration \"{0}\" failed to load for the following project files:\n\n{1}";
                        var configurationNames = context.configurationsSettings.Configurations.Select(c => c.Name);

                        var buffer = context.failedToOptimize.Aggregate(new StringBuilder(), (curr, next) => curr.AppendLine(next));
                        var formattedMessage = string.Format(message, string.Join(", ", configurationNames), buffer);
                        UniformMessageBox.ShowInformation(formattedMessage);
                    };

                foreach (var fileName in fileNames)
                {
                    // Each file gets its own handler; OptimizeDocumentAfterLoaded returns false
                    // while the document cannot be found by name, and the file is then recorded as
                    // failed.
                    DocumentManager.IsLoadingChanged += delegate
                    {
                        var document = GetProjectDocument(fileName);
                        if (!OptimizeDocumentAfterLoaded(document, AutomaticReplacementConfigurationsSettings.OptimizationOnLoadName))
                        {
                            context.failedToOptimize.Add(fileName);
                        }
                    };
                }
            }

            // Plot-on-load needs a plot switch, a count that was not cancelled, and a valid target
            // that was not already plotted above.
            if (helper != null & askedForCount && !string.IsNullOrEmpty(fileNameToPlot))
            {
                // Subscribe to DocumentManager.IsLoadingChanged so we can execute this code after everything loads;
                // the handler unsubscribes once it has plotted, so later loading changes plot nothing.
                EventHandler plotOnLoaded = null;
                plotOnLoaded = delegate
                {
                    // A project /plottofile also names is plotted by that switch's handler, which
                    // writes the job's log.
                    if (plottableFileNames.Contains(fileNameToPlot))
                        return;

                    // The handler stays subscribed until the document exists and loading has
                    // ended, and only then sets the run count.
                    var document = GetProjectDocument(fileNameToPlot);
                    if (document != null && !DocumentManager.IsLoading)
                    {
                        document.RunJobCount = helper.PlotCount;
                        DocumentManager.IsLoadingChanged -= plotOnLoaded;
                    }
                    // ShowPlotCurrentTableOnDocumentLoaded returns at once for a null document or
                    // while loading is in progress.
                    ShowPlotCurrentTableOnDocumentLoaded(document, false);
                };
                DocumentManager.IsLoadingChanged += plotOnLoaded;
            }

            foreach (var fileName in plottableFileNames)
            {
                // The plot-to-file job waits for IsLoadingChanged because the document is only
                // found by name once loading has created it; once found, the handler unsubscribes,
                // so later loading changes start no further job.
                EventHandler plotToFileOnLoaded = null;
                plotToFileOnLoaded = delegate
                    {
                        // Don't take the count if 0, since it's unspecified - the default of one run is used in this case
                        RegisterDocumentPlottingOnLoaded(fileName, helper == null || helper.PlotCount == 0 ? 1 : helper.PlotCount);
                        if (PlotDocumentToFileOnLoaded(fileName))
                            DocumentManager.IsLoadingChanged -= plotToFileOnLoaded;
                    };
                DocumentManager.IsLoadingChanged += plotToFileOnLoaded;
            }
        }

        /// <summary>
        /// Modal quota dialog owned by the main window; only OK stores the entered count, and a
        /// dialog closed without a result counts as cancelled.
        /// </summary>
        static bool PromptForQuota(string fileName, PlotQuotaHelper helper)
        {
            var context = new PlotQuotaContext(fileName);
            var window = new PlotQuotaWindow
            {
                DataContext = context,
                Owner = ApplicationContainer.MainWindow,
            };
            var result = window.ShowDialog();
            if (result == true)
            {
                helper.PlotCount = context.GetPlotCount();
            }

            return result ?? false;
        }

        /// <summary>
        /// One-shot handler: when the editor completes its changes, the current table is plotted
        /// with closing afterwards, and then the handler detaches.
        /// </summary>
        private void PlotCurrentTableOnProjectEditor_ChangesCompleted(object sender, EventArgs e)
        {
            var editor = (ProjectEditor)sender;

            var projectDocument = GetProjectDocumentFromEditor(editor);
            ShowPlotCurrentTableOnDocumentLoaded(projectDocument, true);
            editor.ChangesCompleted -= PlotCurrentTableOnProjectEditor_ChangesCompleted;
        }

        /// <summary>
        /// Sets the run count and defers plotting until the project editor reports completed
        /// changes; if the document is not found yet, nothing is registered.
        /// </summary>
        private void RegisterDocumentPlottingOnLoaded(string fileName, int plotCount)
        {
            var projectDocument = GetProjectDocument(fileName);
            if (projectDocument == null) return;

            projectDocument.RunJobCount = plotCount;
            projectDocument.ProjectEditor.ChangesCompleted += PlotCurrentTableOnProjectEditor_ChangesCompleted;
        }

        /// <summary>
        /// Returns false while the document is not yet open, so the caller stays subscribed. The
        /// log goes next to the project with a .log extension, e.g. shirt.prj gives shirt.log.
        /// </summary>
        private bool PlotDocumentToFileOnLoaded(string fileName)
        {
            var projectDocument = GetProjectDocument(fileName);
            if (projectDocument == null) return false;

            var plotJobManager = ApplicationContainer.Default.Resolve<PlotJobManager>();
            var logFileName = Path.ChangeExtension(fileName, ".log");
            plotJobManager.PlotDocumentToFile(projectDocument, logFileName);

            return true;
        }

        /// <summary>
        /// Finds the configuration by name, ignoring case, and does nothing when it is missing or
        /// has no methods selected.
        /// </summary>
        static void OptimizePatternsOnLoadCompletion(ProjectDocument document)
        {
            var settings = ApplicationContainer.Default.Resolve<AutomaticReplacementConfigurationsSettings>();
            var configuration = settings.Configurations.FirstOrDefault(c => c.Name.Equals(document.OptimizationOnLoadConfigurationName, StringComparison.OrdinalIgnoreCase));
            if (configuration == null || configuration.NoMethodsSelected())
                return;

            var autoReplace = new AutoReplace(configuration, document.ProjectDefinition.ToolMap);

            // Patterns are optimized in parallel, so results go into a concurrent dictionary; a
            // null result means the pattern is left as it is.
            var optimized = new ConcurrentDictionary<Pattern, Pattern>();
            Parallel.ForEach(document.Project.Patterns, p =>
            {
                var pattern = autoReplace.Optimize(new AutoReplaceData(null, p, true));
                if (pattern == null) return;
                optimized.TryAdd(p, pattern);
            });

            // The originals and their replacements are passed to ReplacePatterns in one call,
            // together with a cleanup report built from the same collections.
            var (originals, replacements) = Presentation.Core.ExtensionMethods.DictionaryExtensions.GetSynchronizedCollections(optimized);

            var operationReport = new CleanupPatternsReport(originals, replacements);
            document.ProjectEditor.ReplacePatterns(originals, replacements, operationReport, GeometryResourceGeneration.Recycle);
        }

        /// <summary>
        /// One-shot: the handler detaches first, and patterns are optimized only if the document
        /// allows editing them.
        /// </summary>
        static void Document_AllLoadingFinished(object sender, EventArgs e)
        {
            var document = (ProjectDocument)sender;
            document.AllLoadingFinished -= Document_AllLoadingFinished;

            if (document.CanEditPatterns)
                OptimizePatternsOnLoadCompletion(document);
        }

        /// <summary>
        /// Returns false when the document is not found yet. Otherwise it stores the configuration
        /// name that OptimizePatternsOnLoadCompletion reads once all loading has finished.
        /// </summary>
        static bool OptimizeDocumentAfterLoaded(ProjectDocument document, string optimizationName)
        {
            if (document == null)
                return false;
            
            document.OptimizationOnLoadConfigurationName = optimizationName;
            document.AllLoadingFinished += Document_AllLoadingFinished;
            return true;
        }

        /// <summary>
        /// Does nothing for a null document or while documents are loading; otherwise it activates
        /// the document and either plots the current table or shows why it cannot be plotted.
        /// </summary>
        private void ShowPlotCurrentTableOnDocumentLoaded(ProjectDocument document, bool closeAfterPlotting)
        {
            if (document == null || DocumentManager.IsLoading) return;

            ActivateProjectDocument(document);
            var canPlotStatus = document.CanPlot();
            if (canPlotStatus == CanPlotStatus.Available)
            {
                if (closeAfterPlotting)
                {
                    // The close handler removes itself from the shared PlotJobManager when this
                    // job ends, so later jobs close nothing.
                    EventHandler<PlotJobCancelCompletedEventArgs> closeAfterJob = null;
                    // When closing, the handler detaches itself on the first finished job and then
                    // runs CloseCommand, which closes the active document at that moment.
                    closeAfterJob = (sender, _) =>
                    {
                        ((PlotJobManager)sender).JobCancelCompleted -= closeAfterJob;
                        CloseCommand.Execute(this);
                    };
                    ApplicationContainer.Default.Resolve<PlotJobManager>().JobCancelCompleted += closeAfterJob;
                }
                document.PlotCurrentTable();
            }
            else
            {
                PlotJobManager.ShowCantPlotMessage(canPlotStatus);
            }
        }

        /// <summary>
        /// Created once, on first use; CanClose decides whether the command is enabled.
        /// </summary>
        public RelayCommand CloseCommand => _closeCommand ?? (_closeCommand = new RelayCommand(Close, CanClose));

        bool CanClose()
        {
            if (DocumentManager.ActiveDocument is ProjectDocument document)
            {
                return document.EditingMode != EditingMode.UsingExternalEditor;
            }

            return false;
        }

        /// <summary>
        /// CanClose is checked again because Execute can be called directly, as the
        /// close-after-plot handler does, without going through CanExecute.
        /// </summary>
        void Close()
        {
            if (!CanClose())
                return;

            // This check also gives the typed document to close; with no active project document
            // nothing happens.
            if (DocumentManager.ActiveDocument is not ProjectDocument document)
                return;

            CloseDocument(document);
        }
    }
}
