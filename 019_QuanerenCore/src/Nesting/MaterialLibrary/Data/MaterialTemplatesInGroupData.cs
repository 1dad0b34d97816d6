/*
 * Asks for the material templates held in one library group, named by its path, which is the
 * message's only member and is fixed at construction.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class MaterialTemplatesInGroupData : NamedPipeSerializableData
    {
        #region Constructors

        public MaterialTemplatesInGroupData( string groupPath )
        {
            this.GroupPath = groupPath;
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public string GroupPath { get; private set; }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            // A null path prints as an empty value after the label.
            return
                base.ToString() +
                "\nGroupPath: " + this.GroupPath;
        }

        #endregion Method Overrides
    }
}
