/*
 * Data-contract payload that carries a material id, image bytes and a timestamp string. Client
 * information and a change event go to the base constructor.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class MaterialThumbnailData : NamedPipeSerializableData
  {
    public MaterialThumbnailData(NamedPipeClientServerInformation clientInformation, NamedPipeChangeEvent changeEvent, string materialId, byte[] imageBytes, string timestamp)
      : base(clientInformation, changeEvent)
    {
      MaterialId = materialId;
      ImageBytes = imageBytes;
      // Timestamp is kept as the string it is given, with no parsing or format check here.
      Timestamp = timestamp;
    }

    [DataMember]
    public string MaterialId { get; private set; }
    [DataMember]
    public byte[] ImageBytes { get; private set; }
    [DataMember]
    public string Timestamp { get; private set; }


    public override string ToString()
    {
      // Prints the image as its byte length rather than its contents.
      return base.ToString() + "\nMaterialId: " + MaterialId +
             $"\n{nameof(ImageBytes)}: {ImageBytes.Length}" +
             "\nTimestamp: " + Timestamp;
    }
  }
}
