/*
 * Carries the material templates of one workspace together with texture strips, the pipe name and
 * the workspace id; the templates are copied into a read-only list while the dictionary is kept as
 * passed.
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
    /// RollTemplate is declared so templates of that subtype serialize inside Templates.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RollTemplate))]
    public class WorkspaceTemplatesData : NamedPipeSerializableData
    {
        #region Constructors

        public WorkspaceTemplatesData(
            string pipeName,
            string workspaceId,
            IEnumerable<MaterialTemplate> templates,
            ReadOnlyDictionary<string, byte[]> textureStrips )
        {
            this.PipeName = pipeName;
            this.WorkspaceId = workspaceId;
            this.Templates = templates.ToList().AsReadOnly();
            // Unlike WorkspaceData, a null dictionary is stored as given here; ToString reads
            // TextureStrips.Count, so it needs a dictionary.
            this.TextureStrips = textureStrips;
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public string PipeName { get; private set; }

        [DataMember]
        public string WorkspaceId { get; private set; }

        [DataMember]
        public ReadOnlyCollection<MaterialTemplate> Templates { get; private set; }

        [DataMember]
        public ReadOnlyDictionary<string, byte[]> TextureStrips { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            return
                base.ToString() +
                "\nPipeName: " + this.PipeName +
                "\nWorkspaceId: " + this.WorkspaceId +
                $"\n{nameof( this.Templates )}: {this.Templates.Count}" +
                $"\n{nameof( this.TextureStrips )}: {this.TextureStrips.Count}";
        }

        #endregion Method Overrides
    }
}
