using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    /// <summary>
    /// Data exchanged by pipes to update material textures with given.
    /// </summary>
    [DataContract]
    public class UpdateMaterialsTextureData : NamedPipeSerializableData
    {
        /// <summary>
        /// Initializes the <see cref="UpdateMaterialsTextureData"/> object.
        /// </summary>
        /// <param name="materialIds">Ids of materials that have source files to have their texture files updated.</param>
        /// <param name="fileExtension">Extension of the filename of the source file, with preceding dot included.</param>
        /// <param name="fileBytes">Binary data of the file to be used to create the new texture file.</param>
        public UpdateMaterialsTextureData(Dictionary<string, string> materialIds, string fileExtension, byte[] fileBytes)
        {
            // The reference is kept as given, so later changes by the caller to the dictionary or
            // array show through this message until it is serialized.
            MaterialIds = materialIds;
            FileExtension = fileExtension;
            FileBytes = fileBytes;
        }

        /// <summary>
        /// Ids of materials that have source files to have their texture files updated.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> MaterialIds { get; private set; }

        /// <summary>
        /// Extension of the filename of the source file, with preceding dot included.
        /// </summary>
        [DataMember]
        public string FileExtension { get; private set; }

        /// <summary>
        /// Binary data of the file to be used to create the new texture file.
        /// </summary>
        [DataMember]
        public byte[] FileBytes { get; private set; }

        /// <returns>Returns the string of the <see cref="UpdateMaterialsTextureData"/> object.</returns>
        public override string ToString()
        {
            // Aggregate without a seed throws on an empty MaterialIds, and a null MaterialIds or
            // FileBytes throws here as well, so ToString needs at least one id and a byte array.
            return base.ToString() + "\nMaterialIds: \n\t" +
                   MaterialIds.Select(i => i.Key + ": " + i.Value).Aggregate((s1, s2) => s1 + "\n\t" + s2) +
                   "\nFileExtension: " + this.FileExtension + string.Format("\n{0}: {1}", "FileBytes", this.FileBytes.Length);
        }
    }
}
