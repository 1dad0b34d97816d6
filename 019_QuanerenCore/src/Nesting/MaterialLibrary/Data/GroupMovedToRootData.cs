/*
 * Data-contract payload that carries a single group path. Client information and a change event go
 * to the base constructor.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class GroupMovedToRootData : NamedPipeSerializableData
  {
    public GroupMovedToRootData(NamedPipeClientServerInformation clientInformation, NamedPipeChangeEvent changeEvent, string groupPath)
      : base(clientInformation, changeEvent)
    {
      GroupPath = groupPath;
    }

    [DataMember]
    public string GroupPath { get; private set; }


    public override string ToString()
    {
      // Appends the path on its own line after the base class's text.
      return base.ToString() + "\nGroupPath: " + GroupPath;
    }
  }
}
