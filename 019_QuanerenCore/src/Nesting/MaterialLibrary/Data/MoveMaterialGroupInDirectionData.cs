using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    /// <summary>
    /// Data exchanged by pipes to move material group in direction.
    /// </summary>
    [DataContract]
    public class MoveMaterialGroupInDirectionData : NamedPipeSerializableData
    {
        /// <summary>
        /// Initializes the <see cref="MoveMaterialGroupInDirectionData"/> object.
        /// </summary>
        /// <param name="groupPath">Path to the group to be moved.</param>
        /// <param name="direction">
        /// Direction in which the material group should be changed.
        /// </param>
        public MoveMaterialGroupInDirectionData(string groupPath, string direction)
        {
            // Direction travels as free text, so both ends of the pipe must agree on the accepted
            // values; nothing here limits them.
            GroupPath = groupPath;
            Direction = direction;
        }

        /// <summary>
        /// The path to the group to be moved.
        /// </summary>
        [DataMember]
        public string GroupPath { get; private set; }

        /// <summary>
        /// Direction in which the material group should be changed.
        /// </summary>
        [DataMember]
        public string Direction { get; private set; }

        /// <returns>Returns the string of the <see cref="MoveMaterialGroupInDirectionData"/> object.</returns>
        public override string ToString()
        {
            // Null members print as empty text, so this line does not throw on missing values.
            return base.ToString() + "\nGroupPath: " + this.GroupPath + "\nDirection: " + this.Direction;
        }
    }
}
