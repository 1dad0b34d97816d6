/*
 * Data-contract payload that lists material ids. Client information and any number of change
 * events go to the base constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class MaterialsRemovedData : NamedPipeSerializableData
  {
    public MaterialsRemovedData(NamedPipeClientServerInformation clientInformation, List<string> materialIds, params NamedPipeChangeEvent[] changeEvents)
      : base(clientInformation, changeEvents)
    {
      // AsReadOnly wraps the caller's list without copying it, so later changes to that list show
      // through.
      MaterialIds = materialIds.AsReadOnly();
    }

    [DataMember]
    public ReadOnlyCollection<string> MaterialIds { get; private set; }


    public override string ToString()
    {
      // Aggregate without a seed needs at least one id, and ids "A" and "B" print as
      // "MaterialIds:" followed by "\tA" and "\tB" on their own lines.
      return base.ToString() + "\nMaterialIds:\n\t" + MaterialIds.Aggregate((s1, s2) => s1 + "\n\t" + s2);
    }
  }
}
