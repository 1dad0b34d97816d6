/*
 * View model for the material library editor window. The constructor hooks application settings
 * events and creates the consolidation context and two event logs capped at 100 entries. It then
 * resolves a named-pipe client context from the application container, restores saved server names
 * and starts connecting. Finally it opens a remote-control pipe for save and reload requests.
 * Cleanup undoes these subscriptions, saves settings and detaches the group tree. Methods marked
 * NamedPipeApiMethod read their payload from the pipe and return a result wrapping a follow-up
 * handler, and hyperlink actions attached to logged library changes select a group or a material.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Common.UI;
using Quaneren.Common.UI.DecimalDigits;
using Quaneren.Common.UI.LauncherFramework;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Actions;
using Quaneren.MaterialLibrary.Editor.Composition;
using Quaneren.MaterialLibrary.Editor.Exporting;
using Quaneren.MaterialLibrary.Editor.Grouping;
using Quaneren.MaterialLibrary.Editor.Help;
using Quaneren.MaterialLibrary.Editor.Importing;
using Quaneren.MaterialLibrary.Editor.LibraryManagement;
using Quaneren.MaterialLibrary.Editor.Properties;
using Quaneren.MaterialLibrary.Editor.WorkspaceManagement;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Command;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.ExtensionMethods;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;

namespace Quaneren.MaterialLibrary.Editor
{
    /// <summary>
    ///     The context object for the library editor.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public partial class LibraryWindowContext : ObservableObject, IPanelContentHost, IScrollIntoViewDataContext
    {
        #region Fields

        /// <summary>
        /// Capacity passed to both the library change event log and the pipe event log in the
        /// constructor.
        /// </summary>
        private const int MaximumEventCount = 100;
        private readonly List<string> _cutMaterialIds = new List<string>();

        /// <summary>
        /// Holds deferred work for the material collection; SelectMaterialFromHyperlink enqueues a
        /// circle-back material selection here just before switching the selected group.
        /// </summary>
        private readonly Queue<Action> _materialCollectionActionQueue =
            new Queue<Action>();

        /// <summary>
        /// Keys are localized resource strings, so the lookup text changes with the UI culture; two
        /// resources with identical text would make the initializer throw on a duplicate key.
        /// </summary>
        private readonly Dictionary<string, SearchFields> _searchFieldMap =
            new Dictionary<string, SearchFields>
            {
                {Resources.Name, SearchFields.Name},
                {Resources.UniqueId, SearchFields.UniqueId},
                {Resources.NameOrId, SearchFields.NameOrId}
            };

        /// <summary>
        /// Same localized-key scheme as the search field map, mapping display text to the group
        /// scope a search covers.
        /// </summary>
        private readonly Dictionary<string, SearchGroup> _searchGroups = new Dictionary<string, SearchGroup>
        {
            {Resources.AllGroups, SearchGroup.All},
            {Resources.CurrentGroup, SearchGroup.Current}
        };

        /// <summary>
        /// Set at the very start of Cleanup, before any handler is detached.
        /// </summary>
        private bool _isShuttingDown;
        private const string MaterialCollectionClipboardFormat = "MaterialCollectionClipboardFormat";

        private CancellationTokenSource _readMaterialsCts = new CancellationTokenSource();
        private ExportProgressDialog _exportProgressDialog;
        private ImportProgressDialog _importProgressDialog;
        private string _cutGroupPath;
        private readonly RemoteControlPipe _remoteControlPipe;
        private string _defaultGroupPath;
        private RelayCommand _showLengthUnitsConfigurationDialogCommand;
        private RelayCommand _contentRenderedCommand;
        /// <summary>
        /// Denominator of PopulatingPercentage; it is clamped to at least 1 there.
        /// </summary>
        private int _populatingCount;
        /// <summary>
        /// The panel content starts docked on the right side.
        /// </summary>
        private Dock _panelContentDockingSide = Dock.Right;
        private MaterialGroupItem _selectedGroupItem;
        private RelayCommand<MaterialGroupDirection> _moveSelectedGroupCommand;
        private RelayCommand<bool> _expandGroupsCommand;
        private RelayCommand<MaterialGroupItem> _addGroupCommand;
        private RelayCommand _addGroupToRootCommand;
        private RelayCommand _addToSelectedGroupCommand;
        private RelayCommand _renameSelectedGroupCommand;
        private RelayCommand _removeSelectedGroupCommand;
        private RelayCommand _moveSelectedGroupToRootCommand;
        private GestureCommand _addMaterialCommand;
        private GestureCommand _cutMaterialsCommand;
        private GestureCommand _copyMaterialsCommand;
        private GestureCommand _pasteMaterialsCommand;
        private RelayCommand _cancelCommand;
        private GestureCommand _selectAllMaterialsCommand;
        private GestureCommand _deselectAllMaterialsCommand;
        private GestureCommand _removeSelectedMaterialsCommand;
        private GestureCommand _removeAllMaterialsCommand;
        private RelayCommand<DragEventArgs> _dropOnMaterialsCommand;
        private RelayCommand<SortOrder> _changeSortOrderCommand;
        private RelayCommand<SortBy> _changeSortByCommand;
        private RelayCommand _clearFiltersCommand;
        private string _searchString;
        private RelayCommand _clearSearchCommand;
        private WorkspaceApplicationItem _selectedWorkspaceApplicationItem;
        private RelayCommand<DragEventArgs> _dropOnWorkspaceCommand;
        private RelayCommand<DragEventArgs> _dropOnAllWorkspacesCommand;
        private Help.Help _help;
        private RelayCommand _exitCommand;
        private RelayCommand _showThemeTestWindowCommand;
        private PanelContentDockingState _panelContentDockingState;
        private RelayCommand _emptySpaceClickedCommand;
        private RelayCommand _newLibraryCommand;
        private RelayCommand _openLibraryCommand;
        private RelayCommand _importCommand;
        private RelayCommand _exportCommand;
        private RelayCommand _resetLayoutCommand;

        #endregion

        #region Constructor, Destructor

        /// <summary>
        /// Order matters: settings and log objects exist before the client context is configured,
        /// and every client event handler is attached before ConnectToServer so no connection event
        /// is missed.
        /// </summary>
        public LibraryWindowContext()
        {
            AppSettings.Default.SortByChanged += Settings_SortByChanged;
            AppSettings.Default.SortOrderChanged += Settings_SortOrderChanged;
            AppSettings.Default.FiltersChanged += Settings_FiltersChanged;

            ConsolidationContext = new TemplateConsolidationContext(this);
            LibraryChangeEventLog = new MaterialLibraryChangeEventLog(MaximumEventCount);
            PipeEventLog = new NamedPipeEventLog(MaximumEventCount, true);

            ClientContext =
                ApplicationContainer.Default.Resolve<NamedPipeClientContext>(
                    ApplicationContainer.MaterialLibraryClientContext);
            // Saved values are applied before the change handlers are attached, so change events
            // raised while restoring them do not write back to AppSettings through the handlers
            // below.
            ClientContext.AddServerNames(AppSettings.Default.ServerNames);
            ClientContext.ServerName = AppSettings.Default.ServerName;
            ClientContext.ServerNameChanged += ClientContext_ServerNameChanged;
            ClientContext.ServerNamesChanged += ClientContext_ServerNamesChanged;
            ClientContext.Connected += ClientContext_Connected;
            ClientContext.Disconnected += ClientContext_Disconnected;
            ClientContext.ConnectionBroken += ClientContext_ConnectionBroken;
            ClientContext.DiscoverDescription = Quaneren.Presentation.Core.Properties.Resources
                .DiscoverMaterialLibraryDescription;
            ClientContext.ConnectDescription =
                Quaneren.Presentation.Core.Properties.Resources.ConnectToMaterialLibraryDescription;
            ClientContext.DisconnectDescription = Quaneren.Presentation.Core.Properties.Resources
                .DisconnectFromMaterialLibraryDescription;
            ClientContext.CancelConnectingDescription = Quaneren.Presentation.Core.Properties.Resources
                .CancelConnectingToMaterialLibraryDescription;

            // Called only after handlers and the four descriptions are set.
            ClientContext.ConnectToServer();

            // The remote-control pipe is created after the client connection is started, and its
            // save and reload requests are handled by the two subscribed methods.
            _remoteControlPipe = new RemoteControlPipe(ApplicationContainer.RemoteControlPipeName);
            _remoteControlPipe.SaveEnvironmentRequested += _remoteControlPipe_SaveEnvironmentRequested;
            _remoteControlPipe.ReloadEnvironmentRequested += _remoteControlPipe_ReloadEnvironmentRequested;
        }

        /// <summary>
        /// Detaches each subscription made in the constructor before cleaning up its source, and
        /// saves settings only after the settings handlers are removed. It then passes the root
        /// group to RegisterGroupEvents with both flags false and drops the reference.
        /// </summary>
        public override void Cleanup()
        {
            _isShuttingDown = true;

            ClientContext.ServerNameChanged -= ClientContext_ServerNameChanged;
            ClientContext.ServerNamesChanged -= ClientContext_ServerNamesChanged;
            ClientContext.Connected -= ClientContext_Connected;
            ClientContext.Disconnected -= ClientContext_Disconnected;
            ClientContext.ConnectionBroken -= ClientContext_ConnectionBroken;
            ClientContext.Cleanup();

            _remoteControlPipe.SaveEnvironmentRequested -= _remoteControlPipe_SaveEnvironmentRequested;
            _remoteControlPipe.ReloadEnvironmentRequested -= _remoteControlPipe_ReloadEnvironmentRequested;
            _remoteControlPipe.Cleanup();

            AppSettings.Default.SortByChanged -= Settings_SortByChanged;
            AppSettings.Default.SortOrderChanged -= Settings_SortOrderChanged;
            AppSettings.Default.FiltersChanged -= Settings_FiltersChanged;
            AppSettings.Default.Save();

            RegisterGroupEvents(RootGroupItem, false, false);
            RootGroupItem = null;
        }

        #endregion

        #region Properties

        public NamedPipeClientContext ClientContext { get; }

        /// <summary>
        /// Null when there is no client context, and otherwise whatever pipe the context currently
        /// holds.
        /// </summary>
        public NamedPipeClient Pipe => ClientContext?.Pipe;
        public MaterialLibraryServerApi ServerApi { get; private set; }

        public ObservableCollection<LibraryTemplateItem> MaterialCollection { get; } =
            new ObservableCollection<LibraryTemplateItem>();

        public MaterialLibraryChangeEventLog LibraryChangeEventLog { get; }
        public NamedPipeEventLog PipeEventLog { get; }
        public MaterialGroupItem RootGroupItem { get; private set; }

        public ObservableCollection<WorkspaceApplicationItem> WorkspaceApplicationItems { get; } =
            new ObservableCollection<WorkspaceApplicationItem>();

        public ObservableCollection<WorkspaceTemplateItem> WorkspaceMaterialCollection { get; } =
            new ObservableCollection<WorkspaceTemplateItem>();

        /// <summary>
        /// Scans the whole collection on every read, so cost grows with the number of materials; 0
        /// when the collection is null.
        /// </summary>
        public int SelectedMaterialCount => MaterialCollection?.Count(i => i.IsSelected) ?? 0;
        public int TotalMaterialCount => MaterialCollection?.Count ?? 0;
        /// <summary>
        /// Counts subgroups of the selected group only; 0 when no group is selected.
        /// </summary>
        public int TotalSubgroupCount => SelectedGroupItem?.TotalGroupCount ?? 0;

        public string DefaultGroupPath
        {
            get => _defaultGroupPath;
            private set => Set(() => DefaultGroupPath, ref _defaultGroupPath, value);
        }

        public TemplateConsolidationContext ConsolidationContext { get; }

        #endregion

        #region

        /// <summary>
        /// Nothing is stored here: reads and writes go straight to UniformThemeManager, so the
        /// value changes application-wide.
        /// </summary>
        public UniformTheme SelectedTheme
        {
            get => UniformThemeManager.GetCurrentTheme();
            set => UniformThemeManager.ChangeApplicationTheme(value);
        }

        #endregion

        #region Language Configuration

        /// <summary>
        /// Runs only during a restart close; if the close was cancelled, both handlers are removed
        /// so a later, unrelated close does not relaunch the application.
        /// </summary>
        private static void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!e.Cancel)
                return;

            var window = (Window)sender;
            window.Closed -= Window_Closed;
            window.Closing -= Window_Closing;
        }

        /// <summary>
        /// Starts the launcher from the application base directory with a process-id argument; the
        /// new instance's ContentRendered reads a process id from its command line and closes that
        /// process's main window.
        /// </summary>
        private static void Window_Closed(object sender, EventArgs e)
        {
            //  Restart the application.
            var launcherFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.MaterialLibraryLauncherExe);
            var arguments = LauncherUtilities.GetProcessIdArgument(true);
            Process.Start(launcherFilePath, arguments);
        }

        /// <summary>
        /// If the user answers No, the new culture stays saved and simply takes effect on the next
        /// start. Closed and Closing are hooked before Close so the restart chain runs.
        /// </summary>
        private static void RestartApplicationForCultureChange()
        {
            if (UniformMessageBox.ShowConfirmation(Resources.ApplicationRestartRequiredMessage, MessageBoxButton.YesNo) ==
                MessageBoxResult.No)
                return;

            // Without a main window there is nothing to close, so no restart happens.
            if (Application.Current == null || Application.Current.MainWindow == null)
                return;

            Application.Current.MainWindow.Closed += Window_Closed;
            Application.Current.MainWindow.Closing += Window_Closing;
            Application.Current.MainWindow.Close();
        }

        public string SelectedLanguage
        {
            // First throws if no language code maps to the saved UiCulture.
            get => UiSettingsBase.LanguageCodes.Keys.First(k => UiSettingsBase.LanguageCodes[k] ==
                                                                AppSettings.Default.UiCulture);
            set
            {
                var oldCulture = AppSettings.Default.UiCulture;
                // The indexer throws for a value that is not a known language name.
                AppSettings.Default.UiCulture = UiSettingsBase.LanguageCodes[value];
                // Saved before comparing, so the change persists even if the restart is declined.
                AppSettings.Default.Save();

                // Re-selecting the current language does not prompt.
                if (oldCulture != AppSettings.Default.UiCulture)
                    RestartApplicationForCultureChange();
            }
        }

        public RelayCommand ShowLengthUnitsConfigurationDialogCommand =>
            _showLengthUnitsConfigurationDialogCommand ??
            (_showLengthUnitsConfigurationDialogCommand =
                new RelayCommand(ShowLengthUnitsConfigurationDialog));

        /// <summary>
        /// The settings dictionary is re-keyed from LengthUnits to Enum for the generic
        /// decimal-digits dialog and converted back afterwards.
        /// </summary>
        private static void ShowLengthUnitsConfigurationDialog()
        {
            var lengthUnitsDigitCount = AppSettings.Default.LengthUnitsDigitCount.ToDictionary(p => (Enum)p.Key,
                p => p.Value);
            var (result, newLengthUnitsDigitCount) =
                DecimalDigitsDialog.ShowDialog(Application.Current.MainWindow, lengthUnitsDigitCount, 1, 6);
            // A cancelled dialog leaves the stored digit counts unchanged.
            if (!result)
                return;

            AppSettings.Default.LengthUnitsDigitCount =
                newLengthUnitsDigitCount.ToDictionary(p => (LengthUnits)p.Key, p => p.Value);
        }

        #endregion

        #region ContentRenderedCommand

        public RelayCommand ContentRenderedCommand => _contentRenderedCommand ??
                                                      (_contentRenderedCommand =
                                                          new RelayCommand(ContentRendered));

        /// <summary>
        /// Completes the restart hand-off by closing the main window of the process whose id was
        /// passed on the command line.
        /// </summary>
        private static void ContentRendered()
        {
            var arguments = Environment.GetCommandLineArgs();
            // Element 0 is the executable path, so fewer than two elements means no arguments were
            // passed.
            if (arguments.Length < 2)
                return;

            var pid = LauncherUtilities.GetProcessIdFromArguments(arguments);
            // -1 is what the helper returns when no process id is found, and it ends the hand-off.
            if (pid == -1)
                return;

            //  Close the process that invoked us.
            try
            {
                // GetProcessById throws if that process has already exited, which the empty catch
                // absorbs.
                var p = Process.GetProcessById(pid);
                p.CloseMainWindow();
            }
            catch
            {
                //  Do nothing
            }
        }

        #endregion

        #region Method -  Dispatch

        /// <summary>
        /// Queues the action asynchronously on the UI dispatcher at Background priority, behind
        /// input and rendering work, and returns without waiting.
        /// </summary>
        private static void Dispatch(Action action)
        {
            Application.Current.Dispatcher.BeginInvoke(action, DispatcherPriority.Background);
        }

        #endregion

        #region Event Reporting

        private void AddPipeEvent(string message, string data = null,
            NamedPipeEventDirection direction = default, NamedPipeEventIcon icon = default)
        {
            // Logs under the name "Unknown" while the client has no pipe.
            PipeEventLog.Add(ClientContext.Pipe == null ? "Unknown" : ClientContext.Pipe.PipeName, message, data,
                direction, icon);
        }

        #endregion

        #region Method - GetPercentageHeader

        /// <summary>
        /// Appends the rounded progress only while population is in progress. For example, 37.4
        /// gives "header (37%)", while 0 or 100 and above give the plain header; the 0.001
        /// tolerance treats near-zero as not started.
        /// </summary>
        private string GetPercentageHeader(string header)
        {
            return (Math.Abs(PopulatingPercentage) >= 0.001) && (PopulatingPercentage < 100)
                ? $"{header} ({PopulatingPercentage:F0}%)"
                : header;
        }

        #endregion

        #region Property - MaterialCollectionHeader

        public string MaterialCollectionHeader => GetPercentageHeader(Resources.Materials);

        #endregion

        #region Property - PopulatingPercentage

        /// <summary>
        /// Example: 50 materials loaded of 200 expected gives 25. With a count of 0, Math.Max makes
        /// the divisor 1, so the value is the item count times 100 instead of a division by zero.
        /// </summary>
        public double PopulatingPercentage => ((double)MaterialCollection.Count / Math.Max(_populatingCount, 1)) * 100;

        #endregion

        #region Method - CleanupMaterialItem

        /// <summary>
        /// Detaches the selection handler before Cleanup so a disposed item cannot raise selection
        /// updates into this context.
        /// </summary>
        private void CleanupMaterialItem(TemplateItemBase item)
        {
            item.IsSelectedChanged -= TemplateItemBase_IsSelectedChanged;
            item.Cleanup();
        }

        #endregion

        #region Method - ClearMaterialCollection

        private void ClearMaterialCollection()
        {
            // Each item is cleaned up before Clear, because Clear drops the references needed to
            // unsubscribe.
            MaterialCollection.ForEach(CleanupMaterialItem);
            MaterialCollection.Clear();
            RaisePropertyChanged(() => MaterialCollectionHeader);
            RaisePropertyChanged(() => SelectedMaterialCount);
            RaisePropertyChanged(() => TotalMaterialCount);

            // Consolidation items survive while any workspace material is selected, because they
            // may belong to that workspace selection.
            if (!WorkspaceMaterialCollection.Any(i => i.IsSelected))
                ConsolidationContext.ClearItems();
        }

        #endregion

        #region Pipe Management

        /// <summary>
        /// Hyperlink paths include the root, which is stripped before looking up the group. A
        /// missing group shows an error, and the group that is already selected is left alone.
        /// </summary>
        private void SelectGroupFromHyperlink(SelectGroupHyperlinkAction action)
        {
            var relativeGroupPath = RemoveRootFromGroupPath(action.GroupPath);
            var toGroup = RootGroupItem.GetGroupFromPath(relativeGroupPath);

            if (toGroup == null)
            {
                UniformMessageBox.ShowError(string.Format(Quaneren.Presentation.Core.Properties.Resources
                    .GroupNoLongerExists, relativeGroupPath));
            }
            else
            {
                if (ReferenceEquals(SelectedGroupItem, toGroup))
                    return;

                SelectedGroupItem = toGroup;
            }
        }

        /// <summary>
        /// When the target group differs, a circle-back request is queued and the group is
        /// switched, so the request runs from the queue rather than immediately. In the same group,
        /// nothing is sent if the material is already the only selected one; otherwise the server
        /// is asked to circle back the selection.
        /// </summary>
        private void SelectMaterialFromHyperlink(SelectMaterialHyperlinkAction action)
        {
            var relativeGroupPath = RemoveRootFromGroupPath(action.GroupPath);
            var toGroup = RootGroupItem.GetGroupFromPath(relativeGroupPath);

            if (toGroup == null)
            {
                UniformMessageBox.ShowError(string.Format(Quaneren.Presentation.Core.Properties.Resources
                    .GroupNoLongerExists, relativeGroupPath));
                return;
            }
            else
            {
                if (!ReferenceEquals(SelectedGroupItem, toGroup))
                {
                    _materialCollectionActionQueue.Enqueue(() =>
                    {
                        // The null-conditional makes the queued call a no-op if the server API is
                        // gone by the time it runs.
                        ServerApi?.CircleBackSelectMaterial(action.GroupPath, action.MaterialId);
                    });
                    SelectedGroupItem = toGroup;
                    return;
                }
                else
                {
                    //  See if the material is the only material selected.
                    var selectedMaterial = MaterialCollection.FirstOrDefault(i =>
                        i.Template.MaterialId.Equals(action.MaterialId));
                    if (selectedMaterial != null && selectedMaterial.IsSelected)
                    {
                        if (MaterialCollection.Count(i => i.IsSelected) == 1)
                            return;
                    }
                }
            }

            ServerApi?.CircleBackSelectMaterial(action.GroupPath, action.MaterialId);
        }

        /// <summary>
        /// Action types other than group and material selection are ignored.
        /// </summary>
        private void ProcessHyperlinkAction(NamedPipeHyperlinkAction action)
        {
            switch (action)
            {
                case SelectGroupHyperlinkAction sga:
                    SelectGroupFromHyperlink(sga);
                    break;

                case SelectMaterialHyperlinkAction sma:
                    SelectMaterialFromHyperlink(sma);
                    break;
            }
        }

        private void LogLibraryChanges(NamedPipeSerializableData data)
        {
            // Each change is logged with the sender's client information and with
            // ProcessHyperlinkAction as the callback for its hyperlinks.
            foreach (var changeEvent in data.ChangeEvents)
                LibraryChangeEventLog.Add(changeEvent.With(data.ClientInformation, ProcessHyperlinkAction));
        }

        #endregion

        #region Nested Connections Events

        /// <summary>
        /// Persists the newly selected server name to application settings.
        /// </summary>
        private static void ClientContext_ServerNameChanged(object sender, EventArgs e)
        {
            var context = (NamedPipeClientContext)sender;
            AppSettings.Default.ServerName = context.SelectedServerNameItem.ServerName;
        }

        private static void ClientContext_ServerNamesChanged(object sender, EventArgs e)
        {
            // Replaces the saved list completely; embedded server names are left out so only
            // non-embedded names are persisted.
            var context = (NamedPipeClientContext)sender;
            AppSettings.Default.ServerNames.Clear();
            AppSettings.Default.ServerNames.AddRange(context.ServerNameItems.Where(i => !i.IsEmbedded));
        }

        #endregion

        #region NamedPipeBase Event Handlers

        private void Pipe_EventReported(object sender, NamedPipeEventArgs e)
        {
            //  Add the event to the log that displays pipe events.
            PipeEventLog.Add(e.Event);
        }

        #endregion

        #region Pipe API Methods

        #region Hello - Response.

        /// <summary>
        /// Splitting on '\n' and then trimming '\r' accepts both LF and CRLF lists, so "A\r\nB"
        /// becomes A and B; a trailing newline leaves an empty final entry.
        /// </summary>
        private void FinishApiHandshake(NamedPipeBase pipe, string data)
        {
            //
            //  The data is a delimited list of methods supported by the server.
            //
            ServerApi.SupportedApiMethods = data.Split('\n').
                Select(s => s.TrimEnd('\n', '\r')).ToList().AsReadOnly();

            //
            //  Send API requests from this end only if the server supports them.
            //
            ServerApi.GetMaterialGroups();
            // Groups are requested before workspaces, both only after SupportedApiMethods is set.
            ServerApi.GetWorkspaces();
        }

        /// <summary>
        /// Reads the payload from the pipe here and defers the handshake work to the two-argument
        /// overload through the returned result.
        /// </summary>
        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult FinishApiHandshake(NamedPipeBase pipe)
        {
            var data = pipe.ReadString();
            return new NamedPipeApiMethodResult<string>(FinishApiHandshake, data);
        }

        #endregion

        #region ReloadEnvironment

        /// <summary>
        /// Clears the selection first, then the materials and the consolidation items
        /// (unconditionally, unlike ClearMaterialCollection), then re-requests groups if a server
        /// API exists.
        /// </summary>
        private void Reload(NamedPipeBase pipe)
        {
            SelectedGroupItem = null;

            ClearMaterialCollection();
            ConsolidationContext.ClearItems();
            ServerApi?.GetMaterialGroups();
        }

        /// <summary>
        /// Reads no payload and returns a result that runs Reload.
        /// </summary>
        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReloadLibrary(NamedPipeBase pipe)
        {
            return new NamedPipeApiMethodResult(Reload);
        }

        #endregion

        #endregion
    }
}
