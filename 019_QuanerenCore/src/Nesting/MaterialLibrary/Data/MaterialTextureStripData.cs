/*
 * Carries the texture strip image of one material, paired with its id; the image array is stored
 * by reference as given and may be null.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class MaterialTextureStripData : NamedPipeSerializableData
    {
        #region Constructors

        public MaterialTextureStripData( string materialId, byte[] imageBytes )
        {
            this.MaterialId = materialId;
            this.ImageBytes = imageBytes;
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public string MaterialId { get; private set; }

        [DataMember]
        public byte[] ImageBytes { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            // Prints the image size in bytes, or 0 when there is no image, instead of the bytes
            // themselves.
            return
                base.ToString() +
                "\nMaterialId: " + this.MaterialId +
                $"\n{nameof( this.ImageBytes )}: {this.ImageBytes?.Length ?? 0}";
        }

        #endregion Method Overrides
    }
}
