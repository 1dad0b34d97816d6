/*
 * Data-contract payload that wraps a MaterialGroup root. ToString reports the root's total group
 * count with a localized label.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;
using Quaneren.Core.Properties;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class RootMaterialGroupData : NamedPipeSerializableData
  {
    public RootMaterialGroupData(MaterialGroup root)
    {
      Root = root;
    }

    [DataMember]
    public MaterialGroup Root { get; private set; }


    public override string ToString()
    {
      // A root whose TotalGroupCount is 7 prints "Root: 7" followed by the Resources.TotalGroups
      // text.
      return base.ToString() + $"\n{nameof(Root)}: {Root.TotalGroupCount} {Resources.TotalGroups}";
    }
  }
}
