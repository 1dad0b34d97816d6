using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    /// <summary>
    /// Data exchanged by pipes to rename material group.
    /// </summary>
    [DataContract]
    public class RenameMaterialGroupData : NamedPipeSerializableData
    {
        /// <summary>
        /// Initializes the <see cref="RenameMaterialGroupData"/> object.
        /// </summary>
        /// <param name="groupPath">Path to the group to be renamed.</param>
        /// <param name="newName">New name of the material.</param>
        public RenameMaterialGroupData(string groupPath, string newName)
        {
            // Only the new name is sent, not a new path; the receiver is left to build the renamed
            // path from GroupPath.
            GroupPath = groupPath;
            NewName = newName;
        }

        /// <summary>
        /// Path to the group to be renamed.
        /// </summary>
        [DataMember]
        public string GroupPath { get; private set; }

        /// <summary>
        /// New name of the material.
        /// </summary>
        [DataMember]
        public string NewName { get; private set; }

        /// <summary>
        /// Returns the string of the <see cref="RenameMaterialGroupData"/> object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Null members print as empty text, so this never throws for a missing path or name.
            return base.ToString() + "\nGroupPath: " + this.GroupPath + "\nNewName: " + this.NewName;
        }
    }
}
