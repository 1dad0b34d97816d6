/*
 * Reports that the workspace with the given id is gone, together with the pipe name; both strings
 * are set once in the constructor and serialized as data members.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class WorkspaceRemovedData : NamedPipeSerializableData
    {
        #region Constructors

        public WorkspaceRemovedData( string pipeName, string workspaceId )
        {
            this.PipeName = pipeName;
            this.WorkspaceId = workspaceId;
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public string PipeName { get; private set; }

        [DataMember]
        public string WorkspaceId { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            // Both values follow the base text on their own labelled lines.
            return
                base.ToString() +
                "\nPipeName: " + this.PipeName +
                "\nWorkspaceId: " + this.WorkspaceId;
        }

        #endregion Method Overrides
    }
}
