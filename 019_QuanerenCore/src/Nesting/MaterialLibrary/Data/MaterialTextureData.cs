/*
 * Data-contract payload that pairs a material id and a file name with raw image bytes.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class MaterialTextureData : NamedPipeSerializableData
  {
    public MaterialTextureData(string materialId, string fileName, byte[] imageBytes)
    {
      MaterialId = materialId;
      FileName = fileName;
      // The array reference is stored without copying, so later changes the caller makes to it
      // show in this payload.
      ImageBytes = imageBytes;
    }

    [DataMember]
    public string MaterialId { get; private set; }
    [DataMember]
    public string FileName { get; private set; }
    [DataMember]
    public byte[] ImageBytes { get; private set; }


    public override string ToString()
    {
      // ImageBytes prints only as its length, and a null array prints as 0.
      return base.ToString() + "\nMaterialId: " + MaterialId + "\nFileName: " + FileName +
             $"\n{nameof(ImageBytes)}: {ImageBytes?.Length ?? 0}";
    }
  }
}
