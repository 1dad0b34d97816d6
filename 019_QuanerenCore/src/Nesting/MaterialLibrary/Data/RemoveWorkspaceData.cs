/*
 * Data-contract payload that names a pipe and a workspace id, built without client information or
 * change events.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class RemoveWorkspaceData : NamedPipeSerializableData
  {
    public RemoveWorkspaceData(string pipeName, string workspaceId)
    {
      PipeName = pipeName;
      WorkspaceId = workspaceId;
    }

    [DataMember]
    public string PipeName { get; private set; }
    [DataMember]
    public string WorkspaceId { get; private set; }


    public override string ToString()
    {
      // Both values print after the base text, and null values print as empty.
      return base.ToString() + "\nPipeName: " + PipeName + "\nWorkspaceId: " + WorkspaceId;
    }
  }
}
