/*
 * Carries a list of material templates to be added to one workspace, identified by id, along with
 * the pipe name; the list is fixed at construction.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    /// <summary>
    /// Declares RollTemplate so that templates of that subtype inside the MaterialTemplate
    /// collection can be serialized and read back.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RollTemplate))]
    public class AddTemplatesToWorkspaceData : NamedPipeSerializableData
    {
        #region Constructors

        public AddTemplatesToWorkspaceData( string pipeName, string workspaceId, IEnumerable<MaterialTemplate> templates )
        {
            this.PipeName = pipeName;
            this.WorkspaceId = workspaceId;
            // ToList copies the sequence, so later changes to the caller's collection do not reach
            // this message; a null sequence throws here.
            this.Templates = templates.ToList().AsReadOnly();
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public string PipeName { get; private set; }

        [DataMember]
        public string WorkspaceId { get; private set; }

        [DataMember]
        public ReadOnlyCollection<MaterialTemplate> Templates { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            return
                base.ToString() +
                "\nPipeName: " + this.PipeName +
                "\nWorkspaceId: " + this.WorkspaceId +
                $"\n{nameof( this.Templates )}: {this.Templates.Count}";
        }

        #endregion Method Overrides
    }
}
