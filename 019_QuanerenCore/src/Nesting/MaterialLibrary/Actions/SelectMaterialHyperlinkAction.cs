using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Actions
{
    /// <summary>
    /// Represents a <see cref="NamedPipeHyperlinkAction"/> to select specific material.
    /// </summary>
    [DataContract]
    public class SelectMaterialHyperlinkAction : NamedPipeHyperlinkAction
    {
        /// <summary>
        /// Initializes the <see cref="SelectMaterialHyperlinkAction"/> object.
        /// </summary>
        /// <param name="groupPath">Path to the group to select.</param>
        /// <param name="materialId">Id of the material to select.</param>
        public SelectMaterialHyperlinkAction(string groupPath, string materialId)
        {
            // Both values are sent together so the receiver can pick the group before it selects
            // the material inside it.
            GroupPath = groupPath;
            MaterialId = materialId;
        }

        /// <summary>
        /// Path to the group to select.
        /// </summary>
        [DataMember]
        public string GroupPath { get; private set; }

        /// <summary>
        /// Id of the material to select.
        /// </summary>
        [DataMember]
        public string MaterialId { get; private set; }
    }
}
