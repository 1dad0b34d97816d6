/*
 * Data-contract payload that describes a workspace by id, name and two description strings. At
 * construction it copies a sequence of material templates into a read-only list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Materials;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  [KnownType(typeof(RollTemplate))]
  public class AddWorkspaceData : NamedPipeSerializableData
  {
    public AddWorkspaceData(string workspaceId, string workspaceName, string dropOnAllDescription, string dropOnSelectedDescription, IEnumerable<MaterialTemplate> templates)
    {
      WorkspaceId = workspaceId;
      WorkspaceName = workspaceName;
      DropOnAllDescription = dropOnAllDescription;
      DropOnSelectedDescription = dropOnSelectedDescription;
      // ToList copies the sequence, so a lazy query is evaluated once here and later changes to
      // the caller's source do not reach the payload. A null templates argument makes ToList throw
      // ArgumentNullException.
      Templates = templates.ToList().AsReadOnly();
    }

    [DataMember]
    public string WorkspaceId { get; private set; }
    [DataMember]
    public string WorkspaceName { get; private set; }
    [DataMember]
    public string DropOnAllDescription { get; private set; }
    [DataMember]
    public string DropOnSelectedDescription { get; private set; }
    [DataMember]
    public ReadOnlyCollection<MaterialTemplate> Templates { get; private set; }

    public override string ToString()
    {
      // Templates print only as a count, so three templates give "Templates: 3".
      return base.ToString() + "\nWorkspaceId: " + WorkspaceId +
                               "\nWorkspaceName: " + WorkspaceName +
                               "\nDropOnAllDescription: " + DropOnAllDescription +
                               "\nDropOnSelectedDescription: " + DropOnSelectedDescription +
                               $"\n{nameof(Templates)}: {Templates.Count}";
    }
  }
}
