/*
 * Exposes the main window's ribbon, menu, hotkey and drag-and-drop actions as lazily created
 * RelayCommand properties. Most pair an action with a can-execute check on
 * DocumentManager.ActiveDocument and its EditingMode. It also runs a background named-pipe
 * listener: ContentRendered starts it after crash recovery and the initial command-line open,
 * OpenFilesListenerTask reads length-prefixed UTF-16 messages of '|'-separated paths and hands
 * them to OpenFromCmdLine on the UI thread, and Cleanup cancels it during shutdown. Display
 * toggles flip values on AppSettings.Default, which Cleanup saves, while external tools are
 * started as separate processes whose arguments come from the current settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using Quaneren.Common.UI.CadShotVision;
using Quaneren.Common.UI.MaterialLibrary;
using Quaneren.Common.UI.Security;
using Quaneren.Common.UI.Updates;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.IO;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Crashing;
using Quaneren.PatternSmith.FileSystem;
using Quaneren.PatternSmith.PatternEditing;
using Quaneren.PatternSmith.Plugins;
using Quaneren.PatternSmith.Properties;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.PatternSmith.ProjectEditing.Plotting;
using Quaneren.PatternSmith.Security;
using Quaneren.PatternSmith.ToolPriority;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.FileSystem;
using Quaneren.Presentation.Core.Rendering;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;

namespace Quaneren.PatternSmith
{
    /// <summary>
    /// This is the ViewModel for the MainWindow and ApplicationMenu views.
    /// </summary>
    public partial class MainWindowContext : ObservableObject, IServiceProvider, IViewObtainer, IRecentItemHost, IDocumentHost
    {
        #region IServiceProvider Members

        /// <summary>
        /// Returns null for every requested type, so anything asking this context for a service
        /// gets nothing back.
        /// </summary>
        public object GetService(Type serviceType)
        {
            // We don't supply any services to the Document (which is the ActiveDocument).
            return null;
        }

        #endregion

        #region named pipes
        
        /// <summary>
        /// Reads one frame: a two-byte big-endian length, then that many bytes of UTF-16
        /// little-endian text. For example a high byte of 1 and a low byte of 4 give 1*256+4 = 260
        /// bytes, which is 130 characters. The largest frame is 65535 bytes. Returns null when the
        /// stream ends before both length bytes arrive, and callers treat that like an empty
        /// message.
        /// </summary>
        private static string ReadString(Stream stream)
        {
            // Source: https://stackoverflow.com/a/17260243

            int highByte = stream.ReadByte();
            // ReadByte returns -1 at end of stream, which is what a client that connects and
            // closes without writing produces.
            if (highByte == -1)
            {
                return null;
            }
            int lowByte = stream.ReadByte();
            if (lowByte == -1)
            {
                return null;
            }
            var encoding = new UnicodeEncoding();
            // The first byte is the high-order one: highByte 0 and lowByte 10 give a 10-byte
            // buffer, that is five characters.
            int len = highByte * 256 + lowByte;
            var inBuffer = new byte[len];
            var bytesRead = 0;
            // Read may return fewer bytes than requested, so keep reading into the remaining part
            // of the buffer until the announced length is filled.
            while (bytesRead < len)
            {
                var chunk = stream.Read(inBuffer, bytesRead, len - bytesRead);
                // Zero means the writer has closed its end; stopping here keeps the loop from
                // spinning and leaves bytesRead at what actually arrived.
                if (chunk == 0)
                {
                    break;
                }
                bytesRead += chunk;
            }

            // Decodes the bytes read, which may be fewer than the prefix announced if the stream
            // ends early.
            return encoding.GetString(inBuffer, 0, bytesRead);
        }

        /// <summary>
        /// Runs on a dedicated task and serves one client at a time. The pipe name includes this
        /// process id, so each running instance has its own endpoint that another process must
        /// address by id. Cancellation is only checked when the loop comes round again, which
        /// happens after a client has connected and its message has been handled.
        /// </summary>
        private void OpenFilesListenerTask()
        {
            // The token is taken once up front because TerminatePipeListeners sets the field to
            // null right after cancelling, so later reads of the field would find nothing.
            var token = _openFilesListenerCts.Token;

            try
            {
                // With a constant value of "P" and a process id of 1234, the resulting pipe name
                // is "P+1234".
                var pipeName = string.Format(
                    "{0}+{1}",
                    PatternSmithOpenFilesPipeName,
                    Process.GetCurrentProcess().Id);

                while (!token.IsCancellationRequested)
                {
                    // Source: https://stackoverflow.com/a/41377323
                    using (var pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.In, 1))
                    {
                        // Blocks this thread until a client connects; this is why the task is
                        // created as LongRunning rather than taking a pool thread.
                        pipeServer.WaitForConnection();
                        var message = ReadString(pipeServer);
                        // A null, empty or whitespace message is dropped, and the using block
                        // disposes the server so a fresh instance with the same name can be
                        // created for the next client.
                        if (string.IsNullOrWhiteSpace(message))
                        {
                            continue;
                        }

                        // For "C:\a.prj|/x|C:\gone.prj", "/x" is always kept; "C:\a.prj" is kept
                        // only if it exists, and "C:\gone.prj" is dropped if it does not.
                        var split = message.Split('|');
                        var files = (from fileEntry in split
                                         // Entries that start with a forward slash are passed on as well, not only existing files.
                                     where File.Exists(fileEntry) || fileEntry.StartsWith("/", StringComparison.OrdinalIgnoreCase)
                                     select fileEntry).ToArray();

                        // If nothing survives the filter, nothing is posted to the UI thread and
                        // the window is left untouched.
                        if (!files.Any())
                        {
                            continue;
                        }

                        // Restore the PatternSmith window if minimized and then open the files.
                        Application.Current.Dispatcher?.BeginInvoke(
                            new Action(() =>
                            {
                                // This runs on the dispatcher because window state and document
                                // opening touch WPF objects, which belong to the UI thread. A
                                // minimized main window is set back to Normal before the files are
                                // opened.
                                if (Application.Current.MainWindow != null && Application.Current.MainWindow.WindowState == WindowState.Minimized)
                                {
                                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                                }
                                this.OpenFromCmdLine(files);
                            }),
                            null);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the listener loop for good. It is re-thrown on the UI thread
                // wrapped in TargetInvocationException, so it goes through the dispatcher's
                // unhandled-exception path instead of staying inside the task. If there is no
                // dispatcher, the exception goes nowhere.
                Application.Current.Dispatcher?.BeginInvoke(
                    new Action(() =>
                    {
                        throw new System.Reflection.TargetInvocationException(e);
                    }),
                    null);
            }
        }

        /// <summary>
        /// Creates a new cancellation source before the task so the token given to the Task and the
        /// one OpenFilesListenerTask reads come from the same source.
        /// </summary>
        private void StartPipeListeners()
        {
            _openFilesListenerCts = new CancellationTokenSource();

            _openFilesListenerTask = new
                Task(() => OpenFilesListenerTask(),
                     _openFilesListenerCts.Token,
                     TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent);
            // The task is built unstarted and started explicitly here; passing the token to the
            // constructor means a cancel before it runs keeps the body from running at all.
            _openFilesListenerTask.Start();
        }

        /// <summary>
        /// Requests cancellation and drops both references, but does not wait for the task, so the
        /// listener thread may still be blocked in WaitForConnection afterwards. A second call
        /// finds the source already null and only clears the task field again.
        /// </summary>
        private void TerminatePipeListeners()
        {
            if (_openFilesListenerCts != null)
            {
                _openFilesListenerCts.Cancel();
                _openFilesListenerCts = null;
            }
            
            _openFilesListenerTask = null;
        }

        #endregion

        #region Cleanup

        /// <summary>
        /// Dispose of any resources the application
        /// created.
        /// </summary>
        public override void Cleanup()
        {
            // The steps run in order with no exception handling, so a throw from any step skips
            // all the steps after it, including saving settings and stopping the pipe listener.
            CadShotItemManager.Cleanup();
            DocumentManager.Cleanup();

            AppSettings.Default.Save();

            // From here on a cancelled loop stops at its next pass, so open requests that arrive
            // during shutdown are not picked up by a new loop iteration.
            TerminatePipeListeners();

            TemplatesUtilities.CleanTemporaryFolder();
            HideShotUtilities.CleanCache();
            BackgroundPhotoCache.CleanupCache();

            ResourceManager.DisposeFactories();

            ProjectorManager.ShutDownAllProjectors();

            CleanupMaterialLibraryClientContext();
        }

        #endregion Cleanup
        #region OnThemeChanged

        /// <summary>
        /// This is the overridden application theme change routine. It traverses the current
        /// documents informing them of the change.
        /// </summary>
        public override void OnThemeChanged()
        {
            // Forwards the change to each open document; with no documents open it does nothing.
            DocumentManager.Documents.ForEach(d => d.OnThemeChanged());
        }

        #endregion

        #region ContentRendered

        /// <summary>
        /// The one-time startup sequence, run through ContentRenderedCommand: settings warning,
        /// ProcessLauncher.Close, crash recovery or command-line open, starting the pipe listener,
        /// the unlock dialog, update notices, then editor window setup. The listener starts only
        /// after the initial open has been requested, so pipe requests are queued behind the
        /// startup documents.
        /// </summary>
        private void ContentRendered()
        {
            // Verify that AppSettings.Default deserialized properly, and if it didn't,
            // show an error message before proceeding to open the project.
            if (AppSettings.FailedToDeserializeSettings)
            {
                // Only a warning: execution falls through and startup continues with whatever
                // settings were loaded.
                UniformMessageBox.ShowError(Resources.ErrorLoadingUserSettings);
                // Note: Just want to warn user, but still allow application to continue.
            }

            ProcessLauncher.Close();

            // If there was a previous crash, try to recover. Ignore invocation of 'OpenFromCmdLine'
            // since we are trying to recover and will open the specified file.
            if (!ProjectRecover.Recover(this))
            {
                // Command-line opening happens only when Recover reports it did not recover a
                // project, so the two paths never both open files.
                OpenFromCmdLine(null);
            }

            StartPipeListeners();

            // Check license and see if we should update.
            UnlockDialogResult unlockResult = Rights.Management.DisplayUnlockDialog(ApplicationContainer.MainWindow);
            // Closing the owner window during the unlock dialog returns here, skipping update
            // notices and editor window setup.
            if (unlockResult == UnlockDialogResult.OwnerWindowClosed)
            {
                // If license check fails - nothing more to do.
                return;
            }

            // Update notices appear only when the unlock dialog was not shown at all; any other
            // result skips them but still goes on to set up the editor window.
            if (unlockResult == UnlockDialogResult.DialogNotShown)
            {
                UpdateManager.DisplayUpdateNotifications(ApplicationContainer.MainWindow, Rights.Management, AppSettings.Default.UpdateQueryFrequencySetting);
            }

            // Finally, set up the editor window using the values saved in the user settings.
            var editorWindowManager = Quaneren.PatternSmith.Composition.ApplicationContainer.Default.Resolve<EditorWindowManager>();
            // Runs last, so it only happens if the unlock step did not return early.
            editorWindowManager.SetupEditorWindowFromSettings();
        }

        private RelayCommand _contentRenderedCommand;
        /// <summary>
        /// The false argument is MvvmLight's keepTargetAlive flag, so the command references this
        /// method weakly, the same as the default.
        /// </summary>
        public RelayCommand ContentRenderedCommand =>
            _contentRenderedCommand ??= new RelayCommand(this.ContentRendered, false);

        #endregion

        #region New
        private RelayCommand _newCommand;
        /// <summary>
        /// Each command is created on first read and stored in its backing field through ??=, so
        /// every binding and CanExecute requery sees the same instance.
        /// </summary>
        public RelayCommand NewCommand =>
            _newCommand ??= new RelayCommand(New, CanNew);

        #endregion

        #region Open

        /// <summary>
        /// Gets a command that is used to open the Project
        /// </summary>
        private RelayCommand _openCommand;
        public RelayCommand OpenCommand =>
            _openCommand ??= new RelayCommand(Open, CanOpen);

        #endregion

        #region Save

        /// <summary>
        /// Gets a command that is used to save the Project
        /// </summary>
        private RelayCommand _saveCommand;
        public RelayCommand SaveCommand =>
            _saveCommand ??= new RelayCommand(Save, CanSave);

        #endregion

        #region SaveAs

        /// <summary>
        /// Gets a command that is used to save the Project under a new name
        /// </summary>
        private RelayCommand _saveAsCommand;
        public RelayCommand SaveAsCommand =>
            _saveAsCommand ??= new RelayCommand(SaveAs, CanSaveAs);

        #endregion

        #region Import

        private RelayCommand _importCommand;
        /// <summary>
        /// Import and Export share one can-execute check, so they are always enabled or disabled
        /// together.
        /// </summary>
        public RelayCommand ImportCommand =>
            _importCommand ??= new RelayCommand(
                this.Import,
                this.CanImportOrExport);

        #endregion

        #region Export

        private RelayCommand _exportCommand;
        public RelayCommand ExportCommand =>
            _exportCommand ??= new RelayCommand(
                this.Export,
                this.CanImportOrExport);

        private RelayCommand _exportCurrentNestCommand;
        public RelayCommand ExportCurrentNestCommand =>
            _exportCurrentNestCommand ??= new RelayCommand(
                this.ExportCurrentNest,
                this.CanExportCurrentNest);

        #endregion

        /// <summary>
        /// Bundles the main window, settings, plotter manager, sources service and the container's
        /// ToolOrder into one parameter object, and opens the modal dialog with it.
        /// </summary>
        private void ShowPlotOptionsDialog()
        {
            var loadingParameters = new PlotOptionParameters(
                Application.Current.MainWindow,
                AppSettings.Default,
                _plotterManager,
                _sourcesService,
                ApplicationContainer.Default.Resolve<ToolOrder>());

            PlotOptionsDialog.ShowDialog(loadingParameters);
        }

        /// <summary>
        /// Cases: no documents open gives true; any ProjectDocument with a non-null Job gives
        /// false; an active ProjectDocument gives true unless it is using an external editor;
        /// anything else, including no active document while others are open, gives false.
        /// </summary>
        private bool CanShowPlotOptionsDialog()
        {
            // Always allow when no documents are open.
            if (!DocumentManager.Documents.Any())
            {
                return true;
            }

            // Don't show plotter settings if a project is loading/impoting (with JOB).
            if (!DocumentManager.Documents.OfType<ProjectDocument>().All(d => d.Job == null))
            {
                return false;
            }

            if (DocumentManager.ActiveDocument is ProjectDocument projectDocument)
            {
                return projectDocument.EditingMode != EditingMode.UsingExternalEditor;
            }

            return false;
        }


        private RelayCommand _showPlotOptionsDialogCommand;
        public RelayCommand ShowPlotOptionsDialogCommand => _showPlotOptionsDialogCommand ??= new RelayCommand(this.ShowPlotOptionsDialog, this.CanShowPlotOptionsDialog);

        #region AppMenu

        /// <summary>
        /// Set raises PropertyChanged only when the new value differs from the stored one.
        /// </summary>
        public bool IsApplicationMenuOpen
        {
            get => _isApplicationMenuOpen;
            set => Set(() => this.IsApplicationMenuOpen, ref _isApplicationMenuOpen, value);
        }

        /// <summary>
        /// Gets or sets the KeyTip Mode shortcuts.
        /// </summary>
        /// <value>Value of the KeyTip Mode shortcuts.</value>
        public KeyTipModeShortcuts KeyTipModeShortcuts
        {
            get => _keyTipModeShortcuts;
            set => Set(() => this.KeyTipModeShortcuts, ref _keyTipModeShortcuts, value);
        }

        #region HotKeys

        /// <summary>
        /// In PrintedGraphics mode the hotkey only adds a margin, and it returns even when
        /// AddMarginCommand cannot execute, so the material library never opens from that mode. In
        /// every other case it defers to CanOpenMaterialLibrary, which allows it only with no
        /// active document or in ProjectEditing.
        /// </summary>
        private void ProcessCtrlMHotKey()
        {
            if (DocumentManager.ActiveDocument is ProjectDocument projectDocument)
            {
                // Check if we are in Print Mode and if so apply margins.
                if (projectDocument.EditingMode == EditingMode.PrintedGraphics)
                {
                    if (projectDocument.PrintedGraphicsEditingHost.AddMarginCommand.CanExecute(null))
                    {
                        projectDocument.PrintedGraphicsEditingHost.AddMarginCommand.Execute(null);
                    }
                    return;
                }
            }

            // If we make it here then are we not in Print Mode so if we can, show Material Library.
            if (CanOpenMaterialLibrary())
            {
                OpenMaterialLibrary();
            }
        }

        private RelayCommand _processCtrlMHotKeyCommand;
        /// <summary>
        /// No can-execute predicate, so the key binding always fires; all gating is done inside
        /// ProcessCtrlMHotKey.
        /// </summary>
        public RelayCommand ProcessCtrlMHotKeyCommand =>
            _processCtrlMHotKeyCommand ??= new RelayCommand(this.ProcessCtrlMHotKey);

        /// <summary>
        /// Mirrors ProcessCtrlMHotKey: in PrintedGraphics mode it removes a margin and returns;
        /// otherwise it opens the mobile editor only when CanShowCadShotMobile2 allows it.
        /// </summary>
        private void ProcessCtrlAltMHotKey()
        {
            if (DocumentManager.ActiveDocument is ProjectDocument projectDocument)
            {
                // Check if we are in Print Mode and if so remove margins.
                if (projectDocument.EditingMode == EditingMode.PrintedGraphics)
                {
                    if (projectDocument.PrintedGraphicsEditingHost.RemoveMarginCommand.CanExecute(null))
                    {
                        projectDocument.PrintedGraphicsEditingHost.RemoveMarginCommand.Execute(null);
                    }
                    return;
                }
            }

            // If we make it here then are we not in Print Mode so if we can, show CAD-Shot Mobile.
            if (CanShowCadShotMobile2())
            {
                ShowCadShotMobile2();
            }
        }

        private RelayCommand _processCtrlAltMHotKeyCommand;
        public RelayCommand ProcessCtrlAltMHotKeyCommand =>
            _processCtrlAltMHotKeyCommand ??= new RelayCommand(this.ProcessCtrlAltMHotKey);

        #endregion
        
        /// <summary>
        /// Builds arguments from the current theme, culture, length units, digit count, server name
        /// and tooltip delay. It then starts the launcher found in the application's base directory
        /// without the shell. The process is neither tracked nor awaited, and a start failure such
        /// as a missing file is shown as an error box instead of propagating.
        /// </summary>
        private static void OpenMaterialLibrary()
        {
            string arguments = MaterialLibraryCommandLineHelper.CreateCommandLineArguments(
                themeName: UniformThemeManager.GetCurrentTheme().Name,
                culture: AppSettings.Default.UiCulture,
                lengthUnits: AppSettings.Default.LengthUnits,
                lengthUnitsDigitCount: AppSettings.Default.LengthUnitsDigitCount,
                serverName: AppSettings.Default.MaterialLibraryServerName,
                toolTipInitialShowDelay: AppSettings.Default.ToolTipInitialShowDelay);

            try
            {
                var process = new Process
                {
                    StartInfo =
                    {
                        FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.MaterialLibraryLauncherExe),
                        Arguments = arguments,
                        UseShellExecute = false
                    }
                };
                process.Start();
            }
            catch (Exception e)
            {
                UniformMessageBox.ShowError(e.Message);
            }
        }

        /// <summary>
        /// No active document gives true; an active ProjectDocument is allowed only in
        /// ProjectEditing mode; any other document type gives false.
        /// </summary>
        private bool CanOpenMaterialLibrary()
        {
            if (DocumentManager.ActiveDocument != null)
            {
                if (DocumentManager.ActiveDocument is ProjectDocument projectDocument)
                {
                    return projectDocument.EditingMode == EditingMode.ProjectEditing;
                }
                return false;
            }
            return true;
        }

        private RelayCommand _openMaterialLibraryCommand;
        public RelayCommand OpenMaterialLibraryCommand =>
            _openMaterialLibraryCommand ??= new RelayCommand(
                OpenMaterialLibrary,
                this.CanOpenMaterialLibrary);

        /// <summary>
        /// Flips the persisted flag in memory; it is written to disk when Cleanup calls
        /// AppSettings.Default.Save.
        /// </summary>
        private static void ToggleShowToolTips()
        {
            AppSettings.Default.ShowPatternTooltips = !AppSettings.Default.ShowPatternTooltips;
        }

        /// <summary>
        /// Same rule as the labels and placement-group toggles: allowed with no active document, or
        /// with a ProjectDocument that is not using an external editor. Other document types
        /// disable it.
        /// </summary>
        private bool CanToggleShowToolTips()
        {
            if (DocumentManager.ActiveDocument != null)
            {
                if (DocumentManager.ActiveDocument is ProjectDocument projectDocument)
                {
                    return projectDocument.EditingMode != EditingMode.UsingExternalEditor;
                }
                return false;
            }
            return true;
        }

        private RelayCommand _toggleShowToolTipsCommand;
        public RelayCommand ToggleShowToolTipsCommand =>
            _toggleShowToolTipsCommand ??= new RelayCommand(
                ToggleShowToolTips,
                this.CanToggleShowToolTips);

        private static void ToggleShowPatternLabels()
        {
            AppSettings.Default.ShowPatternLabels = !AppSettings.Default.ShowPatternLabels;
        }

        private bool CanToggleShowPatternLabels()
        {
            if (DocumentManager.ActiveDocument != null)
            {
                if (DocumentManager.ActiveDocument is ProjectDocument projectDocument)
                {
                    return projectDocument.EditingMode != EditingMode.UsingExternalEditor;
                }
                return false;
            }
            return true;
        }

        private RelayCommand _toggleShowPatternLabelsCommand;
        public RelayCommand ToggleShowPatternLabelsCommand =>
            _toggleShowPatternLabelsCommand ??= new RelayCommand(
                ToggleShowPatternLabels,
                this.CanToggleShowPatternLabels);

        private static void ToggleShowPlacementGroups()
        {
            AppSettings.Default.ShowPlacementGroups = !AppSettings.Default.ShowPlacementGroups;
        }

        private bool CanToggleShowPlacementGroups()
        {
            if (DocumentManager.ActiveDocument != null)
            {
                if (DocumentManager.ActiveDocument is ProjectDocument projectDocument)
                {
                    return projectDocument.EditingMode != EditingMode.UsingExternalEditor;
                }
                return false;
            }
            return true;
        }

        private RelayCommand _toggleShowPlacementGroupsCommand;
        public RelayCommand ToggleShowPlacementGroupsCommand =>
            _toggleShowPlacementGroupsCommand ??= new RelayCommand(
                ToggleShowPlacementGroups,
                this.CanToggleShowPlacementGroups);

        private static void ToggleShowNestEditorRulers()
        {
            AppSettings.Default.ShowNestEditorRulers = !AppSettings.Default.ShowNestEditorRulers;
        }

        /// <summary>
        /// Stricter than the other toggles: a ProjectDocument must be in ProjectEditing mode, so
        /// other modes such as PrintedGraphics disable it.
        /// </summary>
        private bool CanToggleShowNestEditorRulers()
        {
            if (DocumentManager.ActiveDocument != null)
            {
                if (DocumentManager.ActiveDocument is ProjectDocument projectDocument)
                {
                    return projectDocument.EditingMode == EditingMode.ProjectEditing;
                }
                return false;
            }
            return true;
        }

        private RelayCommand _toggleShowNestEditorRulersCommand;
        public RelayCommand ToggleShowNestEditorRulersCommand =>
            _toggleShowNestEditorRulersCommand ??= new RelayCommand(
                ToggleShowNestEditorRulers,
                this.CanToggleShowNestEditorRulers);

        /// <summary>
        /// Searches for the executable on every read; nothing is cached, so the value follows
        /// installs and removals made while the application runs.
        /// </summary>
        public bool CadShotVisionInstalled => FileUtilities.FindCadShotVisionExe() != null;

        private RelayCommand _showCadShotVisionCommand;
        public RelayCommand ShowCadShotVisionCommand =>
            _showCadShotVisionCommand ??= new RelayCommand(
                ShowCadShotVision,
                this.CanShowCadShotVision);

        private static void ShowCadShotVision()
        {
            ShowCadShot(FileUtilities.FindCadShotVisionExe(), Resources.CadShot);
        }

        private bool CanShowCadShotVision()
        {
            // The property pattern fails when there is no active document, so unlike most checks
            // here this one gives false with nothing open. It requires a ProjectDocument that can
            // add patterns and is in ProjectEditing mode.
            return DocumentManager.ActiveDocument is ProjectDocument { CanAddPatterns: true, EditingMode: EditingMode.ProjectEditing };
        }

        public bool CadShotMobile2Installed => FileUtilities.FindCadShotMobile2EditorExe() != null;

        private RelayCommand _showCadShotMobile2Command;
        public RelayCommand ShowCadShotMobile2Command =>
            _showCadShotMobile2Command ??= new RelayCommand(
                ShowCadShotMobile2,
                this.CanShowCadShotMobile2);

        private static void ShowCadShotMobile2()
        {
            ShowCadShot(FileUtilities.FindCadShotMobile2EditorExe(), Resources.CadShotMobile);
        }

        private bool CanShowCadShotMobile2()
        {
            return DocumentManager.ActiveDocument is ProjectDocument { CanAddPatterns: true, EditingMode: EditingMode.ProjectEditing };
        }

        /// <summary>
        /// A null, empty or missing path shows an information box naming the product and stops.
        /// Otherwise it either brings an already running process to the front or starts a new one
        /// from path, with arguments built from units, theme, update frequency and tooltip delay.
        /// </summary>
        private static void ShowCadShot(string path, string productName)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                UniformMessageBox.ShowInformation(
                    ApplicationContainer.MainWindow,
                    String.Format(Resources.CadShotErrorNotFound, productName),
                    null);
            }
            else
            {
                Process[] processes = Process.GetProcessesByName("CadShotVision");
                if (processes.Any())
                {
                    Process process = processes[0];
                    if (process.MainWindowHandle == IntPtr.Zero)
                    {
                        // Not sure if this is necessary since we don't minimize CadShot so this shouldn't be the issue.
                        // https://stackoverflow.com/questions/11063225/how-to-bring-a-windows-form-window-at-front-that-is-minimized
                        const int SW_RESTORE = 9;
                        ShowWindow(process.MainWindowHandle, SW_RESTORE);
                    }

                    // Bring to Foreground
                    SetForegroundWindow(process.MainWindowHandle);
                }
                else
                {
                    string arguments = CadShotVisionCommandLineHelper.CreateCommandLineArguments(
                        AppSettings.Default.LengthUnits,
                        AppSettings.Default.AreaUnits,
                        UniformThemeManager.GetCurrentTheme().Name,
                        AppSettings.Default.UpdateQueryFrequencySetting,
                        AppSettings.Default.ToolTipInitialShowDelay);

                    var process = new Process
                    {
                        StartInfo =
                        {
                            FileName = path,
                            Arguments = arguments
                        }
                    };
                    process.Start();
                }
            }
        }

        /// <summary>
        /// Resolves the DockingManager registered under ProjectEditingName, so the layout reset
        /// applies to that named instance and not to any other registration.
        /// </summary>
        private static void ResetLayout()
        {
            var context = ApplicationContainer.Default.Resolve<DockingManager>(ApplicationContainer.ProjectEditingName);

            context.ResetLayout();
        }

        private RelayCommand _resetLayoutCommand;
        public RelayCommand ResetLayoutCommand =>
            _resetLayoutCommand ??= new RelayCommand(ResetLayout);

        /// <summary>
        /// HasPatternsToAutonest gates the button, and AutoNestWithDefault checks it again because
        /// Execute can be called without a prior CanExecute.
        /// </summary>
        public RelayCommand AutoNestCommand =>
            _autoNestCommand ??= new RelayCommand(AutoNestWithDefault, HasPatternsToAutonest);

        /// <summary>
        /// Picks one engine in a fixed order: IsForgeUnlocked first, then
        /// IsScaposInstalledAndNotRunning, then IsNestFabInstalled. When none applies it returns
        /// without running anything or showing a message.
        /// </summary>
        private void AutoNestWithDefault()
        {
            if (!HasPatternsToAutonest())
            {
                return;
            }
            if (IsForgeUnlocked())
            {
                AutoNestWithForge();
            }
            else if (IsScaposInstalledAndNotRunning())
            {
                AutoNestWithScapos();
            }
            else if (IsNestFabInstalled())
            {
                AutoNestWithNestFab();
            }
        }

        #endregion

        #region Load last project

        /// <summary>
        /// Cases: a recent project and no active document gives true; no recent project and no
        /// active document gives false; an active ProjectDocument gives true unless it is using an
        /// external editor; any other active document gives false.
        /// </summary>
        private bool CanLoadLastProject()
        {
            if (RecentItemManager.RecentProjects.FirstOrDefault() is null || DocumentManager.ActiveDocument is not null)
            {
                if (DocumentManager.ActiveDocument is ProjectDocument projectDocument)
                {
                    return projectDocument.EditingMode != EditingMode.UsingExternalEditor;
                }
                return false;
            }
            return true;
        }

        private RelayCommand _loadLastProjectCommand;
        public RelayCommand LoadLastProjectCommand =>
            _loadLastProjectCommand ??= new RelayCommand(
                this.LoadLastProject,
                this.CanLoadLastProject);

        /// <summary>
        /// Marks the matching recent-project entry as showing progress; a file name not in the
        /// recent list is ignored. Nothing in this method clears the flag again.
        /// </summary>
        private void TrySetRecentProjectProgressVisible(string fileName)
        {
            RecentItem recentItem = RecentItemManager.GetRecentItem(fileName);
            if (recentItem != null)
            {
                recentItem.IsProgressVisible = true;
            }
        }

        #endregion

        #region Preferences

        /// <summary>
        /// ShowDialog returns a nullable bool, and 'is false' matches only an explicit false, so a
        /// null result takes neither path. On false the persisted theme is applied again, replacing
        /// any theme chosen in the dialog. The saved server-name list is then rebuilt from the
        /// client context's items, leaving out embedded ones.
        /// </summary>
        private void ShowPreferences()
        {
            if (Quaneren.PatternSmith.Preferences.PreferencesDialog.ShowDialog(ApplicationContainer.MainWindow)
                is false)
            {
                // First reapply the theme that was peristed.
                UniformThemeManager.ApplyPersistedTheme();

                // Update the persisted server name item.
                AppSettings.Default.MaterialLibraryServerNames.Clear();
                AppSettings.Default.MaterialLibraryServerNames.AddRange(
                    _materialLibraryClientContext.ServerNameItems
                                                 .Where(i => i.IsEmbedded is false));
            }
        }

        private RelayCommand _preferencesCommand;
        public RelayCommand PreferencesCommand =>
            _preferencesCommand ??= new RelayCommand(ShowPreferences, CanShowPreferences);

        /// <summary>
        /// Blocked while the active project uses an external editor and for non-project documents;
        /// allowed when nothing is open.
        /// </summary>
        private bool CanShowPreferences()
        {
            if (DocumentManager.ActiveDocument != null)
            {
                if (DocumentManager.ActiveDocument is ProjectDocument projectDocument)
                {
                    return projectDocument.EditingMode != EditingMode.UsingExternalEditor;
                }
                return false;
            }
            return true;
        }

        #endregion

        #region Exit

        /// <summary>
        /// Only closes the main window; any shutdown work runs from the window's own closing path,
        /// not from here.
        /// </summary>
        private void Exit()
        {
            ApplicationContainer.MainWindow.Close();
        }

        private RelayCommand _exitCommand;
        public RelayCommand ExitCommand =>
            _exitCommand ??= new RelayCommand(this.Exit);

        #endregion

        #region Drag and Drop

        /// <summary>
        /// Internal pattern data allows Copy only when IsOverView is true. A file drop with at
        /// least one path leaves Effects as WPF set it. Anything else, including an empty file
        /// list, is set to None.
        /// </summary>
        private static void DragOver(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(PatternDragAndDropData)))
            {
                var dad = e.Data.GetData(typeof(PatternDragAndDropData)) as PatternDragAndDropData;
                e.Effects = dad?.IsOverView is true ? DragDropEffects.Copy : DragDropEffects.None;
            }
            else
            {
                if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                if (e.Data.GetData(DataFormats.FileDrop) is not string[] sourceFiles || sourceFiles.Length == 0)
                {
                    e.Effects = DragDropEffects.None;
                }
            }
        }

        public RelayCommand<DragEventArgs> DragOverCommand =>
            _dragOverCommand ??= new RelayCommand<DragEventArgs>(DragOver);

        /// <summary>
        /// Internal pattern data is ignored here and left to other handlers. A non-empty file list
        /// is copied into a List and passed to OpenList, while missing or empty lists only set
        /// Effects to None.
        /// </summary>
        private void Drop(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(PatternDragAndDropData)))
            {
                return;
            }

            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            if (!(e.Data.GetData(DataFormats.FileDrop) is String[] sourceFiles) || sourceFiles.Length == 0)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            this.OpenList(sourceFiles.ToList());
        }

        public RelayCommand<DragEventArgs> DropCommand =>
            _dropCommand ??= new RelayCommand<DragEventArgs>(this.Drop);

        #endregion
    }
}
