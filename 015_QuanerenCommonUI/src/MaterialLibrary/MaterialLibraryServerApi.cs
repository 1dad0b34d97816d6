using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Nesting.Materials;

// ReSharper disable once CheckNamespace
namespace Quaneren.Core.Nesting.MaterialLibrary
{
    /// <summary>
    /// The client side of the material library server's pipe API, used by the applications that
    /// connect to MaterialLibrary.Server. Each request is written under the name of the calling
    /// method, which is the name of the server's API method that answers it, followed by its data
    /// (text, or a <see cref="NamedPipeSerializableData"/>). The server's answers arrive as calls
    /// to the API methods of the application's own source object; a request made with a function
    /// keeps that function until the application hands the answer to <see cref="ProcessFunctions"/>
    /// under the request's name. The request methods are neither inlined nor optimized, so the
    /// method writing the request is always the frame right above it.
    /// </summary>
    public class MaterialLibraryServerApi : NamedPipeApiBase
    {
        /// <summary>
        /// The names of the server's spawn pipes; a client starts a connection on any of them.
        /// </summary>
        public static readonly ReadOnlyCollection<string> ServerPipeNames = new List<string>
        {
            "MaterialLibrary.Server.1",
            "MaterialLibrary.Server.2",
            "MaterialLibrary.Server.3"
        }.AsReadOnly();

        /// <summary>
        /// The pipe name the server uses for requests it makes of itself.
        /// </summary>
        public static string DefaultServerPipeName => ServerPipeNames[0];

        private readonly object _functionsLock = new object();
        private readonly Dictionary<string, List<MaterialLibraryServerApiFunction>> _functions = new Dictionary<string, List<MaterialLibraryServerApiFunction>>();

        public MaterialLibraryServerApi(Dispatcher dispatcher, object apiMethodSource, NamedPipeBase pipe, NamedPipeLogEventMethod logEventMethod)
            : base(dispatcher, apiMethodSource, pipe, logEventMethod)
        {
        }

        #region Functions

        private MaterialLibraryServerApiFunction AddFunction(string name, object source, Func<object, object, bool> function, object localData)
        {
            var apiFunction = new MaterialLibraryServerApiFunction(source, function, localData);
            lock (_functionsLock)
            {
                if (!_functions.TryGetValue(name, out var functions))
                {
                    functions = new List<MaterialLibraryServerApiFunction>();
                    _functions.Add(name, functions);
                }
                functions.Add(apiFunction);
            }
            return apiFunction;
        }

        private void RemoveFunction(string name, MaterialLibraryServerApiFunction apiFunction)
        {
            lock (_functionsLock)
            {
                if (_functions.TryGetValue(name, out var functions))
                {
                    functions.Remove(apiFunction);
                }
            }
        }

        /// <summary>
        /// Hands an answer of the server to the oldest function still waiting under the name of the
        /// request that asked for it; the function is called with its local data and the answer,
        /// and is then done. Returns false when no function waits under that name, else what the
        /// function returns.
        /// </summary>
        public bool ProcessFunctions(string name, object data)
        {
            MaterialLibraryServerApiFunction apiFunction;
            lock (_functionsLock)
            {
                if (!_functions.TryGetValue(name, out var functions) || functions.Count == 0)
                {
                    return false;
                }
                apiFunction = functions[0];
                functions.RemoveAt(0);
            }
            return apiFunction.Function(apiFunction.LocalData, data);
        }

        #endregion

        #region Handshake

        /// <summary>
        /// Sends the API version and the names of the API methods this application answers; the
        /// server replies with FinishApiHandshake and the names of its own methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool BeginApiHandshake()
        {
            var lines = new[] { MaterialLibraryApi.VersionProperty }.Concat(ApiMethods.Keys);
            return WriteApiMethod(string.Join("\n", lines));
        }

        #endregion

