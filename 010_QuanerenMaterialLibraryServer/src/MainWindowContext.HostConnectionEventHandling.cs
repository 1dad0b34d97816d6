/*
 * Handles calls that client applications make over named pipes, and relays library manager events
 * back to those clients. Each API method reads its payload from the pipe, then either queues an
 * action on _libraryManager or returns a result that pairs a handler with that payload. Workspace
 * requests are checked against _workspaces, whose keys come from GetFullWorkspaceId, and are
 * passed on to the pipe that owns the workspace. Server collection events keep one client API per
 * pipe and remove the workspaces of a client that leaves. Library changes go out to every client
 * through NotifyAllClients, and subscribed pipes get a fresh status snapshot whenever clients
 * register or leave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MaterialLibrary.Server.Actions;
using Quaneren.MaterialLibrary.Server.Events;
using Quaneren.MaterialLibrary.Server.Properties;

namespace Quaneren.MaterialLibrary.Server
{
    public partial class MainWindowContext: ObservableObject, ISecurityRightsProvider, IForceClosingApplication
    {
        #region Workspaces

        /// <summary>
        /// Sends a workspace's templates back to the pipe that asked for them, together with
        /// texture strips when the settings enable them.
        /// </summary>
        private void GetWorkspaceTemplates(NamedPipeBase pipe, GetWorkspaceTemplatesData data)
        {
            // Workspaces are stored under a key built from the owning pipe name and the client's
            // workspace id, so the same id from two pipes gives two separate entries.
            var fullWorkspaceId = GetFullWorkspaceId(data.PipeName, data.WorkspaceId);

            // The workspace may have been removed after its owner unregistered; in that case the
            // request is only logged and no reply is sent.
            if (!_workspaces.ContainsKey(fullWorkspaceId))
            {
                PipeEventLog.Add(pipe.PipeName, Resources.WorkspaceIdNoLongerExists, fullWorkspaceId, NamedPipeEventDirection.Receive, NamedPipeEventIcon.Normal);

                return;
            }

            //send the templates as well as the texture strips
            var workspace = _workspaces[fullWorkspaceId];

            // When strips are enabled, the reply waits until the queued action has built them and
            // passes them in as d; otherwise the reply goes out at once with null strips.
            if (AppSettings.Default.IsSendingTextureStripsToClients)
            {
                // The callback calls GetClientApi again when the strips are ready, so if the
                // client disconnected while the action was queued, the null-conditional call
                // quietly drops the reply.
                var textureStripAction = new GetTextureStripAction(
                    workspace.Templates.Select(t => t.MaterialId),
                    AppSettings.Default.TextureStripQualityLevel,
                    d => GetClientApi(pipe)?.ReadWorkspaceTemplates(data.PipeName, data.WorkspaceId, workspace.Templates, d));

                _libraryManager.QueueAction(textureStripAction);
            }
            else
            {
                GetClientApi(pipe)?.ReadWorkspaceTemplates(data.PipeName, data.WorkspaceId, workspace.Templates, null);
            }
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetWorkspaceTemplates(NamedPipeBase pipe)
        {
            // Only deserializes here; the handler and its data are wrapped in the result instead
            // of being run in this method.
            var data = pipe.ReadBytesAndDeserialize<GetWorkspaceTemplatesData>();
            
            return new NamedPipeApiMethodResult<GetWorkspaceTemplatesData>(GetWorkspaceTemplates, data);
        }

        /// <summary>
        /// Finds the registered pipe that published a workspace, or null after logging why the
        /// request cannot be forwarded. The returned pipe is the owner named by pipeName, not the
        /// pipe that made the request.
        /// </summary>
        private NamedPipeBase GetWorkspaceSourcePipe(NamedPipeBase pipe, string pipeName, string workspaceId)
        {
            var fullWorkspaceId = GetFullWorkspaceId(pipeName, workspaceId);

            if (!_workspaces.ContainsKey(fullWorkspaceId))
            {
                // Unlike GetWorkspaceTemplates, this log entry records the bare workspaceId rather
                // than the full key.
                PipeEventLog.Add(pipe.PipeName, Resources.WorkspaceIdNoLongerExists, workspaceId, NamedPipeEventDirection.Receive, NamedPipeEventIcon.Normal);

                return null;
            }

            // The workspace entry can outlive the owner's registration, so the owner's pipe is
            // checked separately before it is looked up by key.
            if (!_serverCollectionManager.Servers.ContainsKey(pipeName))
            {
                PipeEventLog.Add(pipe.PipeName, Resources.WorkspaceSourceNoLongerExists, workspaceId, NamedPipeEventDirection.Receive, NamedPipeEventIcon.Normal);

                return null;
            }

            return _serverCollectionManager.Servers[pipeName];
        }

        /// <summary>
        /// Forwards the added templates to the workspace owner, not back to the sender; an unknown
        /// workspace or a departed owner ends the call silently after logging.
        /// </summary>
        private void AddTemplatesToWorkspace(NamedPipeBase pipe, AddTemplatesToWorkspaceData data)
        {
            var destinationPipe = GetWorkspaceSourcePipe(pipe, data.PipeName, data.WorkspaceId);

            if (destinationPipe == null)
            {
                return;
            }

            GetClientApi(destinationPipe)?.ReadTemplatesAddedToWorkspace(data.WorkspaceId, data.Templates);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult AddTemplatesToWorkspace(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<AddTemplatesToWorkspaceData>();

            return new NamedPipeApiMethodResult<AddTemplatesToWorkspaceData>(AddTemplatesToWorkspace, data);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult AddGroupToWorkspace(NamedPipeBase pipe)
        {
            // Unlike the other workspace calls, this one queues its action straight away and
            // returns None instead of wrapping a handler.
            var data = pipe.ReadBytesAndDeserialize<AddGroupToWorkspaceData>();

            var clientApi = GetClientApi(pipe);

            // With no client API for this pipe the action would have nowhere to report to, so the
            // request is dropped.
            if (clientApi == null)
            {
                return NamedPipeApiMethodResult.None;
            }

            var action = new AddMaterialGroupToWorkspaceAction(clientApi, data);

            _libraryManager.QueueAction(action);

            return NamedPipeApiMethodResult.None;
        }

        /// <summary>
        /// Mirrors AddTemplatesToWorkspace: it resolves the owning pipe and tells it which material
        /// was removed.
        /// </summary>
        private void RemoveTemplateFromWorkspace(NamedPipeBase pipe, RemoveTemplateFromWorkspaceData data)
        {
            var destinationPipe = GetWorkspaceSourcePipe(pipe, data.PipeName, data.WorkspaceId);

            if (destinationPipe == null)
            {
                return;
            }

            GetClientApi(destinationPipe)?.ReadTemplateRemovedFromWorkspace(data.WorkspaceId, data.MaterialId);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult RemoveTemplateFromWorkspace(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<RemoveTemplateFromWorkspaceData>();

            return new NamedPipeApiMethodResult<RemoveTemplateFromWorkspaceData>(RemoveTemplateFromWorkspace, data);
        }

        /// <summary>
        /// Copies chosen workspace templates into the library, on behalf of the requesting pipe.
        /// </summary>
        private void AddWorkspaceMaterialsToLibrary(NamedPipeBase pipe, AddWorkspaceMaterialsToLibraryData data)
        {
            var fullWorkspaceId = GetFullWorkspaceId(data.PipeName, data.WorkspaceId);

            if (!_workspaces.ContainsKey(fullWorkspaceId))
            {
                PipeEventLog.Add(pipe.PipeName, Resources.WorkspaceIdNoLongerExists, data.ToString(), NamedPipeEventDirection.Receive, NamedPipeEventIcon.Normal);

                return;
            }

            var clientApi = GetClientApi(pipe);

            if (clientApi == null)
            {
                return;
            }

            var workspace = _workspaces[fullWorkspaceId];

            var templates = new List<MaterialTemplate>();

            // Each requested id is matched against the workspace templates by MaterialId. Ids with
            // no match are logged and skipped, so for ids {A, B} where only A exists, only A's
            // template is passed on.
            foreach (var materialId in data.MaterialIds)
            {
                var template = workspace.Templates.FirstOrDefault(t => t.MaterialId.Equals(materialId));

                if (template == null)
                {
                    PipeEventLog.Add(
                        pipe.PipeName,
                        string.Format(Resources.FailedWorkspaceMaterialToLibrary, materialId),
                        data.ToString(),
                        NamedPipeEventDirection.Receive,
                        NamedPipeEventIcon.Normal);

                    continue;
                }

                templates.Add(template);
            }

            // The action is queued even when no id matched, in which case templates is empty.
            var action = new AddWorkspaceMaterialTemplatesAction(
                workspace.WorkspaceName,
                clientApi,
                templates,
                data.GroupPath,
                data.LibraryOption,
                GetTextureStripSettings());

            _libraryManager.QueueAction(action);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult AddWorkspaceMaterialsToLibrary(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<AddWorkspaceMaterialsToLibraryData>();

            return new NamedPipeApiMethodResult<AddWorkspaceMaterialsToLibraryData>(AddWorkspaceMaterialsToLibrary, data);
        }

        #endregion

        #region Library Actions

        /// <summary>
        /// Reset is allowed only from a client on the same machine; a remote caller gets an error
        /// message and nothing else happens.
        /// </summary>
        private void BeginLibraryReset(NamedPipeBase pipe)
        {
            if (!pipe.ClientServerInformation.IsLocalConnection)
            {
                GetClientApi(pipe)?.ReadMessage(Resources.LibraryResetLocalWarning, Resources.Error, MessageType.Error);

                return;
            }

            // The window is shown and switched to tab index 1 before ResetLibrary runs.
            ShowWindow();

            SelectedTabIndex = 1;

            ResetLibrary();
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ResetLibrary(NamedPipeBase pipe)
        {
            return new NamedPipeApiMethodResult(BeginLibraryReset);
        }

        /// <summary>
        /// Opens a library file for a local client. The EmptyData marker in Path means no file was
        /// given, and the user chooses the location through the window instead.
        /// </summary>
        private void BeginLibraryOpen(NamedPipeBase pipe, OpenLibraryData data)
        {
            if (!pipe.ClientServerInformation.IsLocalConnection)
            {
                GetClientApi(pipe)?.ReadMessage(Resources.LibraryOpenLocalWarning, Resources.Error, MessageType.Error);

                return;
            }
            
            if(data.Path.Equals(NamedPipeApiBase.EmptyData))
            {
                ShowWindow();

                SelectedTabIndex = 1;

                ChangeLibraryLocation();

                return;
            }

            // A path that does not exist ends the call without any message to the client.
            if (!File.Exists(data.Path))
            {
                return;
            }

            _libraryManager.QueueAction(new OpenLibraryAction(data.Path, data.IsTemporary));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult OpenLibrary(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<OpenLibraryData>();

            return new NamedPipeApiMethodResult<OpenLibraryData>(BeginLibraryOpen, data);
        }

        /// <summary>
        /// Restore follows the same local-only rule as reset and open, then leaves the work to a
        /// queued RestoreLibraryAction.
        /// </summary>
        private void BeginLibraryRestore(NamedPipeBase pipe)
        {
            if (!pipe.ClientServerInformation.IsLocalConnection)
            {
                GetClientApi(pipe)?.ReadMessage(Resources.LibraryRestoreLocalWarning, Resources.Error, MessageType.Error);

                return;
            }

            _libraryManager.QueueAction(new RestoreLibraryAction());
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult RestoreLibrary(NamedPipeBase pipe)
        {
            return new NamedPipeApiMethodResult(BeginLibraryRestore);
        }

        #endregion

        #region Server Status Updates

        /// <summary>
        /// Builds one status snapshot from the current property values and sends that same object
        /// to every subscribed pipe.
        /// </summary>
        private void UpdateRegisteredClientsForServerStatus()
        {
            var s = new MaterialLibraryServerStatus(AppSettings.Default.DiscoveryDescription, ServerCount, Runtime, StartedOn, LibrarySizeKb,
                LibraryGroupCount, LibraryMaterialCount, LibraryTextureCount, LibraryThumbnailCount, LastSaveTime, LastBackupDateString, BackupCount);

            foreach (var p in _serverStatusUpdateClients)
            {
                GetClientApi(p)?.ReadMaterialLibraryServerStatus(s);
            }
        }

        /// <summary>
        /// Removes the pipe from the status subscribers. Both handlers are detached here so the
        /// pipe keeps no reference to this object, whichever event fires first.
        /// </summary>
        private void ServerStatusClientPipe_Disconnected(object sender, NamedPipeDataEventArgs e)
        {
            var pipe = (NamedPipeBase)sender;

            pipe.Disconnected -= ServerStatusClientPipe_Disconnected;
            pipe.ConnectionBroken -= ServerStatusClientPipe_ConnectionBroken;

            _serverStatusUpdateClients.Remove(pipe);
        }

        /// <summary>
        /// Same cleanup as ServerStatusClientPipe_Disconnected, for a broken connection instead of
        /// a clean disconnect.
        /// </summary>
        private void ServerStatusClientPipe_ConnectionBroken(object sender, NamedPipeDataEventArgs e)
        {
            var pipe = (NamedPipeBase)sender;

            pipe.Disconnected -= ServerStatusClientPipe_Disconnected;
            pipe.ConnectionBroken -= ServerStatusClientPipe_ConnectionBroken;

            _serverStatusUpdateClients.Remove(pipe);
        }

        /// <summary>
        /// The handlers are attached before the pipe is added, so a disconnect seen after
        /// registration always reaches the removal code.
        /// </summary>
        private void RegisterClientForServerStatusUpdates(NamedPipeBase pipe)
        {
            pipe.Disconnected += ServerStatusClientPipe_Disconnected;
            pipe.ConnectionBroken += ServerStatusClientPipe_ConnectionBroken;

            _serverStatusUpdateClients.Add(pipe);

            // Sends status to every subscriber, not just the new one, so the new pipe gets its
            // first snapshot at once.
            UpdateRegisteredClientsForServerStatus();
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetServerStatusUpdates(NamedPipeBase pipe)
        {
            return new NamedPipeApiMethodResult(RegisterClientForServerStatusUpdates);
        }

        #endregion Server Status Updates
        
        #region General Methods

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult Shutdown(NamedPipeBase pipe)
        {
            // The lambda ignores which pipe asked; any client that calls Shutdown disconnects
            // everyone and exits the application.
            return new NamedPipeApiMethodResult(p =>
            {
                DisconnectAllAndExit();
            });
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Selection changes on any client's information refresh the ClientsForMessaging binding.
        /// </summary>
        private void ClientServerInformation_IsSelectedChanged(object sender, System.EventArgs e)
        {
            RaisePropertyChanged(() => ClientsForMessaging);
        }

        #endregion

        #region IPC Server Event Handlers

        /// <summary>
        /// Creates the per-pipe client API, bound to the application dispatcher, that every
        /// GetClientApi lookup in this file depends on. It also assigns the security role from the
        /// client's computer name.
        /// </summary>
        private void ServerCollectionManager_ServerRegistered(object sender, ServerRegistrationEventArgs e)
        {
            _clientApi.Add(e.Pipe, new MaterialLibraryClientApi(Application.Current.Dispatcher, this, e.Pipe));

            e.Pipe.ClientServerInformation.DataContext = this;
            e.Pipe.ClientServerInformation.RoleName = GetSecurityRole(e.Pipe.ClientServerInformation.ComputerName);
            e.Pipe.ClientServerInformation.IsSelectedChanged += ClientServerInformation_IsSelectedChanged;

            // A new client changes the server count, so the count property is raised and the
            // status subscribers are updated.
            RaisePropertyChanged(() => ServerCount);

            UpdateRegisteredClientsForServerStatus();
        }

        /// <summary>
        /// Reverses ServerCollectionManager_ServerRegistered and removes every workspace the
        /// leaving client published, telling the remaining clients about each one.
        /// </summary>
        private void ServerCollectionManager_ServerUnregistered(object sender, ServerRegistrationEventArgs e)
        {
            e.Pipe.ClientServerInformation.IsSelectedChanged -= ClientServerInformation_IsSelectedChanged;

            // The client API is cleaned up before it is removed, and only if one was created for
            // this pipe.
            if (_clientApi.ContainsKey(e.Pipe))
            {
                _clientApi[e.Pipe].Cleanup();
                _clientApi.Remove(e.Pipe);
            }

            // Workspaces whose key starts with the client's computer name are matched. ToList
            // takes a copy first, because _workspaces is changed inside the loop and a dictionary
            // cannot be changed while it is being enumerated.
            foreach (var workspace in _workspaces.Where(w => w.Key.StartsWith(e.Pipe.ClientServerInformation.ComputerName)).ToList())
            {
                // The computer's selected workspace is cleared only when it is the one being
                // removed.
                if (_selectedWorkspaces.ContainsKey(e.Pipe.ClientServerInformation.ComputerName) &&
                    _selectedWorkspaces[e.Pipe.ClientServerInformation.ComputerName].WorkspaceId.Equals(workspace.Value.WorkspaceId))
                {
                    _selectedWorkspaces.Remove(e.Pipe.ClientServerInformation.ComputerName);
                }

                _workspaces.Remove(workspace.Key);

                var source = e.Pipe.ClientServerInformation;

                // The removal notice goes to every other registered pipe; the pipe that left is
                // skipped by comparing ApplicationPipeName.
                foreach (var server in _serverCollectionManager.Servers.Values.Where(s => !s.ClientServerInformation.ApplicationPipeName.Equals(source.ApplicationPipeName)))
                {
                    GetClientApi(server)?.ReadWorkspaceRemoved(source.ApplicationPipeName, workspace.Value.WorkspaceId);
                }
            }
            
            RaisePropertyChanged(() => ServerCount);

            UpdateRegisteredClientsForServerStatus();
        }

        /// <summary>
        /// A termination request either queues a backup or exits through the UI dispatcher.
        /// BeginInvoke queues DisconnectAllAndExit and does not wait for it to finish.
        /// </summary>
        private void ServerCollectionManager_TerminateHostProcess(object sender, TerminateHostProcessArgs e)
        {
            if (e.IsCreatingBackup)
            {
                _libraryManager.QueueAction(new Actions.BackupLibraryAction(AppSettings.Default.BackupLocation, false, true));
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(new System.Action(DisconnectAllAndExit));
            }
        }

        /// <summary>
        /// The save and backup timers are stopped first, so neither fires while the host process
        /// restarts.
        /// </summary>
        private void ServerCollectionManager_HostProcessRestartBeginning(object sender, System.EventArgs e)
        {
            _saveTimer.Stop();
            _backupTimer.Stop();

            // A backup is queued only if the library manager has unsaved changes or changes have
            // built up since the last backup.
            if (_libraryManager.HasChanges || _hasChangesForBackup)
            {
                _libraryManager.QueueAction(new Actions.BackupLibraryAction(AppSettings.Default.BackupLocation, false, false));
            }
        }

        private void ServerCollectionManager_HostProcessRestartEnding(object sender, System.EventArgs e)
        {
            // Exit is started on the UI thread: IsShuttingDown is set before IsClosingCanceled is
            // raised, so bindings read the shutdown state, and then RequestExit is raised.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                IsShuttingDown = true;
                RaisePropertyChanged(() => IsClosingCanceled);
                RequestExit?.Invoke(this, System.EventArgs.Empty);
            }));
        }

        private void ServerCollectionManager_EventReported(object sender, NamedPipeEventArgs e)
        {
            // The message must equal exactly "Ping" to be filtered; any other event is logged.
            if(e.Event.Message.Equals("Ping"))
            {
                //pings are kept quiet, otherwise every heartbeat would log a message
                return;
            }

            PipeEventLog.Add(e.Event);
        }
        
        #endregion

        #region Library Manager Event Handlers

        #region Restart Library

        /// <summary>
        /// When the library manager reports that it needs a restart, it is started again on the
        /// same instance.
        /// </summary>
        private void _libraryManager_RestartRequired(object sender, System.EventArgs e)
        {
            _libraryManager.Start();
        }
        #endregion

        #region Group Methods

        /// <summary>
        /// Broadcasts one library change to every client able to receive it. It then restarts the
        /// save timer and refreshes the library statistics shown in the window.
        /// </summary>
        private void NotifyAllClients(string method, NamedPipeSerializableData data)
        {
            // Each change event in the payload is logged with the client information that caused
            // it.
            foreach (var changeEvent in data.ChangeEvents)
            {
                LibraryChangeEventLog.Add(changeEvent.With(data.ClientInformation, null));
            }

            _serverCollectionManager.ForEach(s =>
            {
                // Pipes with no client API, or whose API does not accept this method name, are
                // skipped, so a client only receives calls it supports.
                if (!_clientApi.ContainsKey(s) || !_clientApi[s].ValidateApiMethod(method))
                {
                    return;
                }

                // The method name is written before the payload, the same name-then-data order in
                // which this file's own API methods read incoming calls.
                s.WriteAsync(method);
                s.WriteAsync(data);

                PipeEventLog.Add(s.PipeName, method, data.ToString(), NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Normal);
            });

            // Every broadcast change restarts the save timer, so a save waits until changes have
            // stopped for a while.
            ResetSaveTimer();

            RaiseLibraryInformationProperties();
        }


        private void _libraryManager_GroupAdded(object sender, GroupAddedEventArgs e)
        {
            // Each library manager handler below sends the event's data under the name of the
            // matching MaterialLibraryClientApi method, taken with nameof.
            NotifyAllClients(nameof(MaterialLibraryClientApi.ReadGroupAdded), e.Data);

        }

        private void _libraryManager_GroupRenamed(object sender, GroupRenamedEventArgs e)
        {
            NotifyAllClients(nameof(MaterialLibraryClientApi.ReadGroupRenamed), e.Data);
        }

        private void _libraryManager_GroupRemoved(object sender, GroupRemovedEventArgs e)
        {
            NotifyAllClients(nameof(MaterialLibraryClientApi.ReadGroupRemoved), e.Data);
        }

        private void _libraryManager_GroupMoved(object sender, GroupMovedEventArgs e)
        {
            NotifyAllClients(nameof(MaterialLibraryClientApi.ReadGroupMoved), e.Data);
        }

        private void _libraryManager_GroupMovedInDirection(object sender, GroupMovedInDirectionEventArgs e)
        {
            NotifyAllClients(nameof(MaterialLibraryClientApi.ReadGroupMovedInDirection), e.Data);
        }

        private void _libraryManager_GroupMovedToRoot(object sender, GroupMovedToRootEventArgs e)
        {
            NotifyAllClients(nameof(MaterialLibraryClientApi.ReadGroupMovedToRoot), e.Data);
        }

        /// <summary>
        /// Stores the default group for the client's computer in the settings, then tells all other
        /// clients. This path skips NotifyAllClients, so it writes no change log entry and does not
        /// restart the save timer.
        /// </summary>
        private void _libraryManager_DefaultGroupChanged(object sender, DefaultGroupChangedEventArgs e)
        {
            AppSettings.Default.AddOrUpdateDefaultMaterialGroup(e.ClientApi.Pipe.ClientServerInformation.ComputerName, e.GroupPath);

            var source = e.ClientApi.Pipe.ClientServerInformation;

            foreach (var server in _serverCollectionManager.Servers.Values.Where(s => !s.ClientServerInformation.ApplicationPipeName.Equals(source.ApplicationPipeName)))
            {
                GetClientApi(server)?.ReadDefaultMaterialGroup(e.GroupPath);
            }
        }

        #endregion

        #region Material Methods
        
        private void _libraryManager_MaterialAdded(object sender, MaterialAddedEventArgs e)
        {
            NotifyAllClients(nameof(MaterialLibraryClientApi.ReadMaterialAdded), e.Data);

        }

        private void _libraryManager_MaterialsAdded(object sender, MaterialsAddedEventArgs e)
        {
            NotifyAllClients(nameof(MaterialLibraryClientApi.ReadMaterialsAdded), e.Data);
        }

        private void _libraryManager_MaterialsRemoved(object sender, MaterialsRemovedEventArgs e)
        {
            NotifyAllClients(nameof(MaterialLibraryClientApi.ReadMaterialsRemoved), e.Data);
        }

        private void _libraryManager_MaterialUpdated(object sender, MaterialUpdatedEventArgs e)
        {
            NotifyAllClients(nameof(MaterialLibraryClientApi.ReadMaterialUpdated), e.Data);
        }

        private void _libraryManager_MaterialsMoved(object sender, MaterialsMovedEventArgs e)
        {
            NotifyAllClients(nameof(MaterialLibraryClientApi.ReadMaterialsMoved), e.Data);
        }

        private void _libraryManager_MaterialTextureUpdated(object sender, MaterialTextureUpdatedEventArgs e)
        {
            NotifyAllClients(nameof(MaterialLibraryClientApi.ReadMaterialTextureUpdated), e.Data);
        }

        private void _libraryManager_MaterialsAddedFromWorkspace(object sender, MaterialAddedFromWorkspaceEventArgs e)
        {
            NotifyAllClients(nameof(MaterialLibraryClientApi.ReadMaterialAddedFromWorkspace), e.Data);
        }
        #endregion

        #region Group Conflict Methods
        
        /// <summary>
        /// Sends a conflict request only to the client that started the operation, which is found
        /// by its ApplicationPipeName. If that pipe is gone, a warning is logged and the request is
        /// dropped.
        /// </summary>
        private void _libraryManager_RequestResolvingMaterialLibraryConflict(object sender, RequestResolvingMaterialLibraryConflictEventArgs e)
        {
            var pipeName = e.Data.ClientInformation.ApplicationPipeName;

            if (!_serverCollectionManager.Servers.ContainsKey(pipeName))
            {
                PipeEventLog.Add(pipeName, Resources.PipeNoLongerAvailable, null, NamedPipeEventDirection.Receive, NamedPipeEventIcon.Warning);

                return;
            }

            var targetPipe = _serverCollectionManager.Servers[pipeName];

            GetClientApi(targetPipe)?.RequestResolvingMaterialLibraryConflict(e.Data);
        }

        #endregion
        
        #endregion
    }
}
