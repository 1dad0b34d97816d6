/*
 * Listens on one spawn pipe per configured name. When a client sends "NewServer" followed by its
 * information as XML, it creates a dedicated NamedPipeServer on the client's own pipe name. That
 * server joins _servers and the observable collection once it raises Connected and leaves them
 * when it raises Disconnected; both changes are queued on the dispatcher. A spawn pipe that
 * disconnects is replaced by a fresh one in the same list slot. An optional background task pings
 * connected servers on each keep-alive interval, and an optional timer disconnects spawn clients
 * that stay connected too long.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Quaneren.Core.Properties;
using Quaneren.Core.Serialization;
using NamedPipeServer = Quaneren.Core.IO.NamedPipeServer;

namespace Quaneren.Core.IO {
    public class ServerCollectionManager {
        /// <summary>
        /// Cancels only the keep-alive loop; Cleanup triggers it.
        /// </summary>
        private readonly CancellationTokenSource _keepAliveCts = new CancellationTokenSource();
        /// <summary>
        /// Listener pipes in PipeNames order; RestartSpawnPipe swaps a replacement into the same
        /// index.
        /// </summary>
        private readonly List<NamedPipeServer>
            _spawnPipes = new List<NamedPipeServer>();
        /// <summary>
        /// Maps each spawn pipe with a connected client to its time-limit timer; entries are made
        /// only when LimitSpawnTime is set.
        /// </summary>
        private readonly Dictionary<NamedPipeServer, DispatcherTimer>
            _spawnTimers = new Dictionary<NamedPipeServer, DispatcherTimer>();
        /// <summary>
        /// Registered servers keyed by the client's ApplicationPipeName, so there is at most one
        /// per name; Servers wraps this same dictionary.
        /// </summary>
        private readonly Dictionary<string, NamedPipeServer> _servers = new Dictionary<string, NamedPipeServer>();
        private readonly ObservableCollection<NamedPipeClientServerInformation>
            _clientInformationCollection = new ObservableCollection<NamedPipeClientServerInformation>();
        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// Milliseconds passed to each server's Reconnect when a host restart is announced.
        /// </summary>
        private const int ClientReconnectWaitTime = 2000;

        /// <summary>
        /// Intervals below one second are raised to one second, so a 0.5 s keep-alive interval
        /// becomes 1 s. With keepAlive set, the ping loop starts at once on a long-running task,
        /// even before Start is called.
        /// </summary>
        public ServerCollectionManager(Dispatcher dispatcher, IEnumerable<string> pipeNames,
            bool keepAlive, TimeSpan keepAliveInterval, bool limitSpawnTime, TimeSpan limitSpawnTimeout) {
            _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            PipeNames = pipeNames.ToList().AsReadOnly();
            KeepAliveInterval = keepAliveInterval.TotalSeconds < 1 ? TimeSpan.FromSeconds(1) : keepAliveInterval;
            LimitSpawnTime = limitSpawnTime;
            LimitSpawnTimeout = limitSpawnTimeout.TotalSeconds < 1 ? TimeSpan.FromSeconds(1) : limitSpawnTimeout;
            // A live read-only view: later changes to _servers show through it.
            Servers = new ReadOnlyDictionary<string, NamedPipeServer>(_servers);
            if (keepAlive)
                Task.Factory.StartNew(
                    KeepAliveTask, null, _keepAliveCts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// Ends only the keep-alive loop; spawn pipes are ended by Stop and registered servers by
        /// DisconnectAll.
        /// </summary>
        public void Cleanup() {
            _keepAliveCts.Cancel();
        }

        public ReadOnlyCollection<string> PipeNames { get; }
        public TimeSpan KeepAliveInterval { get; }
        public bool LimitSpawnTime { get; }
        public TimeSpan LimitSpawnTimeout { get; }
        public string Description { get; set; }
        public ReadOnlyDictionary<string, NamedPipeServer> Servers { get; }

        public IEnumerable<NamedPipeClientServerInformation> ClientInformationCollection =>
            _clientInformationCollection;

        public event EventHandler<ServerRegistrationEventArgs> ServerRegistered;
        public event EventHandler<ServerRegistrationEventArgs> ServerUnregistered;
        public event EventHandler<TerminateHostProcessArgs> TerminateHostProcess;

        public event EventHandler<NamedPipeEventArgs> EventReported;

        private void ReportEvent(NamedPipeEvent pipeEvent) {
            EventReported?.Invoke(this, new NamedPipeEventArgs(pipeEvent));
        }

        private void ReportEvent(string pipeName, string message, string data = null,
            NamedPipeEventDirection direction = NamedPipeEventDirection.None,
            NamedPipeEventIcon icon = NamedPipeEventIcon.Normal) {
            EventReported?.Invoke(this, new NamedPipeEventArgs(pipeName, message, data, direction, icon));
        }

        /// <summary>
        /// Runs on the dispatcher. Dictionary.Add throws if a server with the same
        /// ApplicationPipeName is already registered.
        /// </summary>
        private void RegisterServer(NamedPipeServer pipe) {
            NamedPipeClientServerInformation clientInformation = pipe.ClientServerInformation;
            _servers.Add(clientInformation.ApplicationPipeName, pipe);
            _clientInformationCollection.Add(clientInformation);
            ServerRegistered?.Invoke(this, new ServerRegistrationEventArgs(pipe));
        }

        /// <summary>
        /// Detaches itself so each server object is registered at most once, then queues the
        /// registration on the dispatcher thread.
        /// </summary>
        private void Pipe_Connected(object sender, NamedPipeDataEventArgs e) {
            NamedPipeServer pipe = (NamedPipeServer)sender;
            pipe.Connected -= Pipe_Connected;
            _dispatcher.BeginInvoke((Action<NamedPipeServer>)RegisterServer, pipe);
        }

        /// <summary>
        /// The link is already gone, so the server disconnects without sending a notice.
        /// </summary>
        private static void Server_ConnectionBroken(object sender, NamedPipeDataEventArgs e) {
            NamedPipeServer pipe = (NamedPipeServer)sender;
            pipe.Disconnect(false);
        }

        private static void Server_DisconnectionRequested(object sender, NamedPipeDataEventArgs e) {
            NamedPipeServer pipe = (NamedPipeServer)sender;
            pipe.Disconnect(false);
        }

        /// <summary>
        /// Runs on the dispatcher. Entries that are already missing are reported as warnings rather
        /// than thrown, and ServerUnregistered fires either way.
        /// </summary>
        private void UnregisterServer(NamedPipeServer pipe) {
            if (!_servers.Remove(pipe.ClientServerInformation.ApplicationPipeName)) {
                ReportEvent(pipe.ClientServerInformation.ApplicationPipeName,
                    Quaneren.Core.Properties.Resources.AttemptedToRemoveServer, null,
                    NamedPipeEventDirection.None, NamedPipeEventIcon.Warning);
            }
            if (!_clientInformationCollection.Remove(pipe.ClientServerInformation)) {
                ReportEvent(pipe.ClientServerInformation.ApplicationPipeName,
                    Quaneren.Core.Properties.Resources.AttemptedToRemoveClientInformation, null,
                    NamedPipeEventDirection.None, NamedPipeEventIcon.Warning);
            }
            ServerUnregistered?.Invoke(this, new ServerRegistrationEventArgs(pipe));
            ReportEvent(pipe.ClientServerInformation.ApplicationPipeName,
                Quaneren.Core.Properties.Resources.RemovedServer, null,
                NamedPipeEventDirection.None, NamedPipeEventIcon.Normal);
        }

        /// <summary>
        /// Handlers are detached on the raising thread, while the collection changes are queued on
        /// the dispatcher.
        /// </summary>
        private void Server_Disconnected(object sender, EventArgs e) {
            NamedPipeServer pipe = (NamedPipeServer)sender;
            UnregisterServerEvents(pipe);
            _dispatcher?.BeginInvoke((Action<NamedPipeServer>)UnregisterServer, pipe);
        }

        private void Server_EventReported(object sender, NamedPipeEventArgs e) {
            ReportEvent(e.Event);
        }

        private void Server_Pinged(object sender, NamedPipeDataEventArgs e) {
            NamedPipeServer pipe = (NamedPipeServer)sender;
            _dispatcher.BeginInvoke((Action)pipe.ClientServerInformation.RefreshStatus);
        }

        /// <summary>
        /// Attaches the handlers for a per-client server. Pipe_Connected detaches Connected, and
        /// UnregisterServerEvents detaches the rest.
        /// </summary>
        private NamedPipeServer CreateServer(NamedPipeClientServerInformation clientInformation) {
            NamedPipeServer pipe = new NamedPipeServer(clientInformation);
            pipe.Connected += Pipe_Connected;
            pipe.ConnectionBroken += Server_ConnectionBroken;
            pipe.DisconnectionRequested += Server_DisconnectionRequested;
            pipe.Disconnected += Server_Disconnected;
            pipe.EventReported += Server_EventReported;
            pipe.Pinged += Server_Pinged;
            return pipe;
        }

        private void UnregisterServerEvents(NamedPipeServer pipe) {
            pipe.ConnectionBroken -= Server_ConnectionBroken;
            pipe.DisconnectionRequested -= Server_DisconnectionRequested;
            pipe.Disconnected -= Server_Disconnected;
            pipe.EventReported -= Server_EventReported;
            pipe.Pinged -= Server_Pinged;
        }

        /// <summary>
        /// Handles a "NewServer" request on a spawn pipe. It reads the client's XML, builds the
        /// client information, has any server already registered under that pipe name disconnect,
        /// then starts the new server. Each checked outcome writes its own NewServerResult back
        /// before returning.
        /// </summary>
        private void NewServer(NamedPipeServer pipe) {
            string data = pipe.ReadString();
            if (string.IsNullOrWhiteSpace(data)) {
                ReportEvent(pipe.PipeName, Quaneren.Core.Properties.Resources.FailedToReadClientInformation);
                pipe.Write(new NewServerResultsData(NewServerResult.MissingClientInformation));
                return;
            }
            // Malformed XML throws here, before any result is written to the client.
            XDocument xml = XDocument.Parse(data);
            NamedPipeClientServerInformation clientInformation = NamedPipeClientServerInformationXml.ObjectBuilder
                .BuildObject(xml.Root, 1, () => null, new AtomicErrorRecord());
            if (clientInformation == null) {
                ReportEvent(pipe.PipeName,
                    Quaneren.Core.Properties.Resources.FailedToDeserializeClientInformation, data);
                pipe.Write(new NewServerResultsData(NewServerResult.InvalidClientInformation));
                return;
            }
            ReportEvent(pipe.PipeName,
                string.Format(Quaneren.Core.Properties.Resources.CreatedNewServerPipe,
                    clientInformation.ApplicationPipeName), data);
            // Runs synchronously on the dispatcher so the check sees current registrations. An
            // existing server with the same name is told to disconnect; its entry is not removed
            // here.
            _dispatcher.Invoke(() => {
                if (!_servers.ContainsKey(clientInformation.ApplicationPipeName)) return;
                _servers[clientInformation.ApplicationPipeName].Disconnect();
                ReportEvent(pipe.PipeName,
                    string.Format(Quaneren.Core.Properties.Resources.ServerAlreadyExistsForPipe,
                        clientInformation.ApplicationPipeName), null,
                    NamedPipeEventDirection.None, NamedPipeEventIcon.Warning);
            });
            // The new server is added to _servers only later, when it raises Connected.
            NamedPipeServer serverPipe = CreateServer(clientInformation);
            if (!serverPipe.Start()) {
                UnregisterServerEvents(serverPipe);
                pipe.Write(new NewServerResultsData(NewServerResult.Unknown));
                return;
            }
            pipe.Write(new NewServerResultsData(NewServerResult.Success));
        }

        private void SendDescription(NamedPipeServer pipe) {
            // A missing or whitespace Description is sent as a placeholder from the resources.
            string description = string.IsNullOrWhiteSpace(Description)
                ? Quaneren.Core.Properties.Resources.EmptyInBrackets
                : Description;
            pipe.Write(description);
        }

        public event EventHandler HostProcessRestartBeginning;
        public event EventHandler HostProcessRestartEnding;

        /// <summary>
        /// Handles "RestartingHostProcess". It drops every spawn pipe without notice, then asks
        /// each registered server to reconnect, with the beginning and ending events raised around
        /// the reconnects.
        /// </summary>
        private void PrepareForHostProcessRestart() {
            _spawnPipes.ForEach(p => {
                p.Disconnect(false);
            });
            _spawnPipes.Clear();
            EventHandler beginningEvent = HostProcessRestartBeginning;
            if (beginningEvent != null) beginningEvent(this, EventArgs.Empty);
            // Loops over a copy so that changes to _servers during Reconnect do not disturb the
            // loop.
            List<NamedPipeServer> servers = Servers.Select(p => p.Value).ToList();
            for (int index = 0; index < servers.Count; index++) {
                servers[index].Reconnect(ClientReconnectWaitTime);
            }
            EventHandler endingEvent = HostProcessRestartEnding;
            if (endingEvent != null) endingEvent(this, EventArgs.Empty);
        }

        private void SpawnPipe_EventReported(object sender, NamedPipeEventArgs e) {
            ReportEvent(e.Event);
        }

        /// <summary>
        /// Acts once per timer: the timer is stopped first, then the pipe mapped to it is looked
        /// up, removed from _spawnTimers and disconnected without notice.
        /// </summary>
        private void SpawnTimeExceeded(object sender, EventArgs e) {
            DispatcherTimer timer = (DispatcherTimer)sender;
            timer.Stop();
            NamedPipeServer pipe = _spawnTimers.FirstOrDefault(p => p.Value.References(timer)).Key;
            // No pipe is found when its entry was already removed, for example by a disconnection
            // that came first.
            if (pipe == null) return;
            _spawnTimers.Remove(pipe);
            ReportEvent(pipe.PipeName,
                "A client connected but exceeded time allotted for exchanging data.",
                pipe.ConnectionGuid.ToString(),
                NamedPipeEventDirection.None, NamedPipeEventIcon.Warning);
            pipe.Disconnect(false);
        }

        /// <summary>
        /// Each connection starts a fresh timer, and any earlier timer for the same pipe is stopped
        /// first. The timer stops only on disconnection, so the whole exchange must fit in
        /// LimitSpawnTimeout, which is at least 1 s.
        /// </summary>
        private void SpawnPipe_Connected(object sender, NamedPipeDataEventArgs e) {
            if (!LimitSpawnTime) return;
            NamedPipeServer pipe = (NamedPipeServer)sender;
            if (_spawnTimers.TryGetValue(pipe, out DispatcherTimer timer)) {
                timer.Stop();
            }
            // This DispatcherTimer constructor starts the timer. It runs on the application's
            // dispatcher, not on _dispatcher.
            _spawnTimers[pipe] = new DispatcherTimer(LimitSpawnTimeout, DispatcherPriority.Normal, SpawnTimeExceeded, Application.Current.Dispatcher);
        }

        private void SpawnPipe_DataReceived(object sender, NamedPipeDataEventArgs e) {
            NamedPipeServer pipe = (NamedPipeServer)sender;
            // Each command string maps to one action. Empty or whitespace data falls through to
            // default and is ignored without a warning.
            switch (e.Data) {
                case "NewServer":
                    NewServer(pipe);
                    break;
                case "Description":
                    SendDescription(pipe);
                    break;
                // Both terminate commands raise TerminateHostProcess; only the backup variant
                // passes true.
                case "BackupAndTerminateHostProcess":
                    TerminateHostProcess?.Invoke(this,
                        new TerminateHostProcessArgs(true));
                    break;
                case "TerminateHostProcess":
                    TerminateHostProcess?.Invoke(this,
                        new TerminateHostProcessArgs(false));
                    break;
                case "RestartingHostProcess":
                    PrepareForHostProcessRestart();
                    break;
                default:
                    if (!string.IsNullOrWhiteSpace(e.Data)) {
                        ReportEvent(pipe.PipeName,
                            Quaneren.Core.Properties.Resources.ReceivedUnknownData,
                            e.Data, NamedPipeEventDirection.Receive, NamedPipeEventIcon.Warning);
                    }

                    break;
            }
        }

        private void SpawnPipe_DisconnectionRequested(object sender, NamedPipeDataEventArgs e) {
            NamedPipeServer pipe = (NamedPipeServer)sender;
            if (_spawnTimers.ContainsKey(pipe)) {
                _spawnTimers[pipe].Stop();
                _spawnTimers.Remove(pipe);
            }

            pipe.Disconnect(false);
        }

        /// <summary>
        /// Detaches every handler that CreateSpawnPipe attached; a null pipe is ignored.
        /// </summary>
        private void UnregisterSpawnPipeEvents(NamedPipeServer pipe) {
            if (pipe == null) return;
            pipe.EventReported -= SpawnPipe_EventReported;
            pipe.Connected -= SpawnPipe_Connected;
            pipe.DataReceived -= SpawnPipe_DataReceived;
            pipe.DisconnectionRequested -= SpawnPipe_DisconnectionRequested;
            pipe.Disconnected -= SpawnPipe_Disconnected;
        }

        /// <summary>
        /// Looks for the old pipe first by reference, then by PipeName, and puts a newly started
        /// pipe with the same information at that index. If neither lookup succeeds, it only
        /// reports an event and no replacement is made.
        /// </summary>
        private void RestartSpawnPipe(NamedPipeServer pipe) {
            int index = _spawnPipes.IndexOf(pipe);
            if (index == -1) {
                NamedPipeServer matchingPipe = _spawnPipes.FirstOrDefault(p => p.PipeName == pipe.PipeName);
                if (matchingPipe == null) {
                    ReportEvent(pipe.PipeName, "Failed restarting spawn pipe.");
                    return;
                }
                index = _spawnPipes.IndexOf(matchingPipe);
                if (index == -1) {
                    ReportEvent(pipe.PipeName, "Failed restarting spawn pipe.");
                    return;
                }
            }
            _spawnPipes[index] = CreateSpawnPipe(pipe.ClientServerInformation);
        }

        /// <summary>
        /// Handlers are detached before the restart is queued, so later events from this pipe no
        /// longer reach the manager.
        /// </summary>
        private void SpawnPipe_Disconnected(object sender, NamedPipeDataEventArgs e) {
            NamedPipeServer pipe = (NamedPipeServer)sender;
            if (_spawnTimers.ContainsKey(pipe)) {
                _spawnTimers[pipe].Stop();
                _spawnTimers.Remove(pipe);
            }

            UnregisterSpawnPipeEvents(pipe);
            ReportEvent(pipe.PipeName, Quaneren.Core.Properties.Resources.RestartingPipe);
            _dispatcher.BeginInvoke((Action<NamedPipeServer>)RestartSpawnPipe, pipe);
        }

        /// <summary>
        /// All handlers are attached before Start, so the first Connected or DataReceived event
        /// after Start has a handler.
        /// </summary>
        private NamedPipeServer CreateSpawnPipe(NamedPipeClientServerInformation clientServerInformation) {
            NamedPipeServer pipe = new NamedPipeServer(clientServerInformation);
            pipe.EventReported += SpawnPipe_EventReported;
            pipe.Connected += SpawnPipe_Connected;
            pipe.DataReceived += SpawnPipe_DataReceived;
            pipe.DisconnectionRequested += SpawnPipe_DisconnectionRequested;
            pipe.Disconnected += SpawnPipe_Disconnected;
            pipe.Start();
            return pipe;
        }

        /// <summary>
        /// Builds each spawn pipe's information from the current process, using the configured pipe
        /// name.
        /// </summary>
        public void Start() {
            foreach (string pipeName in PipeNames) {
                NamedPipeClientServerInformation clientServerInformation =
                    NamedPipeClientServerInformation.GetCurrentProcessInformation(null, pipeName);
                NamedPipeServer pipe = CreateSpawnPipe(clientServerInformation);
                _spawnPipes.Add(pipe);
            }
        }

        /// <summary>
        /// Handlers are detached before each Disconnect, so SpawnPipe_Disconnected cannot queue a
        /// replacement pipe. Registered per-client servers keep running; DisconnectAll ends those.
        /// </summary>
        public void Stop() {
            foreach (KeyValuePair<NamedPipeServer, DispatcherTimer> pair in _spawnTimers) {
                pair.Value.Stop();
            }
            _spawnTimers.Clear();
            _spawnPipes.ForEach(p => {
                UnregisterSpawnPipeEvents(p);
                p.Disconnect(false);
            });
            _spawnPipes.Clear();
        }

        /// <summary>
        /// Uses Disconnect's default argument, unlike the spawn-pipe paths that pass false.
        /// </summary>
        public void DisconnectAll() {
            foreach (NamedPipeServer server in _servers.Values) {
                server.Disconnect();
            }
        }

        /// <summary>
        /// A null action does nothing.
        /// </summary>
        public void ForEach(Action<NamedPipeServer> action) {
            if (action == null) return;
            foreach (NamedPipeServer server in _servers.Values) {
                action(server);
            }
        }

        #region Keep Alive

        /// <summary>
        /// Wakes every 100 ms, so a round can start up to about 100 ms after the interval ends.
        /// With a 1 s interval, rounds start about every 1 to 1.1 s, plus the time the dispatcher
        /// call takes.
        /// </summary>
        private void KeepAliveTask(object state) {
            CancellationToken ct = _keepAliveCts.Token;
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (!ct.IsCancellationRequested) {
                Thread.Sleep(100);
                if (stopwatch.Elapsed < KeepAliveInterval) continue;
                // Runs on the dispatcher, the thread where registrations and removals are also
                // queued. Servers whose stream is null or not connected are skipped.
                _dispatcher.Invoke(() => {
                    foreach (KeyValuePair<string, NamedPipeServer> pair in _servers) {
                        if (pair.Value.Stream == null || !pair.Value.Stream.IsConnected) continue;
                        pair.Value.WriteAsync("Ping");
                    }
                });
                // Restarting after the round measures the next interval from the end of this
                // round.
                stopwatch.Restart();
            }
            stopwatch.Stop();
        }

        #endregion
    }
}
