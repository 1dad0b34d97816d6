/*
 * Immutable data-contract payload that pairs a templates string with a group path, and ToString
 * appends both to the base class's text.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class AddMaterialTemplatesData : NamedPipeSerializableData
  {
    public AddMaterialTemplatesData(string templates, string groupPath)
    {
      // Both values are stored unchecked, so null strings pass through and print as empty in
      // ToString.
      Templates = templates;
      GroupPath = groupPath;
    }

    [DataMember]
    public string Templates { get; private set; }
    [DataMember]
    public string GroupPath { get; private set; }


    public override string ToString()
    {
      return base.ToString() + "\nTemplates: " + Templates + "\nGroupPath: " + GroupPath;
    }
  }
}
