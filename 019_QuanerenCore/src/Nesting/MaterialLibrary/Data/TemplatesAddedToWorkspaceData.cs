/*
 * Data-contract payload that holds a workspace id and a read-only collection of material
 * templates.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Materials;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  [KnownType(typeof(RollTemplate))]
  public class TemplatesAddedToWorkspaceData : NamedPipeSerializableData
  {
    public TemplatesAddedToWorkspaceData(string workspaceId, ReadOnlyCollection<MaterialTemplate> templates)
    {
      WorkspaceId = workspaceId;
      // Stores the given collection reference unchanged, whereas AddWorkspaceData copies its
      // input.
      Templates = templates;
    }

    [DataMember]
    public string WorkspaceId { get; private set; }
    [DataMember]
    public ReadOnlyCollection<MaterialTemplate> Templates { get; private set; }


    public override string ToString()
    {
      // Prints only the number of templates, so two templates give "Templates: 2".
      return base.ToString() + "\nWorkspaceId: " + WorkspaceId +
                                $"\n{nameof(Templates)}: {Templates.Count}";
    }
  }
}
