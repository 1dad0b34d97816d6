/*
 * Data-contract payload that holds a source group path and a destination group path. Client
 * information and a change event go to the base constructor.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class GroupMovedData : NamedPipeSerializableData
  {
    public GroupMovedData(NamedPipeClientServerInformation clientInformation, NamedPipeChangeEvent changeEvent, string sourceGroupPath, string destinationGroupPath)
      : base(clientInformation, changeEvent)
    {
      SourceGroupPath = sourceGroupPath;
      DestinationGroupPath = destinationGroupPath;
    }

    [DataMember]
    public string SourceGroupPath { get; private set; }
    [DataMember]
    public string DestinationGroupPath { get; private set; }


    public override string ToString()
    {
      // Prints both paths after the base text, so "A" and "B" appear as "SourceGroupPath: A" and
      // "DestinationGroupPath: B" on separate lines.
      return base.ToString() + "\nSourceGroupPath: " + SourceGroupPath + "\nDestinationGroupPath: " +
             DestinationGroupPath;
    }
  }
}
