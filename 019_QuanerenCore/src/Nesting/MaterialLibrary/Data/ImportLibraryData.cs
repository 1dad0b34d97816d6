/*
 * Carries a material library file to import: its raw bytes, its file extension and the import
 * options; the byte array is held by reference as passed.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class ImportLibraryData : NamedPipeSerializableData
    {
        #region Constructors

        public ImportLibraryData( string fileExtension, byte[] fileBytes, MaterialLibraryImportOptions options )
        {
            this.FileExtension = fileExtension;
            this.FileBytes = fileBytes;
            this.Options = options;
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public string FileExtension { get; private set; }

        [DataMember]
        public byte[] FileBytes { get; private set; }

        [DataMember]
        public MaterialLibraryImportOptions Options { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            // Logs the byte count rather than the contents, printing 0 when FileBytes is null;
            // Options is printed through its own ToString.
            return
                base.ToString() +
                $"\nFileExtension: {this.FileExtension}" +
                $"\n{nameof( this.FileBytes )}: {this.FileBytes?.Length ?? 0}" +
                $"\n{nameof( this.Options )}: {this.Options}";
        }

        #endregion Method Overrides
    }
}
