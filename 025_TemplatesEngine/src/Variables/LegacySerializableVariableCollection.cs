using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Templates.Engine.Variables
{
    /// <summary>
    /// >>>>>>     OBSOLETE CLASS. DO NOT USE FOR SERIALIZATION AND DESERIALIZATION      <<<<<<
    /// 
    /// Representation of a collection that can be serialized.
    /// </summary>
    [CollectionDataContract(Name = "VariableCollection")]
    public class LegacySerializableVariableCollection : Dictionary<string, Variable>
    {
        /// <summary>
        /// Converts the serializable variable collection to a regular variable collection.
        /// </summary>
        /// <returns>A normal <see cref="VariableCollection"/> containing data parsed from a legacy variable collection object.</returns>
        public VariableCollection ToVariableCollection() => new VariableCollection(Values);
    }
}
