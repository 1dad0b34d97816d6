/*
 * Carries a whole library group tree together with a group path and a list of templates copied
 * into a read-only list, so a receiver gets the structure and the templates in one message.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Properties;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    /// <summary>
    /// RollTemplate is declared so that templates of that type in the list serialize.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RollTemplate))]
    public class RootGroupAndDefaultTemplatesData : NamedPipeSerializableData
    {
        #region Constructors

        public RootGroupAndDefaultTemplatesData(
            MaterialGroup root,
            string groupPath,
            IEnumerable<MaterialTemplate> templates )
        {
            this.Root = root;
            this.GroupPath = groupPath;
            this.Templates = templates.ToList().AsReadOnly();
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public MaterialGroup Root { get; private set; }

        [DataMember]
        public string GroupPath { get; private set; }

        [DataMember]
        public ReadOnlyCollection<MaterialTemplate> Templates { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            // Root is summarized by its TotalGroupCount followed by a resource label, so a null
            // Root makes this throw.
            return
                base.ToString() +
                $"\n{nameof( this.Root )}: {this.Root.TotalGroupCount} {Resources.TotalGroups}" +
                "\nGroupPath: " + this.GroupPath +
                $"\n{nameof( this.Templates )}: " + this.Templates.Count;
        }

        #endregion Method Overrides
    }
}
