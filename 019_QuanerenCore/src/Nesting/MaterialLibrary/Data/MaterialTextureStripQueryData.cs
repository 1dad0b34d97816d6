/*
 * Asks for the texture strip image of one material, named by its id, which is the only member and
 * is set once in the constructor.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class MaterialTextureStripQueryData : NamedPipeSerializableData
    {
        #region Constructors

        public MaterialTextureStripQueryData( string materialId )
        {
            this.MaterialId = materialId;
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public string MaterialId { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            // The id follows the base text on a labelled line.
            return
                base.ToString() +
                "\nMaterialId: " + this.MaterialId;
        }

        #endregion Method Overrides
    }
}
