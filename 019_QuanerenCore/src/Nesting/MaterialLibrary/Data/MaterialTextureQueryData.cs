/*
 * Data-contract payload that holds a material id and a file name, and unlike MaterialTextureData
 * carries no image bytes.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class MaterialTextureQueryData : NamedPipeSerializableData
  {
    public MaterialTextureQueryData(string materialId, string fileName)
    {
      MaterialId = materialId;
      FileName = fileName;
    }

    [DataMember]
    public string MaterialId { get; private set; }
    [DataMember]
    public string FileName { get; private set; }


    public override string ToString()
    {
      // Both strings print after the base text, and null values print as empty.
      return base.ToString() + "\nMaterialId: " + MaterialId + "\nFileName: " + FileName;
    }
  }
}
