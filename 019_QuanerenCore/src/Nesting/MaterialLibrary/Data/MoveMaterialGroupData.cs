using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    /// <summary>
    /// Data exchanged by pipes to move a material group from path to path.
    /// </summary>
    [DataContract]
    public class MoveMaterialGroupData : NamedPipeSerializableData
    {
        /// <summary>
        /// Initializes the <see cref="MoveMaterialGroupData"/> object.
        /// </summary>
        /// <param name="sourceGroupPath">Path of the group to be moved.</param>
        /// <param name="destinationGroupPath">Path of the group to be move to.</param>
        public MoveMaterialGroupData(string sourceGroupPath, string destinationGroupPath)
        {
            // Both paths are stored as given with no check; DataContract serialization writes the
            // private setters back on the receiving side.
            SourceGroupPath = sourceGroupPath;
            DestinationGroupPath = destinationGroupPath;
        }

        /// <summary>
        /// Path of the group to be moved.
        /// </summary>
        [DataMember]
        public string SourceGroupPath { get; private set; }

        /// <summary>
        /// Path of the group to be move to.
        /// </summary>
        [DataMember]
        public string DestinationGroupPath { get; private set; }

        /// <returns>Returns the string of the <see cref="MoveMaterialGroupData"/> object.</returns>
        public override string ToString()
        {
            // A null path prints as an empty value here rather than throwing, because string
            // concatenation treats null as empty.
            return base.ToString() + "\nSourceGroupPath: " + this.SourceGroupPath +
                   "\nDestinationGroupPath: " + this.DestinationGroupPath;
        }
    }
}
