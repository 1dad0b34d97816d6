/*
 * Data-contract payload that names a pipe, a workspace id and a material id, built through the
 * base class's parameterless constructor.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class RemoveTemplateFromWorkspaceData : NamedPipeSerializableData
    {
        public RemoveTemplateFromWorkspaceData(string pipeName, string workspaceId, string materialId)
        {
            // All three strings are stored unchecked. PipeName is its own member, since no client
            // information goes to the base.
            PipeName = pipeName;
            WorkspaceId = workspaceId;
            MaterialId = materialId;
        }

        [DataMember]
        public string PipeName { get; private set; }
        [DataMember]
        public string WorkspaceId { get; private set; }
        [DataMember]
        public string MaterialId { get; private set; }

        public override string ToString()
        {
            return base.ToString() + "\nPipeName: " + PipeName + "\nWorkspaceId: " + WorkspaceId +
                   "\nMaterialId: " + MaterialId;
        }
    }
}
