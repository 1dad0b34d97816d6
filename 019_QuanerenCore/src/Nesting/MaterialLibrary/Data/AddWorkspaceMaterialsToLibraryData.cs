/*
 * Asks for materials of a workspace, picked by id, to be added to the library group at the given
 * path, with a library option passed along; the id list is copied into a read-only list when
 * built.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class AddWorkspaceMaterialsToLibraryData : NamedPipeSerializableData
    {
        #region Constructors

        public AddWorkspaceMaterialsToLibraryData(
            string pipeName,
            string workspaceId,
            string groupPath,
            IEnumerable<string> materialIds,
            WorkspaceLibraryOption libraryOption )
        {
            this.PipeName = pipeName;
            this.WorkspaceId = workspaceId;
            this.GroupPath = groupPath;
            // A null sequence throws here; duplicate ids are kept as given.
            this.MaterialIds = materialIds.ToList().AsReadOnly();
            this.LibraryOption = libraryOption;
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public string PipeName { get; private set; }

        [DataMember]
        public string WorkspaceId { get; private set; }

        [DataMember]
        public string GroupPath { get; private set; }

        [DataMember]
        public ReadOnlyCollection<string> MaterialIds { get; private set; }

        [DataMember]
        public WorkspaceLibraryOption LibraryOption { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            // The ids are joined one per line, each preceded by a newline and a tab, so ids a and
            // b print as two indented lines under MaterialIds; Aggregate has no seed, so an empty
            // id list throws here.
            return
                base.ToString() +
                "\nWorkspaceId: " + this.WorkspaceId +
                "\nGroupPath: " + this.GroupPath +
                "\nMaterialIds:" + "\n\t" + MaterialIds.Aggregate( ( s1, s2 ) => s1 + "\n\t" + s2 ) +
                $"\n{nameof( this.LibraryOption )}: {this.LibraryOption}";
        }

        #endregion Method Overrides
    }
}
