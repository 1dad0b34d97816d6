/*
 * Data-contract payload that holds a material id and a timestamp string defaulting to "0".
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class MaterialThumbnailQueryData : NamedPipeSerializableData
  {
    public MaterialThumbnailQueryData(string materialId, string timestamp = null)
    {
      MaterialId = materialId;
      // Omitting the timestamp or passing null stores "0", so new MaterialThumbnailQueryData("M1")
      // has Timestamp "0".
      Timestamp = timestamp ?? "0";
    }

    [DataMember]
    public string MaterialId { get; private set; }
    [DataMember]
    public string Timestamp { get; private set; }


    public override string ToString()
    {
      return base.ToString() + "\nMaterialId: " + MaterialId + "\nTimestamp: " + Timestamp;
    }
  }
}
