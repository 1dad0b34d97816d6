/*
 * Data-contract payload that pairs a group path with a MaterialGroupDirection value. Client
 * information and a change event go to the base constructor.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class GroupMovedInDirectionData : NamedPipeSerializableData
  {
    public GroupMovedInDirectionData(NamedPipeClientServerInformation clientInformation, NamedPipeChangeEvent changeEvent, string groupPath, MaterialGroupDirection direction)
      : base(clientInformation, changeEvent)
    {
      GroupPath = groupPath;
      Direction = direction;
    }

    [DataMember]
    public string GroupPath { get; private set; }
    [DataMember]
    public MaterialGroupDirection Direction { get; private set; }


    public override string ToString()
    {
      // The direction prints through its own ToString via interpolation.
      return base.ToString() + "\nGroupPath: " + GroupPath + $"\n{nameof(Direction)}: {Direction}";
    }
  }
}
