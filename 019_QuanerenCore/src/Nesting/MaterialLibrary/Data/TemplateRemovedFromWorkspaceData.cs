/*
 * Data-contract payload that pairs a workspace id with a material id, built through the base
 * class's parameterless constructor.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class TemplateRemovedFromWorkspaceData : NamedPipeSerializableData
  {
    public TemplateRemovedFromWorkspaceData(string workspaceId, string materialId)
    {
      WorkspaceId = workspaceId;
      MaterialId = materialId;
    }

    [DataMember]
    public string WorkspaceId { get; private set; }
    [DataMember]
    public string MaterialId { get; private set; }


    public override string ToString()
    {
      // Both ids print after the base text, and null values print as empty.
      return base.ToString() + "\nWorkspaceId: " + WorkspaceId + "\nMaterialId: " + MaterialId;
    }
  }
}
