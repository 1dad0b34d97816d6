/*
 * Asks for the material library at the given path to be opened, with a flag marking it temporary;
 * both values are set once in the constructor.
 */
using System.IO;
using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class OpenLibraryData : NamedPipeSerializableData
    {
        #region Constructors

        public OpenLibraryData( string path, bool isTemporary )
        {
            this.Path = path;
            this.IsTemporary = isTemporary;
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public string Path { get; private set; }

        [DataMember]
        public bool IsTemporary { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            // Inside this class Path names the property, not System.IO.Path, so the interpolation
            // prints the library path.
            return
                base.ToString() +
                $"\nPath: {this.Path}" +
                $"\n{nameof( this.IsTemporary )}: {this.IsTemporary}";
        }

        #endregion Method Overrides
    }
}
