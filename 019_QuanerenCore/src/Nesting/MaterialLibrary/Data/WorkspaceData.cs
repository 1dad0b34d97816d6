/*
 * Describes one workspace over a named pipe: its pipe and application names, id, display name,
 * whether it is selected, two drop description texts, its material templates and texture strips
 * keyed by string. Everything is set once in the constructor, with the template sequence copied
 * into a read-only list.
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
    /// RollTemplate is declared so templates of that subtype in Templates serialize.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RollTemplate))]
    public class WorkspaceData : NamedPipeSerializableData
    {
        #region Constructors

        public WorkspaceData(
            string pipeName,
            string applicationName,
            string workspaceId,
            string workspaceName,
            bool isWorkspaceSelected,
            string dropOnAllDescription,
            string dropOnSelectedDescription,
            IEnumerable<MaterialTemplate> templates,
            ReadOnlyDictionary<string, byte[]> textureStrips )
        {
            this.PipeName = pipeName;
            this.ApplicationName = applicationName;
            this.WorkspaceId = workspaceId;
            this.WorkspaceName = workspaceName;
            this.IsWorkspaceSelected = isWorkspaceSelected;
            this.DropOnAllDescription = dropOnAllDescription;
            this.DropOnSelectedDescription = dropOnSelectedDescription;
            // ToList takes a snapshot, so later changes to the caller's sequence are not seen; a
            // null sequence throws.
            this.Templates = templates.ToList().AsReadOnly();
            // A null dictionary is replaced by an empty one, so TextureStrips is never null after
            // construction and ToString can read its Count.
            this.TextureStrips = textureStrips ?? new ReadOnlyDictionary<string, byte[]>( new Dictionary<string, byte[]>() );
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public string PipeName { get; private set; }

        [DataMember]
        public string ApplicationName { get; private set; }

        [DataMember]
        public string WorkspaceId { get; private set; }

        [DataMember]
        public string WorkspaceName { get; private set; }

        [DataMember]
        public bool IsWorkspaceSelected { get; private set; }

        [DataMember]
        public string DropOnAllDescription { get; private set; }

        [DataMember]
        public string DropOnSelectedDescription { get; private set; }

        [DataMember]
        public ReadOnlyCollection<MaterialTemplate> Templates { get; private set; }

        /// <summary>
        /// Holds the dictionary passed in, not a copy, and a ReadOnlyDictionary is a view, so
        /// changes the caller makes to the underlying dictionary show here.
        /// </summary>
        [DataMember]
        public ReadOnlyDictionary<string, byte[]> TextureStrips { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            // Collections are logged by count only.
            return
                base.ToString() +
                "\nPipeName: " + this.PipeName +
                "\nWorkspaceId: " + this.WorkspaceId +
                "\nWorkspaceName: " + this.WorkspaceName +
                $"\n{nameof( this.IsWorkspaceSelected )}: {this.IsWorkspaceSelected}" +
                "\nDropOnAllDescription: " + this.DropOnAllDescription +
                "\nDropOnSelectedDescription: " + this.DropOnSelectedDescription +
                $"\n{nameof( this.Templates )}: {this.Templates.Count}" +
                $"\n{nameof( this.TextureStrips )}: {this.TextureStrips.Count}";
        }

        #endregion Method Overrides
    }
}
