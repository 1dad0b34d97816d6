/*
 * Reports that the workspace with the given id has been selected, along with the pipe name; both
 * strings are fixed at construction.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class WorkspaceSelectedData : NamedPipeSerializableData
    {
        #region Constructors

        public WorkspaceSelectedData( string pipeName, string workspaceId )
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
            // A null id or pipe name prints as an empty value after its label.
            return
                base.ToString() +
                "\nPipeName: " + this.PipeName +
                "\nWorkspaceId: " + this.WorkspaceId;
        }

        #endregion Method Overrides
    }
}
