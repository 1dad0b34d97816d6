/*
 * Serves as the view model of the material library server window and as the handler of its named
 * pipe API. Properties report library statistics, the four event logs and the theme, and lazily
 * created commands drive the window and the logs. Each method marked NamedPipeApiMethod reads its
 * request from the pipe and finds the client API object tied to that pipe. It then either queues
 * an action on the library manager or returns a result carrying a continuation and the data read,
 * as the handshake and library import do. A startup warning or error from the operation log is
 * shown once, the first time the window is shown or rendered.
 */
using Quaneren.Common.UI.LauncherFramework;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Actions;
using Quaneren.MaterialLibrary.Server.Properties;
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Quaneren.MaterialLibrary.Server
{
    public partial class MainWindowContext : ObservableObject, ISecurityRightsProvider, IForceClosingApplication
    {
        /// <summary>
        /// Built fresh on each read from the time elapsed since StartedOn: whole days come from
        /// TotalDays with F0, while hours and minutes are the remaining components of the interval.
        /// </summary>
        public string Runtime
        {
            get
            {
                var interval = DateTime.Now - StartedOn;
                return $"{interval.TotalDays:F0} {Resources.DaysLowercase}, {interval.Hours:F0} {Resources.HoursLowercase}, {interval.Minutes} {Resources.MinutesLowercase}";
            }
        }
        /// <summary>
        /// Reads the file length on every access and rounds up to whole kilobytes, so 1500 bytes
        /// gives 1.46 and shows as 2.
        /// </summary>
        public double LibrarySizeKb => Math.Ceiling(new System.IO.FileInfo(LibraryLocation).Length / 1024D);
        /// <summary>
        /// Zero while no library root is loaded, through the null-conditional fallback; the
        /// material count below behaves the same way.
        /// </summary>
        public int LibraryGroupCount => _libraryManager.LibraryRoot?.TotalGroupCount ?? 0;
        public int LibraryMaterialCount => _libraryManager.LibraryRoot?.TotalMaterialCount ?? 0;
        public int LibraryTextureCount
        {
            get => _libraryTextureCount;
            // The issue visibility is derived from this count, so its change is raised here as
            // well; the thumbnail count below does the same.
            set
            {
                Set(() => LibraryTextureCount, ref _libraryTextureCount, value);
                RaisePropertyChanged(() => LibraryTextureCountIssueVisibility);
            }
        }
        /// <summary>
        /// Visible only when there are more textures than materials: 12 textures against 10
        /// materials shows the issue, while 10 against 10 keeps it collapsed.
        /// </summary>
        public Visibility LibraryTextureCountIssueVisibility => LibraryTextureCount > LibraryMaterialCount ? Visibility.Visible : Visibility.Collapsed;
        public int LibraryThumbnailCount
        {
            get => _libraryThumbnailCount;
            set
            {
                Set(() => LibraryThumbnailCount, ref _libraryThumbnailCount, value);
                RaisePropertyChanged(() => LibraryThumbnailCountIssueVisibility);
            }
        }
        public Visibility LibraryThumbnailCountIssueVisibility => LibraryThumbnailCount > LibraryMaterialCount ? Visibility.Visible : Visibility.Collapsed;
        public IEnumerable<NamedPipeClientServerInformation> ClientServerInformationCollection => _serverCollectionManager.ClientInformationCollection;
        public MaterialLibraryChangeEventLog LibraryChangeEventLog { get; }
        public ServerOperationEventLog OperationEventLog { get; }
        public NamedPipeEventLog PipeEventLog { get; }
        public NamedPipeEventLog PipeErrorEventLog { get; }

        public int ServerCount => _serverCollectionManager.Servers.Count;

        /// <summary>
        /// Has no backing field; reads and writes go straight to the theme manager, which applies
        /// the change to the whole application.
        /// </summary>
        public UniformTheme SelectedTheme
        {
            get => UniformThemeManager.GetCurrentTheme();
            set => UniformThemeManager.ChangeApplicationTheme(value);
        }

        /// <summary>
        /// Runs while _isFirstShowWindow is set and clears it only after a message was shown, so a
        /// log with no warning or error lets the next show check again.
        /// </summary>
        private void ShowStartupWarningOrError()
        {
            if (!_isFirstShowWindow)
            {
                return;
            }

            if (OperationEventLog.Events.Any(e => e.Icon == ServerOperationEventIcon.Warning || e.Icon == ServerOperationEventIcon.Error))
            {
                // Prefers the most recent error and falls back to the most recent warning; Last
                // cannot throw here because the Any check above proved that at least one of the
                // two exists.
                var errorMessage = OperationEventLog.Events.LastOrDefault(e => e.Icon == ServerOperationEventIcon.Error) ?? OperationEventLog.Events.Last(e => e.Icon == ServerOperationEventIcon.Warning);
                switch (errorMessage.Icon)
                {
                    case ServerOperationEventIcon.None:
                        break;
                    case ServerOperationEventIcon.Warning:
                        UniformMessageBox.ShowWarning(errorMessage.Message + " " + Resources.CheckOperationLogForDetails);
                        break;
                    case ServerOperationEventIcon.Error:
                        UniformMessageBox.ShowError(errorMessage.Message + " " + Resources.CheckOperationLogForDetails);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                _isFirstShowWindow = false;
            }
        }

        /// <summary>
        /// Bound to the window's content-rendered event. With fewer than two command-line arguments
        /// it returns before anything else, so no startup message is shown in that case.
        /// </summary>
        private void ContentRendered()
        {
            var args = Environment.GetCommandLineArgs();
            if (args.Length < 2)
            {
                return;
            }

            // A process id of -1 means no process id was passed in the arguments.
            var processId = LauncherUtilities.GetProcessIdFromArguments(args);
            if (processId != -1)
            {
                // The process may already have exited, in which case GetProcessById throws; any
                // failure here is ignored so startup carries on.
                try
                {
                    var process = System.Diagnostics.Process.GetProcessById(processId);
                    process.CloseMainWindow();
                }
                catch
                {
                    // ignored
                }
            }

            // The startup message is shown only when the command line asked for a visible window.
            if (CommandLineProcessor.IsShowingWindow)
            {
                ShowStartupWarningOrError();
            }
        }

        /// <summary>
        /// The command is created on first access and cached in its field, so bindings always
        /// receive the same instance; the other commands follow this pattern.
        /// </summary>
        public RelayCommand ContentRenderedCommand => _contentRenderedCommand ?? (_contentRenderedCommand = new RelayCommand(ContentRendered));

        public event EventHandler RequestShowingMainWindow;

        /// <summary>
        /// The view handles the request event and makes the window visible; the startup check that
        /// follows then shows any pending message over that window.
        /// </summary>
        private void ShowWindow()
        {
            RequestShowingMainWindow?.Invoke(this, EventArgs.Empty);
            ShowStartupWarningOrError();
        }

        public RelayCommand ShowWindowCommand => _showWindowCommand ?? (_showWindowCommand = new RelayCommand(ShowWindow));

        public event EventHandler RequestHidingMainWindow;

        private void HideWindow()
        {
            RequestHidingMainWindow?.Invoke(this, EventArgs.Empty);
        }

        public RelayCommand HideWindowCommand => _hideWindowCommand ?? (_hideWindowCommand = new RelayCommand(HideWindow));

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set => Set(() => SelectedTabIndex, ref _selectedTabIndex, value);
        }

        /// <summary>
        /// Both log commands depend on the entry counts, so any count change must re-evaluate their
        /// CanExecute state.
        /// </summary>
        private void EventLog_CountChanged(object sender, EventArgs e)
        {
            SaveEventLogCommand.RaiseCanExecuteChanged();
            ClearEventLogCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Returns a lazy Select, so each entry's GetElement runs only when the sequence is
        /// enumerated while the XDocument is built. An unknown log type throws.
        /// </summary>
        private IEnumerable<XElement> GetEventLogContent(EventLogType logType)
        {
            switch (logType)
            {
                case EventLogType.Changes:
                    return LibraryChangeEventLog.Events.Select(e => e.GetElement());

                case EventLogType.Communications:
                    return PipeEventLog.Events.Select(e => e.GetElement());

                case EventLogType.Errors:
                    return PipeErrorEventLog.Events.Select(e => e.GetElement());

                case EventLogType.Operations:
                    return OperationEventLog.Events.Select(e => e.GetElement());

                default:
                    throw new ArgumentOutOfRangeException(nameof(logType), logType, null);
            }
        }

        private void SaveEventLog(EventLogType logType)
        {
            // Checked again because the method can be reached without going through the command's
            // CanExecute; an empty log saves nothing.
            if (!CanSaveEventLog(logType))
            {
                return;
            }

            // The suggested name holds the log type and today's date, for example
            // MaterialLibraryServer_Errors_ followed by the date and the .xml extension.
            var saveFileDialog = new SaveFileDialog
            {
                FileName = $"MaterialLibraryServer_{logType}_{DateTime.Now:yyyy-MM-dd}.xml",
                Filter = "XML File (*.xml)|*.xml"
            };
            if (saveFileDialog.ShowDialog() != true)
            {
                return;
            }

            // All entries are placed under a single Log root element, with a UTF-8 standalone
            // declaration.
            var xDocument = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XElement(XName.Get("Log"), GetEventLogContent(logType)));
            // Opening returns a result object rather than throwing; on failure its exception
            // message is shown and nothing is written.
            var stream = FileUtilities.CallabexOpenStream(saveFileDialog.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
            if (!stream.Success)
            {
                UniformMessageBox.ShowError(stream.Exception.Message);
                return;
            }

            xDocument.Save(stream.Stream);
            stream.Dispose();
            UniformMessageBox.ShowInformation(Resources.SavedSuccessfully);
        }

        /// <summary>
        /// Enabled only when the selected log has at least one entry; unknown log types throw.
        /// </summary>
        private bool CanSaveEventLog(EventLogType logType)
        {
            switch (logType)
            {
                case EventLogType.Changes:
                    return LibraryChangeEventLog.Events.Count > 0;

                case EventLogType.Communications:
                    return PipeEventLog.Events.Count > 0;

                case EventLogType.Errors:
                    return PipeErrorEventLog.Events.Count > 0;

                case EventLogType.Operations:
                    return OperationEventLog.Events.Count > 0;

                default:
                    throw new ArgumentOutOfRangeException(nameof(logType), logType, null);
            }
        }

        public RelayCommand<EventLogType> SaveEventLogCommand => _saveEventLogCommand ?? (_saveEventLogCommand = new RelayCommand<EventLogType>(SaveEventLog, CanSaveEventLog));

        private void ClearEventLog(EventLogType logType)
        {
            if (!CanClearEventLog(logType))
            {
                return;
            }

            // Entries are removed only after the user answers Yes; any other answer leaves the log
            // untouched.
            if (UniformMessageBox.ShowConfirmation(Resources.ClearLogConfirmationQuestion) != MessageBoxResult.Yes)
            {
                return;
            }

            switch (logType)
            {
                case EventLogType.Changes:
                    LibraryChangeEventLog.Events.Clear();
                    break;

                case EventLogType.Communications:
                    PipeEventLog.Events.Clear();
                    break;

                case EventLogType.Errors:
                    PipeErrorEventLog.Events.Clear();
                    break;

                case EventLogType.Operations:
                    OperationEventLog.Events.Clear();
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(logType), logType, null);
            }
            // Both commands are refreshed because both depend on the now-empty log.
            SaveEventLogCommand.RaiseCanExecuteChanged();
            ClearEventLogCommand.RaiseCanExecuteChanged();
        }

        private bool CanClearEventLog(EventLogType logType)
        {
            switch (logType)
            {
                case EventLogType.Changes:
                    return LibraryChangeEventLog.Events.Count > 0;

                case EventLogType.Communications:
                    return PipeEventLog.Events.Count > 0;

                case EventLogType.Errors:
                    return PipeErrorEventLog.Events.Count > 0;

                case EventLogType.Operations:
                    return OperationEventLog.Events.Count > 0;

                default:
                    throw new ArgumentOutOfRangeException(nameof(logType), logType, null);
            }
        }

        public RelayCommand<EventLogType> ClearEventLogCommand => _clearEventLogCommand ?? (_clearEventLogCommand = new RelayCommand<EventLogType>(ClearEventLog, CanClearEventLog));

        /// <summary>
        /// Returns the client API registered for this pipe, or null after logging a warning. The
        /// warning wording depends on whether meaningful data arrived with the request.
        /// </summary>
        private MaterialLibraryClientApi GetClientApi(NamedPipeBase pipe, object data = null)
        {
            if (_clientApi.TryGetValue(pipe, out var clientApi))
            {
                return clientApi;
            }

            // Non-string data always counts as received; a string counts only when it is not empty
            // or whitespace, so a blank string logs the no-longer-associated message instead.
            if (data != null && (data as string == null || !string.IsNullOrWhiteSpace(data as string)))
            {
                PipeEventLog.Add(pipe.PipeName, Resources.DataReceivedButPipeNotAssociated, data.ToString(), NamedPipeEventDirection.Receive, NamedPipeEventIcon.Warning);
            }
            else
            {
                PipeEventLog.Add(pipe.PipeName, Resources.PipeNoLongerAssociated, null, NamedPipeEventDirection.None, NamedPipeEventIcon.Warning);
            }
            return null;
        }

        /// <summary>
        /// Shared path for requests that carry a payload. A string type is read as text and any
        /// other type is deserialized from bytes; the action factory builds the queued action from
        /// the client API and that data.
        /// </summary>
        private NamedPipeApiMethodResult ReadAndQueue<T>(NamedPipeBase pipe, Func<MaterialLibraryClientApi, T, MaterialLibraryAction> action) where T : class
        {
            var data = typeof(T) == typeof(string) ? (object)pipe.ReadString() : pipe.ReadBytesAndDeserialize<T>();
            // A null payload, or a blank string, is logged as missing data and ends the request
            // with no result data.
            if (data == null || data as string != null && string.IsNullOrWhiteSpace(data as string))
            {
                PipeEventLog.Add(pipe.PipeName, Resources.ExpectedDataNotProvided, null, NamedPipeEventDirection.Receive, NamedPipeEventIcon.Warning);
                return NamedPipeApiMethodResult.None;
            }

            var clientApi = GetClientApi(pipe, data);
            // Data from a pipe with no associated client is not queued, but it is still returned
            // in the result below.
            if (clientApi != null)
            {
                _libraryManager.QueueAction(action((MaterialLibraryClientApi) clientApi, (T) data));
            }

            return new NamedPipeApiMethodResult<T>(null, (T) data);
        }

        /// <summary>
        /// Continuation of BeginApiHandshake that validates the client's version lines. On a
        /// mismatch it tells the client, logs an error and disconnects; otherwise it records the
        /// client's supported methods and completes the handshake.
        /// </summary>
        private void ContinueApiHandshake(NamedPipeBase pipe, string data)
        {
            var clientApi = GetClientApi(pipe, data);
            if (clientApi == null)
            {
                return;
            }

            // Lines are split on newline, blanks are dropped and trailing CR is trimmed:
            // "1.2\r\nGetMaterials\r\n\r\n" yields "1.2\r", "GetMaterials\r", "\r" and "", which
            // reduce to "1.2" and "GetMaterials".
            var versions = data.Split('\n').Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.TrimEnd('\n', '\r')).ToList();
            var validateVersion = MaterialLibraryApi.ValidateVersion(versions);
            // Either direction of mismatch rejects the client; each side that is higher sends its
            // own error message before the disconnect.
            if (validateVersion.IsVersion1Higher || validateVersion.IsVersion2Higher)
            {
                if (validateVersion.IsVersion1Higher)
                {
                    clientApi.ReadMessage(string.Format(Resources.IncompatibleNewerVersionMessage, clientApi.Pipe.ClientServerInformation.ApplicationName), string.Empty, MessageType.Error);
                }

                if (validateVersion.IsVersion2Higher)
                {
                    clientApi.ReadMessage(string.Format(Resources.IncompatibleOlderVersionMessage, clientApi.Pipe.ClientServerInformation.ApplicationName), string.Empty, MessageType.Error);
                }

                PipeErrorEventLog.Add(clientApi.Pipe.PipeName, string.Format(Resources.IncompatibleClientWarningMessage, validateVersion?.Version1, validateVersion?.Version2), null, NamedPipeEventDirection.None, NamedPipeEventIcon.Error);
                clientApi.Pipe.Disconnect(true);
                return;
            }

            // Lines that contain the property separator are left out of the supported method list.
            clientApi.SupportedApiMethods = versions.Where(s => !s.Contains(MaterialLibraryApi.PropertySeparator)).ToList().AsReadOnly();
            clientApi.FinishApiHandshake();
        }

        /// <summary>
        /// Settings are read on each call, so a change applies to the next materials request.
        /// </summary>
        private static TextureStripSettings GetTextureStripSettings()
        {
            return new TextureStripSettings(AppSettings.Default.IsSendingTextureStripsToClients, AppSettings.Default.TextureStripQualityLevel);
        }

        /// <summary>
        /// Compares the default group configured for the client's computer with the path using a
        /// case-sensitive ordinal comparison; the answer is false when no default is configured.
        /// </summary>
        private static bool GetIsDefaultMaterialGroup(MaterialLibraryClientApi clientApi, string groupPath)
        {
            var defaultMaterialGroup = AppSettings.Default.GetDefaultMaterialGroup(clientApi.Pipe.ClientServerInformation.ComputerName);
            return defaultMaterialGroup != null && string.CompareOrdinal(defaultMaterialGroup.GroupPath, groupPath) == 0;
        }

        /// <summary>
        /// Only reads the version text here; validation runs later in ContinueApiHandshake, which
        /// the returned result carries along with the data.
        /// </summary>
        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult BeginApiHandshake(NamedPipeBase pipe)
        {
            var data = pipe.ReadString();
            return new NamedPipeApiMethodResult<string>(ContinueApiHandshake, data);
        }

        /// <summary>
        /// Needs no payload; the send action is queued only when the pipe still has a client.
        /// </summary>
        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetRootMaterialGroup(NamedPipeBase pipe)
        {
            var clientApi = GetClientApi(pipe);
            if (clientApi != null)
            {
                _libraryManager.QueueAction(new SendRootMaterialGroupAction(clientApi));
            }
            return NamedPipeApiMethodResult.None;
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetRootMaterialGroupAndDefaultMaterialTemplates(NamedPipeBase pipe)
        {
            var clientApi = GetClientApi(pipe);
            if (clientApi != null)
            {
                _libraryManager.QueueAction(new SendRootMaterialGroupAndDefaultMaterialTemplatesAction(clientApi));
            }
            return NamedPipeApiMethodResult.None;
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetMaterialTemplatesInGroup(NamedPipeBase pipe)
        {
            return ReadAndQueue<MaterialTemplatesInGroupData>(pipe, (a, d) => new SendMaterialTemplatesInGroupAction(a, d));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetDefaultMaterialTemplates(NamedPipeBase pipe)
        {
            var clientApi = GetClientApi(pipe);
            if (clientApi != null)
            {
                _libraryManager.QueueAction(new SendDefaultMaterialTemplatesAction(clientApi));
            }
            return NamedPipeApiMethodResult.None;
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetDiscreteArchiveFile(NamedPipeBase pipe)
        {
            return ReadAndQueue<SendDiscreteArchiveData>(pipe, (a, d) => new SendDiscreteArchiveAction(a, d));
        }

        /// <summary>
        /// Continuation for the import request. Empty file bytes mean an interactive import: the
        /// options are stored in the settings, the window is shown on tab 1 and the parameterless
        /// ImportLibrary is run. Otherwise the file is queued for import with the client's
        /// information.
        /// </summary>
        private void ImportLibrary(NamedPipeBase pipe, ImportLibraryData data)
        {
            var clientApi = GetClientApi(pipe, data);
            if (clientApi == null)
            {
                return;
            }

            if (data.FileBytes == null || data.FileBytes.Length == 0)
            {
                AppSettings.Default.SelectedImportOption = data.Options;
                ShowWindow();
                SelectedTabIndex = 1;
                ImportLibrary();
            }
            else
            {
                var action = new ImportLibraryAction(clientApi, clientApi.Pipe.ClientServerInformation, data.FileExtension, data.FileBytes, data.Options);
                _libraryManager.QueueAction(action);
            }
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ImportLibrary(NamedPipeBase pipe)
        {
            // A payload that cannot be deserialized is logged as missing; otherwise the import is
            // deferred to the continuation above.
            var data = pipe.ReadBytesAndDeserialize<ImportLibraryData>();
            if (data == null)
            {
                PipeEventLog.Add(pipe.PipeName, Resources.ExpectedDataNotProvided, null, NamedPipeEventDirection.Receive, NamedPipeEventIcon.Warning);
                return NamedPipeApiMethodResult.None;
            }

            return new NamedPipeApiMethodResult<ImportLibraryData>(ImportLibrary, data);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetMaterialGroups(NamedPipeBase pipe)
        {
            var clientApi = GetClientApi(pipe);
            if (clientApi != null)
            {
                _libraryManager.QueueAction(new SendMaterialGroupsAction(clientApi));
            }
            return NamedPipeApiMethodResult.None;
        }

        /// <summary>
        /// The texture strip settings are captured at request time and passed to the queued send
        /// action.
        /// </summary>
        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetMaterials(NamedPipeBase pipe)
        {
            return ReadAndQueue<GetMaterialsData>(pipe, (a, d) => new SendMaterialsAction(a, d, GetTextureStripSettings()));
        }
    }
}
