/*
 * Data-contract payload that reports a material's texture strip bytes and a removal flag. Client
 * information and a change event go to the base constructor.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class MaterialTextureUpdatedData : NamedPipeSerializableData
  {
    public MaterialTextureUpdatedData(NamedPipeClientServerInformation clientInformation, NamedPipeChangeEvent changeEvent, string materialId, byte[] textureStripImageBytes, bool isRemoved)
      : base(clientInformation, changeEvent)
    {
      MaterialId = materialId;
      // The bytes are stored unchecked and may be null. IsRemoved is a separate flag and is not
      // derived from the array.
      TextureStripImageBytes = textureStripImageBytes;
      IsRemoved = isRemoved;
    }

    [DataMember]
    public string MaterialId { get; private set; }
    [DataMember]
    public byte[] TextureStripImageBytes { get; private set; }
    [DataMember]
    public bool IsRemoved { get; private set; }


    public override string ToString()
    {
      // Only the byte count prints, and a null array prints as 0.
      return base.ToString() + "\nMaterialId: " + MaterialId +
             $"\n{nameof(TextureStripImageBytes)}: {TextureStripImageBytes?.Length ?? 0}" +
             $"\n{nameof(IsRemoved)}: {IsRemoved}";
    }
  }
}
