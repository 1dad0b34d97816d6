using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    /// <summary>
    /// Data exchanged by pipes to open a save dialog to save a texture file for a material.
    /// </summary>
    [DataContract]
    public class OpenSaveTextureDialogData : NamedPipeSerializableData
    {
        /// <summary>
        /// Initializes the <see cref="OpenSaveTextureDialogData"/> object.
        /// </summary>
        /// <param name="materialId">Id of the material to open a save dialog for to save its texture file.</param>
        /// <param name="fileExtension">
        /// File extension of the source file to save, for example, ".pdf", ".emf", or ".dxf".
        /// </param>
        public OpenSaveTextureDialogData(string materialId, string fileExtension)
        {
            // The extension is expected with its leading dot, for example ".dxf", to match the
            // examples in the property comment.
            MaterialId = materialId;
            FileExtension = fileExtension;
        }

        /// <summary>
        /// Id of the material to open a save dialog for to save its texture file.
        /// </summary>
        [DataMember]
        public string MaterialId { get; private set; }

        /// <summary>
        /// File extension of the source file to save, for example, ".pdf", ".emf", or ".dxf".
        /// </summary>
        [DataMember]
        public string FileExtension { get; private set; }

        /// <returns>Returns the string of the <see cref="OpenSaveTextureDialogData"/> object.</returns>
        public override string ToString()
        {
            // Null members print as empty text, so logging a half-filled message is still safe to
            // call.
            return base.ToString() + "\nMaterialId: " + this.MaterialId + "\nFileExtension: " + this.FileExtension;
        }
    }
}
