/*
 * Asks for the material templates of one workspace, holding only the pipe name and the workspace
 * id, both set once in the constructor.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class GetWorkspaceTemplatesData : NamedPipeSerializableData
    {
        #region Constructors

        public GetWorkspaceTemplatesData( string pipeName, string workspaceId )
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
            // Both members follow the base text on labelled lines; a null one prints as an empty
            // value.
            return
                base.ToString() +
                "\nPipeName: " + this.PipeName +
                "\nWorkspaceId: " + this.WorkspaceId;
        }

        #endregion Method Overrides
    }
}
