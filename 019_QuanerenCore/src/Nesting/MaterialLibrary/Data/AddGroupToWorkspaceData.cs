/*
 * Carries over a named pipe the request to add one material group, given by its path, to the
 * workspace with the given id, along with the pipe name; all three strings are set once in the
 * constructor and exposed as data members.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class AddGroupToWorkspaceData : NamedPipeSerializableData
    {
        #region Constructors

        public AddGroupToWorkspaceData( string pipeName, string workspaceId, string groupPath )
        {
            this.PipeName = pipeName;
            this.WorkspaceId = workspaceId;
            this.GroupPath = groupPath;
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public string PipeName { get; private set; }

        [DataMember]
        public string WorkspaceId { get; private set; }

        [DataMember]
        public string GroupPath { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            // Each member follows the base text on its own labelled line.
            return
                base.ToString() +
                "\nPipeName: " + this.PipeName +
                "\nWorkspaceId: " + this.WorkspaceId +
                "\nGroupPath: " + this.GroupPath;
        }

        #endregion Method Overrides
    }
}
