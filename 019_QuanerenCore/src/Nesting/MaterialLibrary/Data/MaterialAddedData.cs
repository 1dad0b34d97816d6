/*
 * Data-contract payload that describes a material in a group by id, name, HSLColor and hidden
 * flag, with client information and a change event passed to the base. TabDelimitedData flattens
 * it into one tab-separated line.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class MaterialAddedData : NamedPipeSerializableData
  {
    public MaterialAddedData(NamedPipeClientServerInformation clientInformation, NamedPipeChangeEvent changeEvent, string groupPath, string materialId, string materialName, HSLColor color, bool isHide)
      : base(clientInformation, changeEvent)
    {
      GroupPath = groupPath;
      MaterialId = materialId;
      MaterialName = materialName;
      Color = color;
      IsHide = isHide;
    }

    [DataMember]
    public string GroupPath { get; private set; }
    [DataMember]
    public string MaterialId { get; private set; }
    [DataMember]
    public string MaterialName { get; private set; }
    [DataMember]
    public HSLColor Color { get; private set; }
    [DataMember]
    public bool IsHide { get; private set; }
    /// <summary>
    /// Not serialized, and computed on each read. It joins id, name, Color.ToRGBHexString() and
    /// IsHide with tabs, so a visible material gives "id\tname\t&lt;hex&gt;\tFalse" because a bool
    /// formats as True or False.
    /// </summary>
    public string TabDelimitedData => $"{MaterialId}\t{MaterialName}\t{Color.ToRGBHexString()}\t{IsHide}";


    public override string ToString()
    {
      return base.ToString() + "\nGroupPath: " + GroupPath + "\nMaterialId: " + MaterialId +
             "\nMaterialName: " + MaterialName +
             $"\n{nameof(Color)}: {Color}" +
             $"\n{nameof(IsHide)}: {IsHide}";
    }
  }
}
