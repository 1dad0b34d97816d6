/*
 * Serves the material library and workspace requests that client applications send over named
 * pipes. Each material endpoint goes through ReadAndQueue with a factory that builds an action,
 * which is put on the library manager's queue. The workspace endpoints instead deserialize their
 * payload and return a NamedPipeApiMethodResult that carries a handler, which later runs with the
 * pipe. Two dictionaries hold the shared state: _workspaces is keyed by application pipe name plus
 * workspace id, and _selectedWorkspaces is keyed by computer name. Changes are broadcast to other
 * pipes on the same computer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Actions;
using Quaneren.MaterialLibrary.Server.Properties;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// Represents the main window context for the MaterialLibrary.Server application.
    /// </summary>
    public partial class MainWindowContext : ObservableObject, ISecurityRightsProvider, IForceClosingApplication
    {
        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetMaterialTemplates(NamedPipeBase pipe)
        {
            // Every material endpoint follows this same pattern: ReadAndQueue is given the payload
            // type and a factory that builds the matching action from its two arguments.
            return ReadAndQueue<string>(pipe, (a, d) => new SendMaterialTemplatesAction(a, d));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetMaterialThumbnail(NamedPipeBase pipe)
        {
            return ReadAndQueue<MaterialThumbnailQueryData>(pipe, (a, d) => new SendMaterialThumbnailAction(a, d));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetMaterialTexture(NamedPipeBase pipe)
        {
            return ReadAndQueue<MaterialTextureQueryData>(pipe, (a, d) => new SendMaterialTextureAction(a, d));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetMaterialTextureStrip(NamedPipeBase pipe)
        {
            // The quality level is read from AppSettings each time the factory is invoked, so a
            // changed setting affects later requests but not ones already built.
            return ReadAndQueue<MaterialTextureStripQueryData>(
                pipe, (a, d) => new SendMaterialTextureStripAction(a, d, AppSettings.Default.TextureStripQualityLevel));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult UpdateMaterialTemplate(NamedPipeBase pipe)
        {
            // GetTextureStripSettings() is called inside the factory, so the settings are taken
            // when the action is built, not when the endpoint is registered.
            return ReadAndQueue<UpdateMaterialTemplateData>(pipe,
                (a, d) => new UpdateMaterialTemplateAction(a, d, GetTextureStripSettings()));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult UpdateMaterialsTexture(NamedPipeBase pipe)
        {
            return ReadAndQueue<UpdateMaterialsTextureData>(pipe,
                (a, d) => new UpdateMaterialTextureAction(a, d, GetTextureStripSettings()));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult RemoveMaterialTexture(NamedPipeBase pipe)
        {
            return ReadAndQueue<string>(
                pipe, (a, d) => new RemoveMaterialTextureAction(a, d));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult AddMaterialTemplate(NamedPipeBase pipe)
        {
            return ReadAndQueue<string>(
                pipe, (a, d) => new AddMaterialTemplateAction(a, d));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult AddMaterialTemplates(NamedPipeBase pipe)
        {
            return ReadAndQueue<AddMaterialTemplatesData>(pipe,
                (a, d) => new AddMaterialTemplatesAction(a, d, GetTextureStripSettings()));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult RemoveMaterialTemplates(NamedPipeBase pipe)
        {
            return ReadAndQueue<string>(
                pipe, (a, d) => new RemoveMaterialTemplatesAction(a, d));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult MoveMaterialTemplates(NamedPipeBase pipe)
        {
            return ReadAndQueue<MoveMaterialTemplatesData>(pipe,
                (a, d) => new MoveMaterialTemplatesAction(a, d, GetTextureStripSettings()));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult AddMaterialGroup(NamedPipeBase pipe)
        {
            return ReadAndQueue<string>(pipe, (a, d) => new AddMaterialGroupAction(a, d));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult SetDefaultMaterialGroup(NamedPipeBase pipe)
        {
            return ReadAndQueue<string>(
                pipe, (a, d) => new SetDefaultMaterialGroupAction(a, d));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult RenameMaterialGroup(NamedPipeBase pipe)
        {
            return ReadAndQueue<RenameMaterialGroupData>(
                pipe, (a, d) => new RenameMaterialGroupAction(a, d));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult RemoveMaterialGroup(NamedPipeBase pipe)
        {
            // GetIsDefaultMaterialGroup is evaluated with the same two arguments before the action
            // exists, and the action receives the result as a flag.
            return ReadAndQueue<string>(
                pipe, (a, d) => new RemoveMaterialGroupAction(a, d, GetIsDefaultMaterialGroup(a, d)));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult MoveMaterialGroup(NamedPipeBase pipe)
        {
            return ReadAndQueue<MoveMaterialGroupData>(
                pipe, (a, d) => new MoveMaterialGroupAction(a, d));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult MoveMaterialGroupInDirection(NamedPipeBase pipe)
        {
            return ReadAndQueue<MoveMaterialGroupInDirectionData>(
                pipe, (a, d) => new MoveMaterialGroupInDirectionAction(a, d));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult MoveMaterialGroupToRoot(NamedPipeBase pipe)
        {
            return ReadAndQueue<string>(
                pipe, (a, d) => new MoveMaterialGroupToRootAction(a, d));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult OpenSaveTextureDialog(NamedPipeBase pipe)
        {
            return ReadAndQueue<string>(
                pipe, (a, d) => new SendOpenSaveTextureDialogAction(a, d));
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult CircleBackConsolidateSelectedMaterials(NamedPipeBase pipe)
        {
            // This endpoint reads no payload from the pipe. It only needs the client API so the
            // queued action has somewhere to send its result.
            var clientApi = GetClientApi(pipe, null);

            // If no client API is available, nothing is queued and the call still returns None, so
            // the caller gets no error.
            if (clientApi is null)
                return NamedPipeApiMethodResult.None;

            _libraryManager.QueueAction(new SendConsolidateSelectedMaterialsAction(clientApi));

            return NamedPipeApiMethodResult.None;
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult CircleBackSelectMaterial(NamedPipeBase pipe)
        {
            return ReadAndQueue<SelectMaterialData>(
                pipe, (a, d) => new SendSelectMaterialAction(a, d));
        }

        /// <summary>
        /// Sends the requesting client every stored workspace whose owner is on the same computer,
        /// whichever application created it, and flags the one selected for that computer.
        /// </summary>
        private void SendWorkspaces(NamedPipeBase pipe)
        {
            // The client API is fetched once and captured by the callbacks below, so a queued
            // texture strip callback uses this same instance when it runs later.
            var clientApi = GetClientApi(pipe, null);

            if (clientApi is null)
                return;

            SelectWorkspaceData selectedData;
            // Only one selection is kept per computer. If none is stored, the empty id matches no
            // workspace, so every workspace is sent as not selected.
            var selectedWorkspaceId = _selectedWorkspaces.TryGetValue(pipe.ClientServerInformation.ComputerName,
                out selectedData)
                ? selectedData.WorkspaceId
                : string.Empty;

            // ComputerName is compared with string.Equals, which is ordinal and case-sensitive, so
            // names that differ only in case count as different machines.
            foreach (var workspace in _workspaces.Values)
                if (workspace.ClientInformation.ComputerName.Equals(pipe.ClientServerInformation.ComputerName))
                    if (AppSettings.Default.IsSendingTextureStripsToClients)
                        _libraryManager.QueueAction(new GetTextureStripAction(
                            workspace.Templates.Select(t => t.MaterialId), AppSettings.Default.TextureStripQualityLevel,
                            d => clientApi.ReadWorkspace(workspace.ClientInformation.ApplicationPipeName,
                                workspace.ClientInformation.ApplicationName, workspace.WorkspaceId,
                                workspace.WorkspaceName, workspace.WorkspaceId == selectedWorkspaceId,
                                workspace.DropOnAllDescription, workspace.DropOnSelectedDescription,
                                workspace.Templates, d)));
                    else
                        clientApi.ReadWorkspace(workspace.ClientInformation.ApplicationPipeName,
                            workspace.ClientInformation.ApplicationName, workspace.WorkspaceId, workspace.WorkspaceName,
                            workspace.WorkspaceId == selectedWorkspaceId, workspace.DropOnAllDescription,
                            workspace.DropOnSelectedDescription, workspace.Templates, null);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetWorkspaces(NamedPipeBase a)
        {
            // Returns SendWorkspaces as a callback instead of calling it. The handler gets its
            // pipe from the result, not from this method's parameter.
            return new NamedPipeApiMethodResult(SendWorkspaces);
        }

        private void SendSelectedWorkspace(NamedPipeBase pipe)
        {
            // If nothing has been selected on the caller's computer, the request is ignored and no
            // reply is sent.
            if (!_selectedWorkspaces.ContainsKey(pipe.ClientServerInformation.ComputerName))
                return;

            var data = _selectedWorkspaces[pipe.ClientServerInformation.ComputerName];

            // The reply names the caller's own application pipe, but the workspace id comes from
            // whichever application made the selection on that computer.
            GetClientApi(pipe, null)
                ?.ReadWorkspaceSelected(pipe.ClientServerInformation.ApplicationPipeName, data.WorkspaceId);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult GetSelectedWorkspace(NamedPipeBase a)
        {
            return new NamedPipeApiMethodResult(SendSelectedWorkspace);
        }

        /// <summary>
        /// Stores the caller's selection for its computer and tells every other application on that
        /// machine which workspace was chosen. The sender gets no echo.
        /// </summary>
        private void SelectWorkspace(NamedPipeBase pipe, SelectWorkspaceData data)
        {
            var sourceInformation = pipe.ClientServerInformation;

            // This is a lazy query. It is evaluated in the foreach, after the dictionary write, so
            // it reflects the servers present at that moment.
            var allPipes = _serverCollectionManager.Servers.Values
                .Where(s => IsMatchingMachineExceptSource(s.ClientServerInformation, sourceInformation));

            // Save for new apps
            var selectData = data.WithApplicationName(sourceInformation.ApplicationName);

            // Indexer assignment overwrites any earlier selection from any application on the same
            // computer, so the latest selection wins.
            _selectedWorkspaces[sourceInformation.ComputerName] = selectData;

            foreach (var server in allPipes)
                GetClientApi(server, null)
                    ?.ReadWorkspaceSelected(sourceInformation.ApplicationPipeName, data.WorkspaceId);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult SelectWorkspace(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<SelectWorkspaceData>();

            // Deserialization happens here, while the request is read. Only the state change and
            // broadcast are deferred into the returned handler.
            return new NamedPipeApiMethodResult<SelectWorkspaceData>(SelectWorkspace, data);
        }

        private static string GetFullWorkspaceId(string applicationPipeName, string workspaceId)
        {
            // Example: pipe "AppA" and workspace "W1" give "AppA.W1". Two applications can
            // therefore use the same workspace id without clashing.
            return $"{applicationPipeName}.{workspaceId}";
        }

        private static bool IsMatchingMachineExceptSource(NamedPipeClientServerInformation information,
            NamedPipeClientServerInformation sourceInformation)
        {
            // Both checks use ordinal, case-sensitive string equality.
            if (!information.ComputerName.Equals(sourceInformation.ComputerName))
                return false;

            // The source application itself is excluded, so broadcasts built on this predicate
            // never go back to the sender.
            if (information.ApplicationPipeName.Equals(sourceInformation.ApplicationPipeName))
                return false;

            return true;
        }

        /// <summary>
        /// Unlike IsMatchingMachineExceptSource, this includes the source application. Only
        /// RemoveWorkspace uses it.
        /// </summary>
        private static bool IsMatchingMachine(NamedPipeClientServerInformation information,
            NamedPipeClientServerInformation sourceInformation)
        {
            if (!information.ComputerName.Equals(sourceInformation.ComputerName))
                return false;

            return true;
        }

        private void AddWorkspace(NamedPipeBase pipe, AddWorkspaceData data)
        {
            var fullWorkspaceId = GetFullWorkspaceId(pipe.ClientServerInformation.ApplicationPipeName, data.WorkspaceId);

            // Adding an id that already exists acts as an update, but only if the stored client
            // information references the caller.
            if (_workspaces.ContainsKey(fullWorkspaceId))
            {
                // A non-matching caller is dropped silently: no update, no log entry and no
                // broadcast.
                if (!_workspaces[fullWorkspaceId].ClientInformation.References(pipe.ClientServerInformation))
                    return;

                // Only the name and templates are refreshed. The drop descriptions given when the
                // workspace was first added stay as they were.
                _workspaces[fullWorkspaceId].WorkspaceName = data.WorkspaceName;
                _workspaces[fullWorkspaceId].UpdateTemplates(data.Templates);
            }
            else
            {
                var workspace = new Workspace(pipe.ClientServerInformation, data.WorkspaceId, data.WorkspaceName,
                    data.DropOnAllDescription, data.DropOnSelectedDescription, data.Templates);

                _workspaces.Add(fullWorkspaceId, workspace);
            }

            var sourceInformation = pipe.ClientServerInformation;

            var allPipes = _serverCollectionManager.Servers.Values
                .Where(s => IsMatchingMachineExceptSource(s.ClientServerInformation, sourceInformation));

            // The broadcast always sends false for the selected flag, because adding a workspace
            // never selects it.
            foreach (var server in allPipes)
                if (AppSettings.Default.IsSendingTextureStripsToClients)
                    _libraryManager.QueueAction(new GetTextureStripAction(
                        _workspaces[fullWorkspaceId].Templates.Select(t => t.MaterialId),
                        AppSettings.Default.TextureStripQualityLevel,
                        d => GetClientApi(server, null)
                            ?.ReadWorkspace(sourceInformation.ApplicationPipeName, sourceInformation.ApplicationName,
                                data.WorkspaceId, data.WorkspaceName, false, data.DropOnAllDescription,
                                data.DropOnSelectedDescription, data.Templates, d)));
                else
                    GetClientApi(server, null)
                        ?.ReadWorkspace(sourceInformation.ApplicationPipeName, sourceInformation.ApplicationName,
                            data.WorkspaceId, data.WorkspaceName, false, data.DropOnAllDescription,
                            data.DropOnSelectedDescription, data.Templates, null);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult AddWorkspace(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<AddWorkspaceData>();

            return new NamedPipeApiMethodResult<AddWorkspaceData>(AddWorkspace, data);
        }

        private void RemoveWorkspace(NamedPipeBase pipe, RemoveWorkspaceData data)
        {
            var fullWorkspaceId = GetFullWorkspaceId(pipe.ClientServerInformation.ApplicationPipeName, data.WorkspaceId);

            // A missing id is only logged. Execution continues, so clients are still told the
            // workspace was removed.
            if (_workspaces.ContainsKey(fullWorkspaceId))
                _workspaces.Remove(fullWorkspaceId);
            else
                PipeEventLog.Add(pipe.PipeName, Resources.WorkspaceIdNoLongerExists, fullWorkspaceId);

            var sourceInformation = pipe.ClientServerInformation;

            // Removal is broadcast to all applications on the computer, including the one that
            // asked.
            var allPipes = _serverCollectionManager.Servers.Values
                .Where(s => IsMatchingMachine(s.ClientServerInformation, sourceInformation));

            foreach (var server in allPipes)
                GetClientApi(server, null)
                    ?.ReadWorkspaceRemoved(sourceInformation.ApplicationPipeName, data.WorkspaceId);

            // On a Dictionary, FirstOrDefault returns a default pair with a null Value when
            // nothing matches. The null check below relies on that.
            var selectedWorkspace =
                _selectedWorkspaces.FirstOrDefault(p => p.Value.References(sourceInformation, data.WorkspaceId));

            // Only the first matching selection is removed. At most one entry per computer can
            // exist, because the dictionary is keyed by computer name.
            if (!(selectedWorkspace.Value is null))
                _selectedWorkspaces.Remove(selectedWorkspace.Key);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult RemoveWorkspace(NamedPipeBase pipe)
        {
            // As with AddWorkspace and SelectWorkspace, the payload is read now and the removal
            // runs later in the returned handler.
            var data = pipe.ReadBytesAndDeserialize<RemoveWorkspaceData>();

            return new NamedPipeApiMethodResult<RemoveWorkspaceData>(RemoveWorkspace, data);
        }
    }
}
