/*
 * Data-contract payload that describes one pairing of a library template with a workspace
 * template. It also holds source and destination group paths and a list of remaining material ids.
 * Only client information goes to the base constructor.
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
  public class RequestResolvingMaterialLibraryConflictData : NamedPipeSerializableData
  {
    public RequestResolvingMaterialLibraryConflictData(NamedPipeClientServerInformation clientInformation, string sourceGroupPath, string destinationGroupPath, MaterialTemplate libraryTemplate, MaterialTemplate workspaceTemplate, IEnumerable<string> remainingMaterialIds) :
      base(clientInformation)
    {
      SourceGroupPath = sourceGroupPath;
      DestinationGroupPath = destinationGroupPath;
      LibraryTemplate = libraryTemplate;
      WorkspaceTemplate = workspaceTemplate;
      // ToList copies the ids, so a lazy sequence is evaluated once here and later changes to the
      // source do not reach the payload.
      RemainingMaterialIds = remainingMaterialIds.ToList().AsReadOnly();
    }

    [DataMember]
    public string SourceGroupPath { get; private set; }
    [DataMember]
    public string DestinationGroupPath { get; private set; }
    [DataMember]
    public MaterialTemplate LibraryTemplate { get; private set; }
    [DataMember]
    public MaterialTemplate WorkspaceTemplate { get; private set; }
    [DataMember]
    public ReadOnlyCollection<string> RemainingMaterialIds { get; private set; }


    public override string ToString()
    {
      // Reads MaterialId from both templates, so each must be non-null when this runs. The id list
      // prints only as a count, so 4 remaining ids give "RemainingMaterialIds: 4".
      return base.ToString() + "\nSourceGroupPath: " + SourceGroupPath +
                               "\nDestinationGroupPath: " + DestinationGroupPath +
                               "\nLibraryTemplate: " + LibraryTemplate.MaterialId +
                               "\nWorkspaceTemplate: " + WorkspaceTemplate.MaterialId +
                               $"\n{nameof(RemainingMaterialIds)}: {RemainingMaterialIds.Count}";
    }
  }
}
