/*
 * Data-contract payload that holds a group path and a new name. Client information and a change
 * event go to the base constructor.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class GroupRenamedData : NamedPipeSerializableData
  {
    public GroupRenamedData(NamedPipeClientServerInformation clientInformation, NamedPipeChangeEvent changeEvent, string groupPath, string newName)
      : base(clientInformation, changeEvent)
    {
      // Both strings are stored exactly as given, and neither is checked here.
      GroupPath = groupPath;
      NewName = newName;
    }

    [DataMember]
    public string GroupPath { get; private set; }
    [DataMember]
    public string NewName { get; private set; }


    public override string ToString()
    {
      return base.ToString() + "\nGroupPath: " + GroupPath + "\nNewName: " + NewName;
    }
  }
}
