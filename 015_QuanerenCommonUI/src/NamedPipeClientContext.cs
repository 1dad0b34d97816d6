/*
 * Connects a WPF view model to a named-pipe server, either the local one or one on a named remote
 * machine, and keeps the UI in step with that connection. ConnectToServer first makes sure a local
 * server process is running and may map the server's shared folder as a drive. A ServerStarter
 * then tries each pipe name in turn, cycling for up to 30 seconds. On success, StartAndConnectPipe
 * opens a NamedPipeClient on a background task and publishes it as Pipe on the dispatcher. Pipe
 * events are marshalled back to the dispatcher and drive ConnectionState, which refreshes the
 * status text, images, titles and command availability. Standby and power suspend disconnect;
 * resume reconnects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Quaneren.Common.UI.About;
using Quaneren.Common.UI.NamedPipeDiscovery;
using Quaneren.Common.UI.Properties;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;

namespace Quaneren.Common.UI
{
    public class NamedPipeClientContext : ObservableObject, IContextWithBindImage
    {
        /// <summary>
        /// The cap counts every entry, including the embedded local one, so at most nine remote
        /// names are kept alongside it.
        /// </summary>
        private const int MaximumServerNameCount = 10;
        /// <summary>
        /// Upper bound, measured by _serverStarterTimer, on how long failed attempts keep cycling
        /// through the pipe names before giving up.
        /// </summary>
        private const int MaximumServerStarterSeconds = 30;
        /// <summary>
        /// Used both as the pause before the pipe names are retried from the first one and as the
        /// connect timeout in TerminateServer(string).
        /// </summary>
        private const int ReconnectionWaitMilliseconds = 1000;
        /// <summary>
        /// Share name that MapNetworkDrive appends to the server name to build the remote path it
        /// maps.
        /// </summary>
        private const string MaterialLibrarySharedFolderName = "CallabexMatLibServer";

        /// <summary>
        /// Starts with the disconnected text; the ConnectionState setter overwrites it on each
        /// state change.
        /// </summary>
        private string _connectionStatus = Presentation.Core.Properties.Resources.Disconnected;
        /// <summary>
        /// Non-null only while a connection attempt is running; CleanupServerStarter unsubscribes
        /// from it and clears it so late results from an abandoned attempt are ignored.
        /// </summary>
        private ServerStarter _serverStarter;
        /// <summary>
        /// Restarted by each ConnectToServer; its elapsed time feeds the countdown text and the
        /// 30-second limit.
        /// </summary>
        private Stopwatch _serverStarterTimer;
        /// <summary>
        /// Index into ServerPipeNames of the name currently being tried; it is reset to 0 on each
        /// connect and after each full pass.
        /// </summary>
        private int _pipeNameIndex;
        /// <summary>
        /// Optional value passed on unchanged to ServerStarter and to the server information built
        /// after a successful start.
        /// </summary>
        private readonly string _suffix;

        private NamedPipeServerNameItem _selectedServerNameItem;

        private string _username;

        private string _password;

        private RelayCommand<RoutedEventArgs> _passwordChangedCommand;

        private RelayCommand _clearServerNamesCommand;

        private string _discoverTitle = Properties.Resources.Discover;

        private ServerConnectionState _connectionState;

        private RelayCommand _discoverServerCommand;

        private string _discoverDescription;

        private string _connectTitle = Properties.Resources.Connect;

        private string _connectDescription;

        private string _disconnectTitle = Properties.Resources.Disconnect;

        private string _disconnectDescription;

        private string _cancelConnectingDescription;

        private RelayCommand _toggleConnectionCommand;
        private RelayCommand _terminateServerCommand;
        private RelayCommand _backupAndTerminateServerCommand;
        private RelayCommand _enterStandbyCommand;
        private RelayCommand _exitStandbyCommand;

        public NamedPipeClientContext(Dispatcher dispatcher, IEnumerable<string> serverPipeNames, string serverProcessName, string suffix = null)
        {
            Dispatcher = dispatcher;
            // The pipe-name order produced by Randomize is fixed here and used for every
            // connection attempt and every terminate command of this instance.
            ServerPipeNames = serverPipeNames.Randomize().ToList().AsReadOnly();
            ServerProcessName = serverProcessName;

            // The local entry uses "." as its server name and is marked embedded, so clearing and
            // eviction never remove it and it stays first.
            ServerNameItems = new ObservableCollection<NamedPipeServerNameItem>
                            {new NamedPipeServerNameItem(".", Resources.Local + " (" + Environment.MachineName + ")", true)};
            _selectedServerNameItem = ServerNameItems.First();

            _suffix = suffix;
            _username = UsernameHintText;
            // SystemEvents is static and keeps a reference to this handler; Cleanup removes it so
            // the instance is not kept alive.
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
        }

        public override void Cleanup()
        {
            // Errors while unhooking or disconnecting are swallowed so that base.Cleanup still
            // runs.
            try
            {
                SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
                if (IsPipeConnected)
                {
                    Pipe?.Disconnect();
                }
            }
            catch
            {
            }
            base.Cleanup();
        }

        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                // After the machine wakes, a new connection is attempted; ConnectToServer returns
                // at once if its preconditions fail.
                case PowerModes.Resume:
                    ConnectToServer();
                    break;
                // The pipe is disconnected before the machine sleeps; a mode other than the three
                // listed throws.
                case PowerModes.Suspend:
                    DisconnectFromServer();
                    break;
                case PowerModes.StatusChange:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public Dispatcher Dispatcher { get; }

        public ReadOnlyCollection<string> ServerPipeNames { get; }

        public string SuccessfulServerPipeName { get; private set; }

        public string ServerProcessName { get; }

        public NamedPipeClient Pipe { get; private set; }

        /// <summary>
        /// Counts as connected only when both the client and its stream exist and the stream
        /// reports a connection.
        /// </summary>
        public bool IsPipeConnected => Pipe?.Stream?.IsConnected == true;

        public ObservableCollection<NamedPipeServerNameItem> ServerNameItems { get; }

        public event EventHandler ServerNameChanged;

        public NamedPipeServerNameItem SelectedServerNameItem
        {
            // If the backing field was never set, the getter falls back to the first (local) entry
            // and stores it.
            get => _selectedServerNameItem ?? (_selectedServerNameItem = ServerNameItems.First());
            set
            {
                // The dependent properties and ServerNameChanged are raised even when the value
                // did not change, because the result of Set is not checked.
                Set(() => SelectedServerNameItem, ref _selectedServerNameItem, value);
                RaisePropertyChanged(() => ServerName);
                RaisePropertyChanged(() => ConnectToServerVisibility);
                RaisePropertyChanged(() => LocationHeader);

                ServerNameChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only "." and the exact machine name count as local here; this comparison is
        /// case-sensitive, unlike the ones in AddServerNames and SetServerName.
        /// </summary>
        public bool IsRemote => SelectedServerNameItem.ServerName != "." && SelectedServerNameItem.ServerName != Environment.MachineName;

        public string Username
        {
            get => _username;
            set => Set(() => Username, ref _username, value);
        }

        public string UsernameHintText
        {
            get
            {
                // Any exception while reading the environment falls through to an empty hint.
                try
                {
                    return string.IsNullOrWhiteSpace(Environment.UserDomainName)
                        ? Environment.UserName.ToLower()
                        : Environment.UserDomainName.ToLower() + "\\" + Environment.UserName.ToLower();
                }
                catch
                {
                }
                return string.Empty;
            }
        }

        public string Password
        {
            get => _password;
            set => Set(() => Password, ref _password, value);
        }

        private void PasswordChanged(RoutedEventArgs args)
        {
            // The command parameter's Source must be the PasswordBox, because the password is read
            // from the control itself.
            Password = ((PasswordBox) args.Source).Password;
        }

        public RelayCommand<RoutedEventArgs> PasswordChangedCommand => _passwordChangedCommand ?? (_passwordChangedCommand = new RelayCommand<RoutedEventArgs>(PasswordChanged));

        /// <summary>
        /// When set, ShowConnectionErrorMessage is called once a connection attempt gives up.
        /// </summary>
        public bool IsShowingConnectionErrorMessage { get; set; }

        public void AddServerNames(IEnumerable<NamedPipeServerNameItem> items)
        {
            foreach (NamedPipeServerNameItem item in items)
            {
                // An item is skipped if its name is already listed (case-insensitive, via ToLower
                // and an ordinal compare), or if it is "." or this machine's name. This method
                // evicts nothing, so the list can grow past MaximumServerNameCount.
                if (!ServerNameItems.Any(i => (string.CompareOrdinal(i.ServerName.ToLower(), item.ServerName.ToLower()) == 0)) && item.ServerName != "." &&
                    (string.CompareOrdinal(item.ServerName.ToLower(), Environment.MachineName.ToLower()) != 0))
                {
                    ServerNameItems.Add(item);
                }
            }
        }

        private NamedPipeServerNameItem GetOldestServerNameItem()
        {
            // Embedded entries are excluded, so the result is null when only the local entry
            // exists.
            return ServerNameItems
                .Where(i => !i.IsEmbedded)
                .OrderBy(i => i.Timestamp)
                .FirstOrDefault();
        }

        public event EventHandler ServerNamesChanged;

        private void SetServerName(string serverName)
        {
            // A blank name, ".", or this machine's name (case-insensitive) selects the local entry
            // instead of adding a new one.
            if (string.IsNullOrWhiteSpace(serverName) || (serverName == ".") ||
                string.Equals(serverName, Environment.MachineName, StringComparison.CurrentCultureIgnoreCase))
            {
                SelectedServerNameItem = ServerNameItems.First();
                return;
            }

            // An existing entry is reused when the text matches either its server name or its
            // display name, ignoring case.
            NamedPipeServerNameItem item = ServerNameItems.FirstOrDefault(i => (i.ServerName.ToLower().Equals(serverName.ToLower()) || i.DisplayName.ToLower().Equals(serverName.ToLower())));
            if (item != null)
            {
                SelectedServerNameItem = item;
                return;
            }

            // Example: with ten entries (local plus nine), the remote one with the oldest
            // Timestamp is removed, leaving nine; the new one then brings the count back to ten.
            if (ServerNameItems.Count >= MaximumServerNameCount)
            {
                NamedPipeServerNameItem oldestItem = GetOldestServerNameItem();
                if (oldestItem != null)
                {
                    ServerNameItems.Remove(oldestItem);
                }
            }

            // A typed name is used as both the server name and the display name, and it is not
            // embedded.
            item = new NamedPipeServerNameItem(serverName, serverName, false);
            ServerNameItems.Add(item);
            ServerNamesChanged?.Invoke(this, EventArgs.Empty);
            // The list now holds at least one non-embedded entry, so Clear may become available.
            ClearServerNamesCommand.RaiseCanExecuteChanged();

            SelectedServerNameItem = item;
        }

        public string ServerName
        {
            get => _selectedServerNameItem?.DisplayName ?? "";
            set
            {
                // The selected server cannot change while a pipe is connected; the assignment is
                // silently ignored.
                if (IsPipeConnected)
                {
                    return;
                }
                SetServerName(value);
                RaisePropertyChanged(() => LocationHeader);
            }
        }

        public string ApplicationName=> Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;

        /// <summary>
        /// The header names the display name of the selected entry, or uses the local text when the
        /// server name is ".".
        /// </summary>
        public string LocationHeader => _selectedServerNameItem.ServerName == "." ? Resources.MaterialLibraryOnLocal : Resources.MaterialLibraryOn + " " + ServerName;

        public ObservableCollection<NamedPipeEvent> PipeEvents { get; set; }

        /// <summary>
        /// The connect control is hidden when no server name is set or a pipe is already connected.
        /// </summary>
        public Visibility ConnectToServerVisibility => string.IsNullOrWhiteSpace(SelectedServerNameItem.ServerName) || IsPipeConnected ? Visibility.Collapsed : Visibility.Visible;

        public Visibility DisconnectFromServerVisibility => IsPipeConnected ? Visibility.Visible : Visibility.Collapsed;

        public string ConnectionStatus
        {
            get => string.IsNullOrWhiteSpace(ServerName) ? Resources.NoServerInformation : _connectionStatus;
            set => Set(() => ConnectionStatus, ref _connectionStatus, value);
        }

        /// <summary>
        /// With a live client stream, this mirrors the stream's connection flag. Without a stream,
        /// the name is read-only in every state except Disconnected.
        /// </summary>
        public bool IsServerNameReadOnly => Pipe?.Stream?.IsConnected ?? ConnectionState != ServerConnectionState.Disconnected;

        private void ClearServerNames()
        {
            if (!CanClearServerNames())
            {
                return;
            }

            // Nothing is removed unless the user confirms.
            if (UniformMessageBox.ShowConfirmation(Properties.Resources.ClearAllServerNamesConfirmation, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            // The matching entries are copied with ToList first, because removing from an
            // ObservableCollection while enumerating it would throw.
            foreach (NamedPipeServerNameItem item in ServerNameItems.Where(i => !i.IsEmbedded).ToList())
            {
                ServerNameItems.Remove(item);
            }
            // The selection moves to the local entry, since the selected item may just have been
            // removed.
            SelectedServerNameItem = ServerNameItems.First();

            ServerNamesChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool CanClearServerNames()
        {
            return ServerNameItems.Count(i => (!i.IsEmbedded)) > 0;
        }

        public RelayCommand ClearServerNamesCommand => _clearServerNamesCommand ?? (_clearServerNamesCommand = new RelayCommand(ClearServerNames, CanClearServerNames));

        public ServerConnectionState ConnectionState
        {
            get => _connectionState;
            private set
            {
                // The status text is set after Set; FailingConnection keeps the countdown text
                // that _serverStarter_ConnectionFailed writes just before switching to that state.
                Set(() => ConnectionState, ref _connectionState, value);

                switch (value)
                {
                    case ServerConnectionState.Disconnected:
                        ConnectionStatus = Presentation.Core.Properties.Resources.Disconnected;
                        break;
                    case ServerConnectionState.Connecting:
                        ConnectionStatus = Presentation.Core.Properties.Resources.Connecting;
                        break;
                    case ServerConnectionState.Connected:
                        ConnectionStatus = Presentation.Core.Properties.Resources.Connected;
                        break;
                    case ServerConnectionState.FailingConnection:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }

                // Every property derived from the state is refreshed, and the commands re-evaluate
                // whether they can execute.
                RaisePropertyChanged(() => ConnectToServerVisibility);
                RaisePropertyChanged(() => DisconnectFromServerVisibility);
                RaisePropertyChanged(() => IsServerNameReadOnly);

                RaisePropertyChanged(() => ImageName);
                RaisePropertyChanged(() => ConnectionTitle);
                RaisePropertyChanged(() => ConnectionDescription);

                ToggleConnectionCommand.RaiseCanExecuteChanged();
                DiscoverServerCommand.RaiseCanExecuteChanged();
            }
        }

        private void DiscoverServer()
        {
            // The dialog receives the current credentials and the pipe names to probe; a blank
            // result means it was cancelled.
            string serverName = NamedPipeDiscoverDialog.ShowDialog(_username, _password, ServerPipeNames);
            if (string.IsNullOrWhiteSpace(serverName))
            {
                return;
            }
            // Picking the server that is already connected only shows a notice and leaves the
            // connection alone.
            if ((SelectedServerNameItem != null) && SelectedServerNameItem.ServerName.ToLower().Equals(serverName.ToLower()) && IsPipeConnected)
            {
                UniformMessageBox.ShowInformation(Properties.Resources.AlreadyConnectedToMLServer);
                return;
            }
            // A running attempt is abandoned and the state reset, because CanConnectToServer would
            // otherwise refuse the new connection.
            if ((ConnectionState == ServerConnectionState.FailingConnection) || (ConnectionState == ServerConnectionState.Connecting))
            {
                CleanupServerStarter();
                ConnectionState = ServerConnectionState.Disconnected;
            }
            // Any current pipe is disconnected before the name is set, because the ServerName
            // setter ignores changes while connected.
            DisconnectFromServer();
            ServerName = serverName;
            ConnectToServer();
        }

        private static bool CanDiscoverServer()
        {
            return true;
        }

        public RelayCommand DiscoverServerCommand => _discoverServerCommand ?? (_discoverServerCommand = new RelayCommand(DiscoverServer, CanDiscoverServer));

        private void UnregisterPipeEvents(NamedPipeClient pipe)
        {
            // Called with the previous Pipe, which is null before the first connection.
            if (pipe == null)
            {
                return;
            }
            pipe.ConnectionBroken -= Pipe_ConnectionBroken;
            pipe.DisconnectionRequested -= Pipe_DisconnectionRequested;
            pipe.Disconnected -= Pipe_Disconnected;
            pipe.ReconnectionRequested -= Pipe_ReconnectionRequested;
            pipe.Pinged -= Pipe_Pinged;
        }

        public event EventHandler ConnectionBroken;

        private void OnPipeConnectionBroken(NamedPipeClient pipe)
        {
            try
            {
                // The stream is disposed first, with any error ignored, since a broken stream may
                // already be unusable.
                pipe.Stream?.Dispose();
            }
            catch
            {
            }

            // Subscribers get Disconnected with true here, and with false from OnPipeDisconnected
            // for an orderly disconnect.
            Disconnected?.Invoke(this, new NamedPipeDisconnectedEventArgs(true));
            UnregisterPipeEvents(pipe);

            ConnectionState = ServerConnectionState.Disconnected;
            ConnectionBroken?.Invoke(this, EventArgs.Empty);

            // Standby is cleared because a broken connection cannot be resumed as standby.
            IsStandby = false;
        }

        private void Pipe_ConnectionBroken(object sender, NamedPipeDataEventArgs e)
        {
            var pipe = (NamedPipeClient)sender;
            // The handling runs synchronously on the dispatcher thread, because it changes bound
            // properties and raises UI events.
            Dispatcher.Invoke(() => { OnPipeConnectionBroken(pipe); });
        }

        private static void Pipe_DisconnectionRequested(object sender, NamedPipeDataEventArgs e)
        {
            var pipe = (NamedPipeClient)sender;
            // The disconnect is carried out at once on the requesting pipe; no state changes here,
            // as the Disconnected event follows from the pipe.
            pipe.Disconnect(false);
        }

        public event EventHandler<NamedPipeDisconnectedEventArgs> Disconnected;

        private void OnPipeDisconnected(NamedPipeClient pipe)
        {
            Disconnected?.Invoke(this, new NamedPipeDisconnectedEventArgs(false));
            UnregisterPipeEvents(pipe);

            // In standby, ConnectionState is left unchanged, so the UI keeps showing the
            // connection while the pipe is down.
            if (IsStandby)
            {
                return;
            }

            ConnectionState = ServerConnectionState.Disconnected;
        }

        private void Pipe_Disconnected(object sender, NamedPipeDataEventArgs e)
        {
            var pipe = (NamedPipeClient)sender;
            Dispatcher.Invoke(() => { OnPipeDisconnected(pipe); });
        }

        private void OnReconnectionTimerCallback(object sender, EventArgs e)
        {
            // The timer stops itself, so it fires only once.
            var dispatcherTimer = (DispatcherTimer)sender;
            dispatcherTimer.Stop();
            ConnectToServer();
        }

        private void StartReconnectionTimer(int waitTime)
        {
            // This DispatcherTimer constructor already starts the timer and attaches the callback;
            // the callback runs on the dispatcher thread.
            var dispatcherTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(waitTime), DispatcherPriority.Normal, OnReconnectionTimerCallback, Dispatcher);
            dispatcherTimer.Start();
        }

        private void Pipe_ReconnectionRequested(object sender, NamedPipeReconnectionEventArgs e)
        {
            var pipe = (NamedPipeClient)sender;
            // The pipe is first handled as an ordinary disconnect on the dispatcher, then a
            // reconnect is scheduled after the wait time the pipe asked for.
            Dispatcher.Invoke(() => { OnPipeDisconnected(pipe); });
            StartReconnectionTimer(e.WaitTime);
        }

        private void Pipe_Pinged(object sender, NamedPipeDataEventArgs e)
        {
            var pipe = (NamedPipeClient)sender;
            // A "Ping" is written back on the dispatcher thread; the returned task is not awaited.
            Dispatcher.Invoke(() => pipe.WriteAsync("Ping"));
        }

        public event EventHandler<NamedPipeClientEventArgs> Connected;

        private void StartAndConnectPipe(NamedPipeClientServerInformation serverInformation)
        {
            // Handlers are removed from the previous client so that its events no longer reach
            // this context.
            UnregisterPipeEvents(Pipe);
            Task.Factory.StartNew(() =>
            {
                // The client is created and started on a worker task, so a slow Start does not
                // block the UI thread.
                var pipe = new NamedPipeClient(serverInformation, 6000);
                pipe.ConnectionBroken += Pipe_ConnectionBroken;
                pipe.DisconnectionRequested += Pipe_DisconnectionRequested;
                pipe.Disconnected += Pipe_Disconnected;
                pipe.ReconnectionRequested += Pipe_ReconnectionRequested;
                pipe.Pinged += Pipe_Pinged;
                if (!pipe.Start())
                {
                    // On failure, the new client's handlers are removed, the state returns to
                    // Disconnected and an error is shown, all on the dispatcher.
                    Dispatcher.BeginInvoke(new Action(() =>
                                         {
                                             UnregisterPipeEvents(pipe);
                                             ConnectionState = ServerConnectionState.Disconnected;
                                             UniformMessageBox.ShowError(Properties.Resources.FailedConnectingToServer);
                                         })
                                     );
                    return;
                }

                Dispatcher.BeginInvoke(new Action(() =>
                                     {
                                         // Pipe is only replaced on the dispatcher thread, once
                                         // Start has succeeded.
                                         Pipe = pipe;
                                         // During a standby resume, ConnectToServer has already
                                         // cleared IsStandby, so this also sets Connected in that
                                         // case.
                                         if (!IsStandby)
                                         {
                                             ConnectionState = ServerConnectionState.Connected;
                                         }
                                         RaisePropertyChanged(() => ServerName);
                                         Connected?.Invoke(this, new NamedPipeClientEventArgs(pipe));

                                         // After a remote connection comes up, the
                                         // backup-and-terminate command is sent to the first local
                                         // pipe name that accepts a connection.
                                         if (!serverInformation.IsLocalConnection)
                                         {
                                             TerminateServer("BackupAndTerminateHostProcess");
                                         }
                                     })
                                     );
            }
            );
        }

        private void CleanupServerStarter()
        {
            // The stopwatch is stopped even when no starter exists; _pipeNameIndex is left as it
            // is.
            _serverStarterTimer?.Stop();
            if (_serverStarter == null)
            {
                return;
            }
            _serverStarter.ConnectionFailed -= _serverStarter_ConnectionFailed;
            _serverStarter.ConnectionSuccessful -= _serverStarter_ConnectionSuccessful;
            _serverStarter = null;
        }

        private void _serverStarter_ConnectionSuccessful(object sender, EventArgs e)
        {
            // The index still points at the name whose attempt succeeded, so it is recorded before
            // cleanup.
            SuccessfulServerPipeName = ServerPipeNames[_pipeNameIndex];
            CleanupServerStarter();

            // The pipe is opened against the selected server's name; both null arguments are
            // passed through unchanged.
            var serverInformation = NamedPipeClientServerInformation.GetCurrentProcessInformation(SelectedServerNameItem.ServerName, null, null, _suffix);
            StartAndConnectPipe(serverInformation);
        }

        public event EventHandler<NewServerResultsEventArgs> ConnectionFailed;

        private static bool IsServerStarterReconnecting(NewServerResultsData data)
        {
            // Missing data counts as retryable, so attempts continue until the time limit.
            if (data == null)
            {
                return true;
            }
            switch (data.Result)
            {
                // Success, FailedSendingInformation and Incompatibility end the attempt; Exception
                // and any other result keep retrying.
                case NewServerResult.Success:
                    return false;
                case NewServerResult.FailedSendingInformation:
                    return false;
                case NewServerResult.Incompatibility:
                    return false;
                case NewServerResult.Exception:
                    return true;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Nothing is shown without result data. The active window is used as the owner, or else
        /// the last window whose type name starts with "Quaneren.".
        /// </summary>
        private static void ShowConnectionErrorMessage(NewServerResultsEventArgs e)
        {
            if (e.Data == null)
            {
                return;
            }

            var parentWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            if (parentWindow == null)
            {
                parentWindow = Application.Current.Windows.OfType<Window>().LastOrDefault(w => w.GetType().FullName?.StartsWith("Quaneren.") == true);
            }

            // Success shows nothing, and an unknown result throws instead of being silently
            // ignored.
            switch (e.Data.Result)
            {
                case NewServerResult.FailedSendingInformation:
                    UniformMessageBox.ShowError(parentWindow, Resources.ClientFailedSendingInformation);
                    break;
                case NewServerResult.Incompatibility:
                    UniformMessageBox.ShowError(parentWindow, Resources.ClientAndServerIncompatible);
                    break;
                case NewServerResult.Exception:
                    // The exception's own message is preferred when one was captured.
                    UniformMessageBox.ShowError(parentWindow, e.Exception != null ? e.Exception.Message : Resources.FailedConnectingToServer);
                    break;
                case NewServerResult.Success:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void _serverStarter_ConnectionFailed(object sender, NewServerResultsEventArgs e)
        {
            // Elapsed.Seconds is the whole-seconds part of the elapsed time; for example, at 12.4
            // s the text shows 30 - 12 = 18 seconds left.
            ConnectionStatus = string.Format(Presentation.Core.Properties.Resources.ConnectingNSecondsLeft, MaximumServerStarterSeconds - _serverStarterTimer.Elapsed.Seconds);
            // Only the first failure moves Connecting to FailingConnection; later failures keep
            // that state.
            if (ConnectionState == ServerConnectionState.Connecting)
            {
                ConnectionState = ServerConnectionState.FailingConnection;
            }

            // The attempt stops at the first final result, or once 30 seconds have passed,
            // whichever comes first.
            if (!IsServerStarterReconnecting(e.Data) || (_serverStarterTimer.Elapsed.TotalSeconds >= MaximumServerStarterSeconds))
            {
                CleanupServerStarter();
                if (IsShowingConnectionErrorMessage)
                {
                    ShowConnectionErrorMessage(e);
                }

                // The state is reset before ConnectionFailed is raised, so subscribers already see
                // Disconnected.
                ConnectionState = ServerConnectionState.Disconnected;
                ConnectionFailed?.Invoke(this, e);
                return;
            }

            // With three names, failures walk through indices 0, 1 and 2, then go to the timed
            // retry below, which starts again at 0.
            if (++_pipeNameIndex < ServerPipeNames.Count)
            {
                _serverStarter.Connect(ServerPipeNames[_pipeNameIndex]);
                return;
            }
            else
            {
                // After a pause of 1000 ms, the cycle restarts at the first name. The
                // null-conditional call covers a cancel during the pause, since
                // CleanupServerStarter clears the starter.
                new DispatcherTimer(TimeSpan.FromMilliseconds(ReconnectionWaitMilliseconds), DispatcherPriority.Normal, (s, _) =>
                {
                    ((DispatcherTimer) s).Stop();
                    _pipeNameIndex = 0;
                    _serverStarter?.Connect(ServerPipeNames[_pipeNameIndex]);
                }, Dispatcher);
            }
        }

        public void TerminateServerProcess()
        {
            // The terminate command is only sent when at least one process with the server's name
            // is running.
            Process[] processes = Process.GetProcessesByName(ServerProcessName);
            if (processes.Length == 0)
            {
                return;
            }
            TerminateServer();
            // Each process gets up to 5000 ms to exit after the command and is killed if it is
            // still running.
            foreach (Process p in processes)
            {
                if (p.WaitForExit(5000))
                {
                    continue;
                }
                p.Kill();
            }
        }

        private void CheckLocalServerRequirement()
        {
            // Only a local server is started; a remote server, or no configured process name,
            // needs nothing here.
            if (string.IsNullOrWhiteSpace(ServerProcessName) || IsRemote)
            {
                return;
            }

            var processes = Process.GetProcessesByName(ServerProcessName);
            if (processes.Length == 1)
            {
                return;
            }

            // With more than one instance, every process except the first in the returned array is
            // killed.
            if (processes.Length > 1)
            {
                processes.Skip(1).ForEach(p => p.Kill());
                return;
            }

            Assembly localAssembly = Assembly.GetEntryAssembly();
            if (localAssembly == null)
            {
                return;
            }
            // The server executable is looked for next to the entry assembly; if it is missing,
            // nothing is started.
            string localFolder = new FileInfo(localAssembly.Location).Directory?.FullName ?? string.Empty;
            if (string.IsNullOrWhiteSpace(localFolder))
            {
                return;
            }
            string serverProcessFilename = Path.Combine(localFolder, ServerProcessName + ".exe");
            if (!File.Exists(serverProcessFilename))
            {
                return;
            }

            try
            {
                var p = new Process
                {
                    StartInfo =
                    {
                        FileName = serverProcessFilename,
                        UseShellExecute = true
                    }
                };
                p.Start();
            }
            catch (Exception ex)
            {
                // A launch failure is shown to the user and does not stop the connection attempt.
                MessageBox.Show(ex.Message);
            }
        }

        private bool HasMappedNetworkDrive()
        {
            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                // Only network drives that are ready are checked; their mapping details come from
                // the user's registry entry for that drive letter.
                if (driveInfo.DriveType != DriveType.Network || !driveInfo.IsReady)
                {
                    continue;
                }

                RegistryKey driveKey = Registry.CurrentUser.OpenSubKey("Network\\\\" + driveInfo.Name.ToLower()[0]);
                if (driveKey == null)
                {
                    continue;
                }

                string remotePath = driveKey.GetValue("RemotePath") as string;
                if (string.IsNullOrWhiteSpace(remotePath))
                {
                    continue;
                }

                // Both the remote path and the user name must be recorded; an entry without either
                // is skipped.
                string userName = driveKey.GetValue("UserName") as string;
                if (string.IsNullOrWhiteSpace(userName))
                {
                    continue;
                }

                string serverMaterialLibraryPath = @"\\" + _selectedServerNameItem.DisplayName + @"\CallabexMatLibServer" + @"\";
                // A drive counts as already mapped only if it points at the selected server's
                // share and was mapped for the same user, both compared ignoring case.
                if (string.Equals(remotePath, serverMaterialLibraryPath, StringComparison.CurrentCultureIgnoreCase) && string.Equals(userName, _username, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        private static string GetAvailableDriveLetter()
        {
            // Drive names such as "C:\" become "c" before the free letters are looked for.
            List<string> takenDriveLetters = DriveInfo.GetDrives().Select(d => d.Name.Replace(@":\", string.Empty).ToLower()).ToList();

            // The range starts at 100 ('d') and takes 'z' - 'd' + 1 = 23 characters, up to 'z'. If
            // c, d and e are taken, "f" is returned.
            foreach (var c in Enumerable.Range(100, 'z' - 'd' + 1).Select(i => ((char)i).ToString()).ToArray())
            {
                if (!takenDriveLetters.Contains(c))
                {
                    return c;
                }
            }

            // When every letter from d to z is taken, "z" is returned anyway.
            return "z";
        }

        private static string QuoteArgument(string value)
        {
            // An empty or null value becomes an empty quoted pair.
            if (string.IsNullOrEmpty(value))
            {
                return "\"\"";
            }
            // Uses Windows command-line quoting. Backslashes before a quote are doubled and the
            // quote is escaped, so a"b becomes "a\"b".
            string escaped = Regex.Replace(value, "(\\\\*)\"", "$1$1\\\"");
            // Trailing backslashes are doubled so the closing quote stays a quote; for example,
            // dir\ becomes "dir\\".
            escaped = Regex.Replace(escaped, "(\\\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Sequential Unicode layout matches the field order of the Win32 NETRESOURCE structure. As
        /// a class, it is passed to the native call by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NetResource
        {
            public int Scope;
            public int Type;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);

        /// <summary>
        /// Maps the server's shared folder with the entered credentials as a persistent drive
        /// (type 1, a disk; flag 1 keeps it in the user's profile). The password is handed to the
        /// system, not put on a command line. The mapping is not waited on.
        /// </summary>
        private void MapNetworkDrive()
        {
            var resource = new NetResource
            {
                Type = 1,
                LocalName = GetAvailableDriveLetter() + ":",
                RemoteName = @"\\" + SelectedServerNameItem.ServerName + @"\" + MaterialLibrarySharedFolderName + @"\"
            };
            // Username and Password are copied into locals, so later edits do not change what the
            // background call uses.
            string username = Username;
            string password = Password;
            Task.Run(() => WNetAddConnection2(resource, password, username, 1));
        }

        public void ConnectToServer()
        {
            // Returns without doing anything if there is no server name, a stream is still
            // connected, or the state is neither the enum's zero value nor a standby resume.
            if (!CanConnectToServer())
            {
                return;
            }

            CheckLocalServerRequirement();
            // A standby resume skips the Connecting state, so the UI keeps showing the connection
            // while it is re-established.
            if (!IsStandby)
            {
                ConnectionState = ServerConnectionState.Connecting;
            }
            else
            {
                IsStandby = false;
            }

            // Connecting stamps the entry, which makes it the newest and keeps it from being
            // evicted first by SetServerName.
            SelectedServerNameItem.Timestamp = DateTime.Now;
            // A drive is mapped only for a remote server with both credentials filled in, and only
            // when no matching mapping already exists.
            if (!string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password) &&
                IsRemote && !HasMappedNetworkDrive())
            {
                MapNetworkDrive();
            }

            _pipeNameIndex = 0;
            _serverStarterTimer = Stopwatch.StartNew();
            _serverStarter = new ServerStarter(SelectedServerNameItem.ServerName, Dispatcher, ApplicationName, _suffix);
            _serverStarter.ConnectionSuccessful += _serverStarter_ConnectionSuccessful;
            _serverStarter.ConnectionFailed += _serverStarter_ConnectionFailed;
            // ServerPipeNames must contain at least one name, because the first attempt indexes it
            // directly.
            _serverStarter.Connect(ServerPipeNames[_pipeNameIndex]);
        }

        private bool CanConnectToServer()
        {
            return (!string.IsNullOrWhiteSpace(SelectedServerNameItem.ServerName) &&
                    (Pipe?.Stream == null || Pipe.Stream.IsConnected == false) && (ConnectionState == 0 || IsStandby));
        }

        public void DisconnectFromServer()
        {
            if (!CanDisconnectFromServerCommand())
            {
                return;
            }
            // The state change follows from the pipe's Disconnected event, not from this call.
            Pipe?.Disconnect();
        }

        public bool CanDisconnectFromServerCommand()
        {
            return IsPipeConnected;
        }

        public bool IsStandby { get; private set; }

        public void EnterStandby()
        {
            // Standby only applies to a live pipe. IsStandby is set before the disconnect, so
            // OnPipeDisconnected leaves the state untouched.
            if (!IsPipeConnected)
            {
                return;
            }
            IsStandby = true;
            DisconnectFromServer();
        }

        public void ExitStandby()
        {
            if (!IsStandby)
            {
                return;
            }
            // ConnectToServer lets a standby resume through and clears IsStandby.
            ConnectToServer();
        }

        public string DiscoverTitle
        {
            get => _discoverTitle;
            set => Set(() => DiscoverTitle, ref _discoverTitle, value);
        }

        public string DiscoverDescription
        {
            get => _discoverDescription;
            set => Set(() => DiscoverDescription, ref _discoverDescription, value);
        }

        public string ImageName
        {
            get
            {
                // Every state except Disconnected shows the cancel image, because the same button
                // then stops an attempt or a connection.
                switch (ConnectionState)
                {
                    case ServerConnectionState.Disconnected:
                        return "Connect";
                    case ServerConnectionState.Connecting:
                        return "Cancel";
                    case ServerConnectionState.Connected:
                        return "Cancel";
                    case ServerConnectionState.FailingConnection:
                        return "Cancel";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public int ImageWidth => 32;

        public int ImageHeight => 32;

        public string ConnectTitle
        {
            get => _connectTitle;
            set => Set(() => ConnectTitle, ref _connectTitle, value);
        }

        public string ConnectDescription
        {
            get => _connectDescription;
            set => Set(() => ConnectDescription, ref _connectDescription, value);
        }

        public string DisconnectTitle
        {
            get => _disconnectTitle;
            set => Set(() => DisconnectTitle, ref _disconnectTitle, value);
        }

        public string DisconnectDescription
        {
            get => _disconnectDescription;
            set => Set(() => DisconnectDescription, ref _disconnectDescription, value);
        }

        public string CancelConnectingDescription
        {
            get => _cancelConnectingDescription;
            set => Set(() => CancelConnectingDescription, ref _cancelConnectingDescription, value);
        }

        public string ConnectionTitle
        {
            get
            {
                // The title follows the button's current action: connect, cancel an attempt, or
                // disconnect.
                switch (ConnectionState)
                {
                    case ServerConnectionState.Disconnected:
                        return ConnectTitle;
                    case ServerConnectionState.Connecting:
                        return Presentation.Core.Properties.Resources.Cancel;
                    case ServerConnectionState.Connected:
                        return DisconnectTitle;
                    case ServerConnectionState.FailingConnection:
                        return Presentation.Core.Properties.Resources.Cancel;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string ConnectionDescription
        {
            get
            {
                switch (ConnectionState)
                {
                    case ServerConnectionState.Disconnected:
                        return ConnectDescription;
                    case ServerConnectionState.Connecting:
                        return CancelConnectingDescription;
                    case ServerConnectionState.Connected:
                        return DisconnectDescription;
                    case ServerConnectionState.FailingConnection:
                        return CancelConnectingDescription;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void ToggleConnection()
        {
            switch (ConnectionState)
            {
                case ServerConnectionState.Disconnected:
                    ConnectToServer();
                    return;
                case ServerConnectionState.Connecting:
                    // Cancelling unhooks the starter so its late results are ignored.
                    // ConnectionFailed is raised with empty result data.
                    CleanupServerStarter();
                    ConnectionState = ServerConnectionState.Disconnected;
                    ConnectionFailed?.Invoke(this, new NewServerResultsEventArgs(new NewServerResultsData()));
                    break;
                case ServerConnectionState.Connected:
                    // In standby no pipe is open, so only the state is reset.
                    if (IsStandby)
                    {
                        ConnectionState = ServerConnectionState.Disconnected;
                        return;
                    }
                    // The state becomes Disconnected later, when the pipe reports the disconnect.
                    DisconnectFromServer();
                    break;
                case ServerConnectionState.FailingConnection:
                    CleanupServerStarter();
                    ConnectionState = ServerConnectionState.Disconnected;
                    ConnectionFailed?.Invoke(this, new NewServerResultsEventArgs(new NewServerResultsData()));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public RelayCommand ToggleConnectionCommand => _toggleConnectionCommand ?? (_toggleConnectionCommand = new RelayCommand(ToggleConnection));

        private void TerminateServer(string command)
        {
            foreach (var pipeName in ServerPipeNames)
            {
                try
                {
                    // Always connects to the local machine, whatever server is selected.
                    var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.None);
                    // If no server listens, Connect throws after 1000 ms; the catch below swallows
                    // that and moves to the next name.
                    pipe.Connect(ReconnectionWaitMilliseconds);
                    if (!pipe.IsConnected)
                    {
                        continue;
                    }

                    NamedPipeIO.Write(pipe, command);
                    pipe.Close();
                    pipe.Dispose();
                    // The command goes to the first pipe name that accepts a connection only.
                    return;
                }
                catch (Exception)
                {
                }
            }
        }

        private void TerminateServer()
        {
            // Sends the plain terminate command, without the backup step.
            TerminateServer("TerminateHostProcess");
        }

        public RelayCommand TerminateServerCommand => _terminateServerCommand ?? ( _terminateServerCommand = new RelayCommand(TerminateServer));

        private void BackupAndTerminateServer()
        {
            TerminateServer("BackupAndTerminateHostProcess");
        }

        public RelayCommand BackupAndTerminateServerCommand => _backupAndTerminateServerCommand ?? (_backupAndTerminateServerCommand = new RelayCommand(BackupAndTerminateServer));

        public RelayCommand EnterStandbyCommand => _enterStandbyCommand ?? (_enterStandbyCommand = new RelayCommand(EnterStandby));

        public RelayCommand ExitStandbyCommand => _exitStandbyCommand ?? (_exitStandbyCommand = new RelayCommand(ExitStandby));
    }
}
