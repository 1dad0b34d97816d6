using System;
using System.Runtime.Serialization;

namespace Quaneren.Security
{
    /// <summary>
    /// A MachineId object is a holder for the hardware ids that this object is based upon.
    /// </summary>
    [DataContract(Namespace = "http://vendor.example/xml/security")]
    public sealed class MachineId : IExtensibleDataObject
    {
        [DataMember]
        public readonly string MotherboardId;
        [DataMember]
        public readonly string CpuId;
        [DataMember]
        public readonly string MacAddress;
        [DataMember]
        public readonly string HardDriveSerialNumber;

        /// <summary>
        /// Null is rejected so Equals and GetHashCode can use the fields directly. Empty strings
        /// are allowed and mean the id is unknown.
        /// </summary>
        internal MachineId(string motherboardId, string cpuId, string macAddress, string hardDriveSerialNumber)
        {
            if (motherboardId == null)
                throw new ArgumentNullException("motherboardId");
            if (cpuId == null)
                throw new ArgumentNullException("cpuId");
            if (macAddress == null)
                throw new ArgumentNullException("macAddress");
            if (hardDriveSerialNumber == null)
                throw new ArgumentNullException("hardDriveSerialNumber");

            this.MotherboardId = motherboardId;
            this.CpuId = cpuId;
            this.MacAddress = macAddress;
            this.HardDriveSerialNumber = hardDriveSerialNumber;
        }

        /// <summary>
        /// This is a comparison method which takes a MachineId as an argument
        /// and returns its similarity to this MachineId. For each peice of
        /// hardware identification within the MachineId that matches (and is not the empty string)
        /// this method will return 1. So, if two MachineIds have the same CPU Id and Mac Address,
        /// this method will return 2. This method will never return a value greater than 4 since
        /// MachineIds only have four different ids.
        /// </summary>
        /// <param name="other">The other MachineId being compared</param>
        /// <returns>An integer representing the similarity of the two MachineIds</returns>
        public int Similarity(MachineId other)
        {
            int toReturn = 0;
            // Empty ids never count as a match, so two machines with no ids score 0. other must
            // not be null.
            if (this.MotherboardId == other.MotherboardId && this.MotherboardId != "")
                toReturn++;
            if (this.CpuId == other.CpuId && this.CpuId != "")
                toReturn++;
            if (this.MacAddress == other.MacAddress && this.MacAddress != "")
                toReturn++;
            if (this.HardDriveSerialNumber == other.HardDriveSerialNumber && this.HardDriveSerialNumber != "")
                toReturn++;
            return toReturn;
        }

        public override string ToString()
        {
            string toReturn = "Motherboard: " + MotherboardId
                + " \nCPU: " + CpuId
                + " \nMAC Address: " + MacAddress
                + " \nHDSN: " + HardDriveSerialNumber;
            return toReturn;
        }

        public override bool Equals(object obj)
        {
            MachineId other = obj as MachineId;
            // Unlike Similarity, empty ids do count as equal here.
            return (other != null) && (this.MotherboardId == other.MotherboardId)
                && (this.CpuId == other.CpuId) && (this.MacAddress == other.MacAddress)
                && (this.HardDriveSerialNumber == other.HardDriveSerialNumber);
        }

        public static bool operator ==(MachineId obj1, MachineId obj2)
        {
            if(ReferenceEquals(obj1, obj2))
            {
                return true;
            }
            if(ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
            {
                return false;
            }
            return obj1.Equals(obj2);
        }

        public static bool operator !=(MachineId obj1, MachineId obj2)
        {
            return !(obj1 == obj2);
        }

        public override int GetHashCode()
        {
            // Combines the four hashes with overflow allowed. It uses string hash codes, which can
            // differ between processes, so the result must not be stored.
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + this.MotherboardId.GetHashCode();
                hash = hash * 23 + this.CpuId.GetHashCode();
                hash = hash * 23 + this.MacAddress.GetHashCode();
                hash = hash * 23 + this.HardDriveSerialNumber.GetHashCode();
                return hash;
            }
        }


        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
    }
}
