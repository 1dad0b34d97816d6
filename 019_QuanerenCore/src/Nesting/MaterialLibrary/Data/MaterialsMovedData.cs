/*
 * Data-contract payload that holds a target group path and one BasicMaterialData per template.
 * Each entry combines the template with its texture strip bytes, looked up by MaterialId. Any
 * number of change events go to the base constructor along with client information.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Materials;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class MaterialsMovedData : NamedPipeSerializableData
    {
        public MaterialsMovedData(NamedPipeClientServerInformation clientInformation, string groupPath, List<MaterialTemplate> templates, Dictionary<string, byte[]> textureStripImageBytes, params NamedPipeChangeEvent[] changeEvents)
            : base(clientInformation, changeEvents)
        {
            GroupPath = groupPath;
            // The dictionary indexer throws KeyNotFoundException when a template's MaterialId has
            // no entry, so every template id must be a key. Entries keep the order of the
            // templates list.
            BasicMaterialDataCollection = templates
                .Select(t => new BasicMaterialData(t, textureStripImageBytes[t.MaterialId]))
                .ToList()
                .AsReadOnly();
        }

        [DataMember]
        public string GroupPath { get; private set; }
        [DataMember]
        public ReadOnlyCollection<BasicMaterialData> BasicMaterialDataCollection { get; private set; }


        public override string ToString()
        {
            // Prints only how many materials the collection holds.
            return base.ToString() + "\nGroupPath: " + GroupPath +
                   $"\n{nameof(BasicMaterialDataCollection)}: {BasicMaterialDataCollection.Count}";
        }
    }
}
