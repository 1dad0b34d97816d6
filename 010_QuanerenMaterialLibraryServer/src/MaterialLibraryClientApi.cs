/*
 * Turns server-side calls into messages on the client's named pipe. Most methods wrap their
 * arguments in one data object, or pass a string or nothing, and hand it to the inherited
 * WriteApiMethod. The template methods serialize each template with NamedPipeSerializableData and
 * send it through the private overload at the end, which writes the method name and then the raw
 * bytes. The only state used is what the base class holds: the Pipe, the method table and
 * LogEventMethod. Every call writes to the pipe on the calling thread, and the stream overload
 * blocks until the copy has finished.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using System.Xml;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// The server's side of one connected client. Its requests arrive at the API methods of the
    /// source object (the main window context); each Read method here sends the client one API
    /// method of the same name, with its data. The method names are the protocol, so these methods
    /// are never inlined.
    /// </summary>
    public class MaterialLibraryClientApi : NamedPipeApiBase
    {
        /// <summary>
        /// The dispatcher, the object whose methods answer client requests, and the pipe all go to
        /// the base class unchanged; this class keeps no fields of its own.
        /// </summary>
        public MaterialLibraryClientApi(Dispatcher dispatcher, object apiMethodSource, NamedPipeBase pipe)
            : base(dispatcher, apiMethodSource, pipe, null)
        {
        }

        #region Handshake

        /// <summary>
        /// Answers the client's handshake with the server's API methods, one per line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FinishApiHandshake()
        {
            // The keys of ApiMethods are joined with newlines into one string, so keys A, B and C
            // go out as "A\nB\nC".
            WriteApiMethod(ApiMethods.Keys.Aggregate((s1, s2) => s1 + "\n" + s2));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReloadLibrary()
        {
            // The parameterless overload sends only the method name, so the client acts on the
            // name alone.
            WriteApiMethod();
        }

        #endregion

        #region Library

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMessage(string message, string caption, MessageType messageType)
        {
            // The text, caption and message type travel together as one MessageData payload.
            WriteApiMethod(new MessageData(message, caption, messageType));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMaterialGroups(string data)
        {
            // The data is a string that is already serialized, and it is forwarded unchanged.
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadDefaultMaterialGroup(string groupPath)
        {
            WriteApiMethod(groupPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadEnableRenamingGroup(string groupPath)
        {
            WriteApiMethod(groupPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMaterials(string data)
        {
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadRootMaterialGroup(MaterialGroup root)
        {
            // The whole group tree is sent in one RootMaterialGroupData rather than group by
            // group.
            WriteApiMethod(new RootMaterialGroupData(root));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadRootMaterialGroupAndDefaultMaterialTemplates(MaterialGroup root, string groupPath, IEnumerable<MaterialTemplate> templates)
        {
            // The tree, the default group path and its templates go in one message, so the client
            // gets all three together.
            WriteApiMethod(new RootGroupAndDefaultTemplatesData(root, groupPath, templates));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMaterialTemplatesFromGroup(string groupPath, IEnumerable<MaterialTemplate> templates)
        {
            // The group path goes with the templates so the client can tell which group they
            // belong to.
            WriteApiMethod(new MaterialTemplatesData(groupPath, templates));
        }

        /// <summary>
        /// Sends one template already serialized into the stream.
        /// </summary>
        public void ReadMaterialTemplate(MemoryStream stream)
        {
            // The method name is passed explicitly, and the private overload sends it together
            // with the bytes of the already serialized template.
            WriteApiMethod(nameof(ReadMaterialTemplate), stream);
        }

        /// <summary>
        /// Clients read templates one at a time, so each is sent as its own ReadMaterialTemplate.
        /// </summary>
        public void ReadMaterialTemplates(ReadOnlyCollection<MaterialTemplate> templates)
        {
            foreach (var template in templates)
            {
                // Each template is serialized into a new stream, and the using block disposes the
                // writer only after the send has finished.
                NamedPipeSerializableData.Serialize(template, out XmlWriter writer, out MemoryStream stream);
                using (writer)
                {
                    // Each template is a separate name-plus-bytes message, so an empty collection
                    // sends nothing at all.
                    ReadMaterialTemplate(stream);
                }
            }
        }

        public void ReadRestoreMaterialTemplate(MaterialTemplate template)
        {
            NamedPipeSerializableData.Serialize(template, out XmlWriter writer, out MemoryStream stream);
            using (writer)
            {
                // This uses the same stream path as ReadMaterialTemplate, but for a single
                // template under the name ReadRestoreMaterialTemplate.
                WriteApiMethod(nameof(ReadRestoreMaterialTemplate), stream);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMaterialThumbnail(string materialId, byte[] imageBytes, string timestamp)
        {
            // The first two fields of MaterialThumbnailData stay null here; only the id, the image
            // bytes and the timestamp text are filled in.
            WriteApiMethod(new MaterialThumbnailData(null, null, materialId, imageBytes, timestamp));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMaterialTexture(string materialId, string fileName, byte[] imageBytes)
        {
            // The file name travels with the bytes, so the client receives both the texture's name
            // and its content.
            WriteApiMethod(new MaterialTextureData(materialId, fileName, imageBytes));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMaterialTextureStrip(string materialId, byte[] imageBytes)
        {
            // The strip bytes are tied to their material id in one payload.
            WriteApiMethod(new MaterialTextureStripData(materialId, imageBytes));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadOpenSaveTextureDialog(string materialId, string fileExtension)
        {
            // Only the id and the extension are sent; the dialog itself is left to the client.
            WriteApiMethod(new OpenSaveTextureDialogData(materialId, fileExtension));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadConsolidateSelectedMaterials()
        {
            WriteApiMethod();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadSelectMaterial(SelectMaterialData data)
        {
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadDiscreteArchive(byte[] archiveBytes, IEnumerable<string> missingGroupPaths)
        {
            // The archive bytes and the group paths listed as missing go together in one
            // DiscreteArchiveData.
            WriteApiMethod(new DiscreteArchiveData(archiveBytes, missingGroupPaths));
        }

        /// <summary>
        /// Tells the client that its import has ended, whether it succeeded or failed. The name
        /// alone is sent; the client reads no data after it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadImportFinished()
        {
            WriteApiMethod();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMaterialLibraryServerStatus(MaterialLibraryServerStatus status)
        {
            // The status object is sent as it is, with no wrapping.
            WriteApiMethod(status);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RequestResolvingMaterialLibraryConflict(RequestResolvingMaterialLibraryConflictData data)
        {
            // The name starts with Request rather than Read, and the client receives exactly that
            // name.
            WriteApiMethod(data);
        }

        #endregion

        #region Library Changes

        /// <summary>
        /// Every change notification in this region forwards a data object its caller has already
        /// built, without changing it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadGroupAdded(GroupAddedData data)
        {
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadGroupRenamed(GroupRenamedData data)
        {
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadGroupRemoved(GroupRemovedData data)
        {
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadGroupMoved(GroupMovedData data)
        {
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadGroupMovedInDirection(GroupMovedInDirectionData data)
        {
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadGroupMovedToRoot(GroupMovedToRootData data)
        {
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMaterialAdded(MaterialAddedData data)
        {
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMaterialsAdded(MaterialsAddedData data)
        {
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMaterialsRemoved(MaterialsRemovedData data)
        {
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMaterialUpdated(MaterialUpdatedData data)
        {
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMaterialsMoved(MaterialsMovedData data)
        {
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMaterialTextureUpdated(MaterialTextureUpdatedData data)
        {
            WriteApiMethod(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadMaterialAddedFromWorkspace(MaterialAddedFromWorkspaceData data)
        {
            WriteApiMethod(data);
        }

        #endregion

        #region Workspaces

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadWorkspace(string pipeName, string applicationName, string workspaceId, string workspaceName, bool isWorkspaceSelected,
            string dropOnAllDescription, string dropOnSelectedDescription, IEnumerable<MaterialTemplate> templates, ReadOnlyDictionary<string, byte[]> textureStrips)
        {
            // All nine workspace arguments, including the strip bytes keyed by string, are
            // combined into one WorkspaceData.
            WriteApiMethod(new WorkspaceData(pipeName, applicationName, workspaceId, workspaceName, isWorkspaceSelected,
                dropOnAllDescription, dropOnSelectedDescription, templates, textureStrips));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadWorkspaceTemplates(string pipeName, string workspaceId, IEnumerable<MaterialTemplate> templates, ReadOnlyDictionary<string, byte[]> textureStrips)
        {
            // This carries only the pipe name, the id, the templates and the strips; the workspace
            // name and the descriptions sent by ReadWorkspace are not included.
            WriteApiMethod(new WorkspaceTemplatesData(pipeName, workspaceId, templates, textureStrips));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadWorkspaceSelected(string pipeName, string workspaceId)
        {
            // The pipe name together with the workspace id identifies which workspace was
            // selected.
            WriteApiMethod(new WorkspaceSelectedData(pipeName, workspaceId));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadWorkspaceRemoved(string pipeName, string workspaceId)
        {
            // The same pair of pipe name and workspace id identifies the workspace that was
            // removed.
            WriteApiMethod(new WorkspaceRemovedData(pipeName, workspaceId));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadTemplatesAddedToWorkspace(string workspaceId, ReadOnlyCollection<MaterialTemplate> templates)
        {
            // Only the workspace id is sent with the templates; no pipe name is included.
            WriteApiMethod(new TemplatesAddedToWorkspaceData(workspaceId, templates));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadTemplateRemovedFromWorkspace(string workspaceId, string materialId)
        {
            // A single material id is named, not a whole template.
            WriteApiMethod(new TemplateRemovedFromWorkspaceData(workspaceId, materialId));
        }

        #endregion

        /// <summary>
        /// Sends the method name, then the serialized bytes in the stream, for the clients that
        /// read a bare template rather than pipe data.
        /// </summary>
        private bool WriteApiMethod(string methodName, MemoryStream stream)
        {
            // When the base ValidateApiMethod rejects the name, false is returned before anything
            // is written to the pipe.
            if (!ValidateApiMethod(methodName)) { return false; }

            // A null task from writing the name counts as a failure, so the bytes are never sent
            // without their name in front.
            if (Pipe.WriteAsync(methodName) == null)
            {
                // The error is logged with no message text, because no exception exists at this
                // point.
                LogEventMethod?.Invoke(methodName, null, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Error);
                return false;
            }

            try
            {
                // The caller disposes the stream afterwards, so the copy is waited for.
                stream.Position = 0;
                // Wait blocks the calling thread, and any failure of the copy comes out of Wait as
                // an exception that the catch below handles.
                NamedPipeIO.WriteAsync(stream, Pipe.Stream).Wait();
            }
            catch (System.Exception e)
            {
                // A failed copy is logged with the exception's message and reported as false; the
                // callers in this class ignore that result.
                LogEventMethod?.Invoke(methodName, e.Message, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Error);
                return false;
            }

            // Success is logged with the normal icon only after both the name and all the bytes
            // have been written.
            LogEventMethod?.Invoke(methodName, null, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Normal);
            return true;
        }
    }
}
