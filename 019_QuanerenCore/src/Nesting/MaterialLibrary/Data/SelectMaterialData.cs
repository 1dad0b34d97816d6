/*
 * Data-contract payload that pairs a group path with a material id.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class SelectMaterialData : NamedPipeSerializableData
  {
    public SelectMaterialData(string groupPath, string materialId)
    {
      // Both strings are stored as given, and this class does not check the material against the
      // group.
      GroupPath = groupPath;
      MaterialId = materialId;
    }

    [DataMember]
    public string GroupPath { get; private set; }
    [DataMember]
    public string MaterialId { get; private set; }

    public override string ToString()
    {
      return base.ToString() + "\nGroupPath: " + GroupPath + "\nMaterialId: " + MaterialId;
    }
  }
}
