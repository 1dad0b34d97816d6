using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    /// <summary>
    /// Asks the server for an archive of the groups at Paths (the whole library when there are
    /// none), with their textures and thumbnails when IncludeImages is set.
    /// </summary>
    [DataContract]
    public class SendDiscreteArchiveData : NamedPipeSerializableData
    {
        #region Constructors

        public SendDiscreteArchiveData( IEnumerable<string> paths, bool includeImages )
        {
            this.Paths = paths?.ToList().AsReadOnly();
            this.IncludeImages = includeImages;
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public ReadOnlyCollection<string> Paths { get; private set; }

        [DataMember]
        public bool IncludeImages { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            return
                base.ToString() +
                $"\n{nameof( this.Paths )}: {this.Paths?.Count ?? 0}" +
                $"\n{nameof( this.IncludeImages )}: {this.IncludeImages}";
        }

        #endregion Method Overrides
    }
}
