/*
 * Data-contract payload for a material change. It holds a group path, old and new material ids, a
 * name, an HSLColor, a hidden flag and optional texture strip bytes, with client information and a
 * change event handed to the base constructor.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class MaterialUpdatedData : NamedPipeSerializableData
  {
    public MaterialUpdatedData(NamedPipeClientServerInformation clientInformation, NamedPipeChangeEvent changeEvent, string groupPath, string oldMaterialId, string newMaterialId, string materialName, HSLColor color, bool isHide, byte[] textureStripImageBytes)
      : base(clientInformation, changeEvent)
    {
      GroupPath = groupPath;
      // Old and new ids are carried separately, so the payload can express an id change, and the
      // two may also be equal.
      OldMaterialId = oldMaterialId;
      NewMaterialId = newMaterialId;
      MaterialName = materialName;
      Color = color;
      IsHide = isHide;
      // The array may be null, and ToString then prints "None" instead of a length.
      TextureStripImageBytes = textureStripImageBytes;
    }

    [DataMember]
    public string GroupPath { get; private set; }
    [DataMember]
    public string OldMaterialId { get; private set; }
    [DataMember]
    public string NewMaterialId { get; private set; }
    [DataMember]
    public string MaterialName { get; private set; }
    [DataMember]
    public HSLColor Color { get; private set; }
    [DataMember]
    public bool IsHide { get; private set; }
    [DataMember]
    public byte[] TextureStripImageBytes { get; private set; }


    public override string ToString()
    {
      // Length.ToString runs only when the array is present and ?? turns null into "None", so 512
      // bytes print "512".
      return base.ToString() + "\nGroupPath: " + GroupPath +
             "\nOldMaterialId: " + OldMaterialId +
             "\nNewMaterialId: " + NewMaterialId +
             "\nMaterialName: " + MaterialName + $"\n{nameof(Color)}: {Color}" +
             $"\n{nameof(IsHide)}: {IsHide}" +
             "\nTextureStripImageBytes: " + (TextureStripImageBytes?.Length.ToString() ?? "None");
    }
  }
}