        #region Requests answered through functions

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool GetRootMaterialGroup(object source, Func<object, object, bool> function, object localData = null)
        {
            var apiFunction = AddFunction(nameof(GetRootMaterialGroup), source, function, localData);
            if (WriteApiMethod())
            {
                return true;
            }
            RemoveFunction(nameof(GetRootMaterialGroup), apiFunction);
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool GetRootMaterialGroupAndDefaultMaterialTemplates(object source, Func<object, object, bool> function, object localData = null)
        {
            var apiFunction = AddFunction(nameof(GetRootMaterialGroupAndDefaultMaterialTemplates), source, function, localData);
            if (WriteApiMethod())
            {
                return true;
            }
            RemoveFunction(nameof(GetRootMaterialGroupAndDefaultMaterialTemplates), apiFunction);
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool GetDefaultMaterialTemplates(object source, Func<object, object, bool> function, object localData = null)
        {
            var apiFunction = AddFunction(nameof(GetDefaultMaterialTemplates), source, function, localData);
            if (WriteApiMethod())
            {
                return true;
            }
            RemoveFunction(nameof(GetDefaultMaterialTemplates), apiFunction);
            return false;
        }

        /// <summary>
        /// Asks for the templates of the materials whose ids are given one per line. Without a
        /// function the answer goes to the application's own API method only.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool GetMaterialTemplates(string materialIds, object source = null, Func<object, object, bool> function = null, object localData = null)
        {
            var apiFunction = function != null ? AddFunction(nameof(GetMaterialTemplates), source, function, localData) : null;
            if (WriteApiMethod(materialIds))
            {
                return true;
            }
            if (apiFunction != null)
            {
                RemoveFunction(nameof(GetMaterialTemplates), apiFunction);
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool GetMaterialTextureStrip(string materialId, object source, Func<object, object, bool> function, object localData = null)
        {
            var apiFunction = AddFunction(nameof(GetMaterialTextureStrip), source, function, localData);
            if (WriteApiMethod(new MaterialTextureStripQueryData(materialId)))
            {
                return true;
            }
            RemoveFunction(nameof(GetMaterialTextureStrip), apiFunction);
            return false;
        }

        #endregion

        #region Library

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool GetMaterialGroups() => WriteApiMethod();

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool GetMaterials(string groupPath, string searchString, SearchFields searchFields, bool isSearchingSubgroups, bool isSearchingSubgroupsEnabled, SortBy sortBy, SortOrder sortOrder, FilterBy filters) =>
            WriteApiMethod(new GetMaterialsData(groupPath, searchString, searchFields, isSearchingSubgroups, isSearchingSubgroupsEnabled, sortBy, sortOrder, filters));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool GetMaterialThumbnail(string materialId, string timestamp) => WriteApiMethod(new MaterialThumbnailQueryData(materialId, timestamp));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool GetMaterialTexture(string materialId, string fileName) => WriteApiMethod(new MaterialTextureQueryData(materialId, fileName));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool UpdateMaterialTemplate(string materialId, MaterialTemplate template) => WriteApiMethod(new UpdateMaterialTemplateData(materialId, template));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool UpdateMaterialsTexture(Dictionary<string, string> materialIds, string fileExtension, byte[] fileBytes) =>
            WriteApiMethod(new UpdateMaterialsTextureData(materialIds, fileExtension, fileBytes));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool RemoveMaterialTexture(string materialId) => WriteApiMethod(materialId);

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool AddMaterialTemplate(string groupPath) => WriteApiMethod(groupPath);

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool AddMaterialTemplates(string templates, string groupPath) => WriteApiMethod(new AddMaterialTemplatesData(templates, groupPath));

        /// <summary>
        /// The ids are given one per line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool RemoveMaterialTemplates(string materialIds) => WriteApiMethod(materialIds);

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool MoveMaterialTemplates(IEnumerable<string> materialIds, string groupPath) => WriteApiMethod(new MoveMaterialTemplatesData(materialIds, groupPath));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool AddMaterialGroup(string groupPath) => WriteApiMethod(groupPath);

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool SetDefaultMaterialGroup(string groupPath) => WriteApiMethod(groupPath);

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool RenameMaterialGroup(string groupPath, string newName) => WriteApiMethod(new RenameMaterialGroupData(groupPath, newName));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool RemoveMaterialGroup(string groupPath) => WriteApiMethod(groupPath);

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool MoveMaterialGroup(string sourceGroupPath, string destinationGroupPath) => WriteApiMethod(new MoveMaterialGroupData(sourceGroupPath, destinationGroupPath));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool MoveMaterialGroupInDirection(string groupPath, MaterialGroupDirection direction) =>
            WriteApiMethod(new MoveMaterialGroupInDirectionData(groupPath, direction.ToString()));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool MoveMaterialGroupToRoot(string groupPath) => WriteApiMethod(groupPath);

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool OpenSaveTextureDialog(string materialId) => WriteApiMethod(materialId);

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool CircleBackConsolidateSelectedMaterials() => WriteApiMethod();

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool CircleBackSelectMaterial(string groupPath, string materialId) => WriteApiMethod(new SelectMaterialData(groupPath, materialId));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool ResetLibrary() => WriteApiMethod();

        /// <summary>
        /// Without a path the server asks its user for the library to open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool OpenLibrary(string path, bool isTemporary) => WriteApiMethod(new OpenLibraryData(path ?? EmptyData, isTemporary));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool RestoreLibrary() => WriteApiMethod();

        /// <summary>
        /// Without file bytes the server opens its own import on its window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool ImportLibrary(string fileExtension, byte[] fileBytes, MaterialLibraryImportOptions options) =>
            WriteApiMethod(new ImportLibraryData(fileExtension, fileBytes, options));

        /// <summary>
        /// Asks for an archive of the given groups; the server answers with the archive's bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool GetDiscreteArchiveFile(SendDiscreteArchiveData data) => WriteApiMethod(data);

        #endregion

        #region Workspaces

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool GetWorkspaces() => WriteApiMethod();

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool AddWorkspace(string workspaceId, string workspaceName, string dropOnAllDescription, string dropOnSelectedDescription, IEnumerable<MaterialTemplate> templates) =>
            WriteApiMethod(new AddWorkspaceData(workspaceId, workspaceName, dropOnAllDescription, dropOnSelectedDescription, templates));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool GetWorkspaceTemplates(string pipeName, string workspaceId) => WriteApiMethod(new GetWorkspaceTemplatesData(pipeName, workspaceId));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool AddTemplatesToWorkspace(string pipeName, string workspaceId, IEnumerable<MaterialTemplate> templates) =>
            WriteApiMethod(new AddTemplatesToWorkspaceData(pipeName, workspaceId, templates));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool AddGroupToWorkspace(string pipeName, string workspaceId, string groupPath) => WriteApiMethod(new AddGroupToWorkspaceData(pipeName, workspaceId, groupPath));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool RemoveTemplateFromWorkspace(string pipeName, string workspaceId, string materialId) =>
            WriteApiMethod(new RemoveTemplateFromWorkspaceData(pipeName, workspaceId, materialId));

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool AddWorkspaceMaterialsToLibrary(string pipeName, string workspaceId, string groupPath, IEnumerable<string> materialIds, WorkspaceLibraryOption libraryOption) =>
            WriteApiMethod(new AddWorkspaceMaterialsToLibraryData(pipeName, workspaceId, groupPath, materialIds, libraryOption));

        #endregion
    }
}
