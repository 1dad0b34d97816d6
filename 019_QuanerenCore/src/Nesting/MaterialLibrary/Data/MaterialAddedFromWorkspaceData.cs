using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  /// <summary>
  /// Notice that workspace materials were added to the group at GroupPath: the new materials as
  /// BasicMaterialData lines, and the ids that already were in the library.
  /// </summary>
  [DataContract]
  public class MaterialAddedFromWorkspaceData : NamedPipeSerializableData
  {
    public MaterialAddedFromWorkspaceData(NamedPipeClientServerInformation clientInformation, string groupPath, string newBasicMaterialData, IEnumerable<string> existingMaterialIds, params NamedPipeChangeEvent[] changeEvents)
      : base(clientInformation, changeEvents)
    {
      GroupPath = groupPath;
      NewBasicMaterialData = newBasicMaterialData;
      ExistingMaterialIds = (existingMaterialIds ?? Enumerable.Empty<string>()).ToList().AsReadOnly();
    }

    [DataMember]
    public string GroupPath { get; private set; }

    [DataMember]
    public string NewBasicMaterialData { get; private set; }

    [DataMember]
    public ReadOnlyCollection<string> ExistingMaterialIds { get; private set; }


    public override string ToString()
    {
      return base.ToString() + "\nGroupPath: " + GroupPath + $"\n{nameof(ExistingMaterialIds)}: {ExistingMaterialIds.Count}";
    }
  }
}
