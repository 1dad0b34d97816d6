/*
 * Reports materials added to a library group together with client information and change events,
 * reducing each MaterialTemplate to a BasicMaterialData that bundles its texture strip image.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class MaterialsAddedData : NamedPipeSerializableData
    {
        #region Constructors
        
        /// <summary>
        /// textureStripImageBytes must hold a key for every template's MaterialId, since the
        /// dictionary indexer throws KeyNotFoundException on a missing one; a key mapped to null is
        /// allowed and later shows as EmptyData in the tab-delimited text.
        /// </summary>
        public MaterialsAddedData(
            NamedPipeClientServerInformation clientInformation,
            string groupPath,
            List<MaterialTemplate> templates,
            Dictionary<string, byte[]> textureStripImageBytes,
            params NamedPipeChangeEvent[] changeEvents)
            : base(clientInformation, changeEvents)
        {
            this.GroupPath = groupPath;
            this.BasicMaterialDataCollection = templates
                .Select( t => new BasicMaterialData( t, textureStripImageBytes[t.MaterialId] ) ).ToList().AsReadOnly();
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public string GroupPath { get; private set; }
        
        [DataMember]
        public ReadOnlyCollection<BasicMaterialData> BasicMaterialDataCollection { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            // Logs the group path and how many materials were added.
            return
                base.ToString() +
                "\nGroupPath: " + this.GroupPath +
                $"\n{nameof( this.BasicMaterialDataCollection )}: {this.BasicMaterialDataCollection.Count}";
        }

        #endregion Method Overrides
    }
}
