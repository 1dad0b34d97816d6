using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    /// <summary>
    /// The archive the server built for a SendDiscreteArchiveData request, with the requested
    /// group paths it could not find.
    /// </summary>
    [DataContract]
    public class DiscreteArchiveData : NamedPipeSerializableData
    {
        #region Constructors

        public DiscreteArchiveData( byte[] archiveBytes, IEnumerable<string> missingGroupPaths )
        {
            this.ArchiveBytes = archiveBytes;
            // A null list becomes an empty one, and the list is copied into a read-only wrapper,
            // so later changes to the caller's sequence do not show here.
            this.MissingGroupPaths = ( missingGroupPaths ?? Enumerable.Empty<string>() ).ToList().AsReadOnly();
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public byte[] ArchiveBytes { get; private set; }

        [DataMember]
        public ReadOnlyCollection<string> MissingGroupPaths { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            // A null ArchiveBytes is logged as length 0 instead of throwing.
            return
                base.ToString() +
                $"\n{nameof( this.ArchiveBytes )}: {this.ArchiveBytes?.Length ?? 0}" +
                $"\n{nameof( this.MissingGroupPaths )}: {this.MissingGroupPaths.Count}";
        }

        #endregion Method Overrides
    }
}
