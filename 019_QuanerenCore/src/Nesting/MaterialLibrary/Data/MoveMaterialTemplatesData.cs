/*
 * Data-contract payload that lists material ids together with a group path, copying the ids into a
 * read-only list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class MoveMaterialTemplatesData : NamedPipeSerializableData
    {
        public MoveMaterialTemplatesData(IEnumerable<string> materialIds, string groupPath)
        {
            // ToList snapshots the sequence, so a lazy query is evaluated once here and later
            // changes to the source do not show.
            MaterialIds = materialIds.ToList().AsReadOnly();
            GroupPath = groupPath;
        }

        [DataMember]
        public ReadOnlyCollection<string> MaterialIds { get; private set; }
        [DataMember]
        public string GroupPath { get; private set; }


        public override string ToString()
        {
            // The unseeded Aggregate needs at least one id, and it prints each id on its own
            // tab-indented line.
            return base.ToString() +
                   "\nMaterialIds:\n\t" + MaterialIds.Aggregate((s1, s2) => s1 + "\n\t" + s2) +
                   "\nGroupPath: " + GroupPath;
        }
    }
}
