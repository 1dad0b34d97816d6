/*
 * Carries the material templates of the library group at the given path, copied into a read-only
 * list when built, so the message keeps its own snapshot.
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
    /// RollTemplate is declared so that instances of it inside the MaterialTemplate list serialize.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RollTemplate))]
    public class MaterialTemplatesData : NamedPipeSerializableData
    {
        #region Constructors

        public MaterialTemplatesData( string groupPath, IEnumerable<MaterialTemplate> templates )
        {
            this.GroupPath = groupPath;
            this.Templates = templates.ToList().AsReadOnly();
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public string GroupPath { get; private set; }

        [DataMember]
        public ReadOnlyCollection<MaterialTemplate> Templates { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            // Logs only how many templates there are, not their contents.
            return
                base.ToString() +
                "\nGroupPath: " + this.GroupPath +
                $"\n{nameof( this.Templates )}: {this.Templates.Count}";
        }

        #endregion Method Overrides
    }
}
