using System.Runtime.Serialization;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    /// <summary>
    /// Data exchanged by pipes to update material's template.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RollTemplate))]
    public class UpdateMaterialTemplateData : NamedPipeSerializableData
    {
        /// <summary>
        /// Initializes the <see cref="UpdateMaterialTemplateData"/> object.
        /// </summary>
        /// <param name="materialId">Id of the material to get its template updated.</param>
        /// <param name="template">The new template to use for the material.</param>
        public UpdateMaterialTemplateData(string materialId, MaterialTemplate template)
        {
            // Template is typed as the base class, and the KnownType attribute lets a RollTemplate
            // instance go through DataContract serialization; any other subtype would need its own
            // KnownType entry.
            MaterialId = materialId;
            Template = template;
        }

        /// <summary>
        /// Id of the material to get its template updated.
        /// </summary>
        [DataMember]
        public string MaterialId { get; private set; }

        /// <summary>
        /// The new template to use for the material.
        /// </summary>
        [DataMember]
        public MaterialTemplate Template { get; private set; }

        /// <returns>Returns the string of the <see cref="UpdateMaterialTemplateData"/> object.</returns>
        public override string ToString()
        {
            // This reads Template.MaterialId, so a null Template throws here.
            return base.ToString() + "\nMaterialId: " + this.MaterialId + "\nTemplate: " + this.Template.MaterialId;
        }
    }
}
