/*
 * Data-contract payload that names a group by path and by name. Client information and a change
 * event go to the base constructor.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class GroupAddedData : NamedPipeSerializableData
    {
        public GroupAddedData(NamedPipeClientServerInformation clientInformation, NamedPipeChangeEvent changeEvent, string groupPath, string groupName)
            : base(clientInformation, changeEvent)
        {
            // Path and name are kept as two separate values and are not checked against each
            // other.
            GroupPath = groupPath;
            GroupName = groupName;
        }

        [DataMember]
        public string GroupPath { get; private set; }
        [DataMember]
        public string GroupName { get; private set; }


        public override string ToString()
        {
            return base.ToString() + "\nGroupPath: " + GroupPath + "\nGroupName: " + GroupName;
        }
    }
}
